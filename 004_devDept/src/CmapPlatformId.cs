/// <summary>
/// Platform identifiers for cmap subtables, numbered as in the OpenType cmap table.
/// </summary>
internal enum CmapPlatformId
{
	Unicode = 0,
	Macintosh = 1,
	Iso = 2,
	Windows = 3
}
