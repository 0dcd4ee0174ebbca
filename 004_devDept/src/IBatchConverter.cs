/*
 * Converts a sequence of source items into a read-only list of converted items, with or without
 * conversion options.
 */
using System.Collections.Generic;

internal interface IBatchConverter
{
	IReadOnlyList<ConvertedItem> ConvertAll(IEnumerable<SourceItem> items);
	IReadOnlyList<ConvertedItem> ConvertAll(IEnumerable<SourceItem> items, ConversionOptions options);
}
