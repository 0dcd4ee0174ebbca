/*
 * Segment provider that can also compute an entity's segments with the help of a section reader.
 */
using System.Collections.Generic;

internal interface IContextualSegmentProvider : ISegmentProvider
{
	IReadOnlyList<SegmentInfo> GetSegments(EntityRecord entity, ISectionReader reader);
}
