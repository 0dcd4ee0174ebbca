namespace Obdanix.MetaPiping.Core
{
    /// <summary>Formats shared by the libraries.</summary>
    public static class Constants
    {
        /// <summary>A name made of the number alone, as the material renumbering gives.</summary>
        public const string EMPTY_STRING_FORMAT = "{0}";
    }
}
