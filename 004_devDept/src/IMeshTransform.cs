/// <summary>
/// Takes a mesh and returns a transformed mesh.
/// </summary>
internal interface IMeshTransform
{
	IMeshData Transform(IMeshData mesh);
}
