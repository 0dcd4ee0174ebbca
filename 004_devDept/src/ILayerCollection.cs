/// <summary>
/// Gives layer info by integer index, through separate get and find operations.
/// </summary>
internal interface ILayerCollection
{
	LayerInfo GetLayer(int index);
	LayerInfo FindLayer(int index);
}
