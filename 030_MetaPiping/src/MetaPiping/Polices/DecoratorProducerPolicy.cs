/*
 * Static members here give fixed results. OrderMapping and DestroyMapping return true
 * unconditionally, so ManageComposer, SetupComposer and NewComposer always return true, while
 * OrderComposer and PatchComposer always return null. The first access to any static member runs
 * the static constructor. That constructor calls two routines from other namespaces and then sets
 * stubToken to an empty string.
 */
using Obdanix.Services;
using MetaPiping.Mappers;
using System.Reflection;

namespace MetaPiping.Polices
{
    internal class DecoratorProducerPolicy
    {
        #region Producer Methods
        /// <summary>
        /// Passes OrderMapping's result through, so the false branch needs OrderMapping to change.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        public static bool ManageComposer()
        {
            if (DecoratorProducerPolicy.OrderMapping())
                return true;

            return false;
        }

        [Obfuscation(ApplyToMembers = false)]
        public static bool SetupComposer()
        {
            if (DecoratorProducerPolicy.DestroyMapping())
                return true;

            return false;
        }

        [Obfuscation(ApplyToMembers = false)]
        public static string OrderComposer()
        {
            return null;
        }
        #endregion

        #region Content Methods
        [Obfuscation(ApplyToMembers = false)]
        internal static string stubToken;

        /// <summary>
        /// None of the six flags is read, so every combination gives null.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        public static string PatchComposer(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
        {
            return null;
        }

        /// <summary>
        /// Returns DestroyMapping's result. The ruleIds argument is ignored, so null or empty ids
        /// still give true.
        /// </summary>
        [Obfuscation(ApplyToMembers = false)]
        public static bool NewComposer(string ruleIds)
        {
            if (DecoratorProducerPolicy.DestroyMapping() == false)
                return false;

            return true;
        }
        #endregion
        /// <summary>
        /// Runs once, before the type's first use. Both external calls come before stubToken is
        /// assigned, so they run while it still holds its default null.
        /// </summary>
        static DecoratorProducerPolicy()
        {
            ConfigurationParamsMapper.PrintMapper();
            TestsFacadeService.SLV0fFIsptsZtjvFft17();
            DecoratorProducerPolicy.stubToken = "";
        }
        #region Singleton Methods
        [Obfuscation(ApplyToMembers = false)]
        internal static bool OrderMapping()
        {
            bool setupFound = true;
            return setupFound;
        }

        [Obfuscation(ApplyToMembers = false)]
        internal static bool DestroyMapping()
        {
            bool manageFound = true;
            return manageFound;
        }
        #endregion
    }
}
