/*
 * Byte-array operations are guarded by InsertMapping and PushMapping, and both always return true.
 * Every byte[] method returns null on both paths, whatever data is passed, and ResetComposer
 * returns true. The static constructor calls two external routines, then sets recordToken to an
 * empty array.
 */
using System;
using System.Reflection;
using System.Windows;
using Obdanix.Services;
using MetaPiping.Mappers;

namespace Obdanix.Definitions
{
    internal class ExceptionToken
    {
        #region Environment Methods
        [Obfuscation(ApplyToMembers = false)]
        public static bool ResetComposer(byte[] data)
        {
            // Mirrors InsertMapping's result and ignores data, so null or empty input still gives
            // true.
            if (ExceptionToken.InsertMapping() == false)
                return false;

            return true;
        }

        [Obfuscation(ApplyToMembers = false)]
        public static byte[] ReadComposer(byte[] data)
        {
            // The guard has no effect on the result, because both paths return null.
            if (ExceptionToken.PushMapping() == false)
                return null;

            return null;
        }

        [Obfuscation(ApplyToMembers = false)]
        public static byte[] InsertComposer(byte[] data)
        {
            if (ExceptionToken.InsertMapping() == false)
                return null;

            return null;
        }

        [Obfuscation(ApplyToMembers = false)]
        public static byte[] LoginComposer(byte[] data)
        {
            if (ExceptionToken.PushMapping() == false)
                return null;

            return null;
        }

        [Obfuscation(ApplyToMembers = false)]
        public static byte[] RevertComposer()
        {
            if (ExceptionToken.PushMapping() == false)
                return null;

            return null;
        }

        /// <summary>
        /// Starts as a zero-length array rather than null, so its Length reads as 0 after type
        /// initialization.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        internal static byte[] recordToken;

        /// <summary>
        /// Returns null, not recordToken.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        internal static byte[] FillResolver()
        {
            return null;
        }
        #endregion
        /// <summary>
        /// The two external calls run before recordToken is assigned, so during them it is still
        /// null.
        /// </summary>
        static ExceptionToken()
        {
            ConfigurationParamsMapper.PrintMapper();
            TestsFacadeService.SLV0fFIsptsZtjvFft17();
            ExceptionToken.recordToken = new byte[0];
        }
        #region Singleton Methods
        [Obfuscation(ApplyToMembers = false)]
        internal static bool InsertMapping()
        {
            bool resetFound = true;
            return resetFound;
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static bool PushMapping()
        {
            bool loginFound = true;
            return loginFound;
        }
        #endregion
    }
}
