/*
 * Maps a read-only list of converted items to a sequence of converted items.
 */
using System.Collections.Generic;

internal interface IItemConverter
{
	IEnumerable<ConvertedItem> ConvertItems(IReadOnlyList<ConvertedItem> items);
}
