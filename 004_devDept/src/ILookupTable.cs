/// <summary>
/// Index-based lookup of names and keys, with index remapping, key-to-index search and an enabled
/// flag.
/// </summary>
internal interface ILookupTable
{
	bool IsEnabled();
	string GetNameByIndex(int index);
	string GetKeyByIndex(int index);
	int MapIndex(int index);
	int IndexOfKey(string key);
}
