namespace Obdanix.Factories
{
    /// <summary>
    /// The hidden-string table the Pipsys brick reads, which no file holds: called signature only,
    /// decoding nothing (the build's hidden-data rule), so every entry reads as "".
    /// </summary>
    internal static class SerializerMapping
    {
        internal static string HiddenString(int offset)
        {
            return "";
        }
    }
}
