/// <summary>
/// Maps section keys to stream offsets and section data, with try-get lookups and an add that can
/// replace entries.
/// </summary>
internal interface IOffsetTable
{
	bool TryGetOffset(SectionKey key, out long offset);
	void SetOffset(SectionKey key, long offset);
	bool TryGetSection(SectionKey key, out SectionData section);
	void AddSection(SectionData section, bool replace);
}
