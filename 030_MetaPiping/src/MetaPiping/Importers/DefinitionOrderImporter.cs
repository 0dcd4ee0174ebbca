using MetaPiping.Mappers;

namespace MetaPiping.Importers
{
    class DefinitionOrderImporter
    {
        /// <summary>
        /// Takes six flags, ignores all of them, and always returns null.
        /// </summary>
        public static string PopToken(bool e, bool i, bool t, bool ar, bool @as, bool at)
        {
            return null;
        }

        /// <summary>
        /// Sets every out flag to false whatever the input, and the compiler requires all six to be
        /// assigned before returning.
        /// </summary>
        public static void ManageToken(string e, out bool i, out bool t, out bool ar, out bool @as, out bool at, out bool au)
        {
            i = false;
            t = false;
            ar = false;
            @as = false;
            at = false;
            au = false;
        }

        internal static bool MoveMapping()
        {
                return true;
        }


        internal static bool RemoveMapping()
        {
            return true;
        }

        /// <summary>
        /// Calls ConfigurationParamsMapper.PrintMapper once, before the first static member or
        /// instance is used.
        /// </summary>
        static DefinitionOrderImporter()
        {
            ConfigurationParamsMapper.PrintMapper();
        }
    }
}
