/*
 * Expands a list of item specifications into a sequence of source items.
 */
using System.Collections.Generic;

internal interface IItemExpander
{
	IEnumerable<SourceItem> Expand(IReadOnlyList<ItemSpec> specs);
}
