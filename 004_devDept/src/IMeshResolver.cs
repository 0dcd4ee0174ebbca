/// <summary>
/// Produces mesh data from a given mesh source.
/// </summary>
internal interface IMeshResolver
{
	IMeshData Resolve(MeshSource source);
}
