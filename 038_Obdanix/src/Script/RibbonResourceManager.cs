namespace Obdanix.Script
{
    /// <summary>
    /// The script plug-in's ribbon texts by key. Its resource file is not in the project: a text
    /// is its key, which the host translates.
    /// </summary>
    internal static class RibbonResourceManager
    {
        internal static string GetString(string aKey)
        {
            return aKey;
        }
    }

    /// <summary>
    /// The script plug-in's ribbon images by key. Its resource file is not in the project: the key
    /// is the image's relative address.
    /// </summary>
    internal static class ImageResourceManager
    {
        internal static string GetString(string aKey)
        {
            return aKey;
        }
    }
}
