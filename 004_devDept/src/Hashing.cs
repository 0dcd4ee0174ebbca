/// <summary>
/// Computes the 32-bit FNV-1a hash of a string's UTF-16 chars; a null string hashes to zero.
/// </summary>
internal sealed class Hashing
{
    internal static uint ComputeFnvHash(string text)
    {
        uint hash = 0U;
        if (text != null)
        {
            hash = 2166136261U;
            for (int i = 0; i < text.Length; i++)
            {
                hash = ((uint)text[i] ^ hash) * 16777619U;
            }
        }
        return hash;
    }
}
