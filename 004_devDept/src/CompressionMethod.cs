/// <summary>
/// Byte-sized compression method code whose only defined value, zero, is deflate with a sliding
/// window.
/// </summary>
internal enum CompressionMethod : byte
{
	DeflateWithSlidingWindow = 0
}
