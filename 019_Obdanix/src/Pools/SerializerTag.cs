namespace Obdanix.Pools
{
    /// <summary>
    /// The solver part's hidden-string getter and the name hash of its assembly resolver, with
    /// their called signatures only. Their data is not in the project: nothing is decoded, a
    /// string is empty and a hash is empty.
    /// </summary>
    internal static class SerializerTag
    {
        internal static string HiddenString(int id)
        {
            return string.Empty;
        }

        internal static byte[] FindEvent(byte[] data)
        {
            return new byte[0];
        }
    }
}
