/*
 * Returns segment info for one entity, for a list of object ids, or for all segments.
 */
using System.Collections.Generic;

internal interface ISegmentProvider
{
	IReadOnlyList<SegmentInfo> GetSegments(EntityRecord entity);
	IReadOnlyList<SegmentInfo> GetSegmentsFor(IReadOnlyList<ObjectId> ids);
	IReadOnlyList<SegmentInfo> GetAllSegments();
}
