/// <summary>
/// Mesh that also transforms and resolves meshes and exposes its faces, indices, bounds and
/// cloning.
/// </summary>
internal interface IMeshData : IMeshTransform, IMeshResolver
{
	bool HasTexCoords();
	Extents GetBoundingBox();
	byte[] GetIndexBytes();
	ushort[] GetIndices();
	FaceData[] GetFaces();
	bool IsIndexed();
	IMeshData Clone();
}
