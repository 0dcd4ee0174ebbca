/// <summary>
/// Stores entity records and clears them. It looks up entity data, descriptors, records and tags by
/// object id, and entity data by entry handle.
/// </summary>
internal interface IEntityStore
{
	void AddEntity(EntityRecord entity);
	void ClearEntities();
	EntityData GetEntityById(ObjectId id);
	EntityDescriptor GetEntityDescriptor(ObjectId id);
	EntityRecord FindEntity(ObjectId id);
	EntityData GetEntityByEntry(EntryHandle entry);
	bool TryGetEntityTag(ObjectId id, out EntityTag tag);
	EntityRecord LookupEntity(ObjectId id);
}
