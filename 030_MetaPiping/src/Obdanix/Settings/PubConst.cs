using Newtonsoft.Json;

namespace Obdanix.Settings
{
    /// <summary>
    /// Shared constants of the settings file.
    /// </summary>
    internal static class PubConst
    {
        /// <summary>
        /// How the settings file is written: indented, one property a line.
        /// </summary>
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { Formatting = Formatting.Indented };
    }
}
