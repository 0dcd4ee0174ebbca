/*
 * Read-only view of geometry: extents, counts of entities, vertices and indices, its kind, and
 * visibility, closure and fill flags. It also gives coordinates, a transformation and raw bytes,
 * which can be fetched directly or through try-methods.
 */
using System.Collections.Generic;

internal interface IGeometryData
{
	Extents GetExtents();
	int GetEntityCount();
	int GetVertexCount();
	ColorPoint? GetDisplayColor();
	int GetIndexCount();
	IReadOnlyList<byte> GetRawBytes();
	GeometryKind GetKind();
	bool IsVisible();
	IReadOnlyList<decimal> GetCoordinates();
	bool IsClosed();
	bool IsFilled();
	TransformData GetTransformation();
	bool TryGetRawBytes(out IReadOnlyList<byte> bytes);
	bool TryGetBytes(out byte[] bytes);
}
