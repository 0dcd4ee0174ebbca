/// <summary>
/// Reports whether a container is available and returns it, either directly or typed through a
/// try-pattern.
/// </summary>
internal interface IContainerAccess
{
	bool IsAvailable();
	DataObject GetContainer();
	bool TryGetContainer<T>(out T container) where T : class, DataObject;
}
