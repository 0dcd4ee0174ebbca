/*
 * Extends the collection reader contract for T with changes: adding one item or a range, removing
 * an item, and clearing.
 */
using System.Collections.Generic;

internal interface ICollectionWriter<T> : ICollectionReader<T>
{
	void Add(T item);
	void Remove(T item);
	void Clear();
	void AddRange(IEnumerable<T> items);
}
