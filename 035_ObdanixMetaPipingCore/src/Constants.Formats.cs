namespace Obdanix.MetaPiping.Core
{
    /// <summary>Formats shared by the libraries.</summary>
    public static class Constants
    {
        /// <summary>A name made of the number alone, as the material renumbering gives.</summary>
        public const string EMPTY_STRING_FORMAT = "{0}";

        /// <summary>Extension of the project files the program writes (version 1.00 format).</summary>
        public const string MPC_OBDANIX_PROJECT_FORMAT_V_100_EXTENSION = ".proj";
    }
}
