/// <summary>
/// Model node exposing root, parent and first-child ids, along with its document, context,
/// metadata, schema and options. It also gives values, weights, bounds and layers by index.
/// </summary>
internal interface IModelNode
{
	ObjectId GetRootId();
	ObjectId GetParentId();
	ObjectId GetFirstChildId();
	DocumentData GetDocument();
	ModelContext GetContext();
	MetadataInfo GetMetadata();
	SchemaInfo GetSchema();
	ModelOptions GetOptions();
	double GetValueAt(int index);
	double GetWeightAt(int index);
	Extents GetBoundsAt(int index);
	LayerInfo GetLayer(int index);
	LayerInfo FindLayer(int index);
}
