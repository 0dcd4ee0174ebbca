/// <summary>
/// Given a section key and a value, returns the data object to use for that key.
/// </summary>
internal interface IOverrideResolver
{
	DataObject ResolveOverride(SectionKey key, DataObject value);
}
