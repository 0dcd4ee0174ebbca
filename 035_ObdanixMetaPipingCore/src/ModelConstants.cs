namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Shared text constants: the extension of the project files and the plain number format used
    /// to renumber materials.
    /// </summary>
    public static class Constants
    {
        /// <summary>Extension of the project files the program writes (version 1.00 format).</summary>
        public const string MPC_OBDANIX_PROJECT_FORMAT_V_100_EXTENSION = ".proj";

        /// <summary>A number alone, e.g. 101.</summary>
        public const string EMPTY_STRING_FORMAT = "{0}";
    }
}
