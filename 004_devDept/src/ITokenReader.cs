/// <summary>
/// Token reader that checks for more input and returns text. It parses numbers and extents using a
/// delimiter character, and reads metadata, entries and single digits.
/// </summary>
internal interface ITokenReader
{
	bool HasMore();
	string GetText();
	bool TryParseExtents(char delimiter, out Extents extents);
	bool TryParseNumber(char delimiter, out double value);
	MetadataInfo ReadMetadata();
	EntryHandle ReadEntry(IStreamSession session, [NullableEntry] EntryHandle entry);
	byte ParseDigit(char c);
}
