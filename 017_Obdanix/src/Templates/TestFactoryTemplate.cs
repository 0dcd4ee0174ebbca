namespace Obdanix.Templates
{
    /// <summary>
    /// The 3D view part's hidden-string getter and the name hash of its assembly resolver. Their
    /// data is not in the project: they decode nothing, a string is empty and a hash is empty.
    /// </summary>
    internal static class TestFactoryTemplate
    {
        internal static string HiddenString(int id)
        {
            return string.Empty;
        }

        internal static byte[] ComputeField(byte[] data)
        {
            return new byte[0];
        }
    }
}
