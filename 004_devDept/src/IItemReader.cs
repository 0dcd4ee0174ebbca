/// <summary>
/// Covariant reader that builds an ItemBase-derived T from a source, a context and reader-host read
/// options.
/// </summary>
internal interface IItemReader<out T> where T : ItemBase
{
	T Read(ItemSource source, ItemContext context, ReaderHost.ReadOptions options);
}
