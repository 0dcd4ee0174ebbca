/// <summary>
/// Encodes one block of data into bytes from a quality value and block options.
/// </summary>
internal interface IBlockEncoder
{
	byte[] EncodeBlock(BlockData block, double quality, BlockOptions options);
}
