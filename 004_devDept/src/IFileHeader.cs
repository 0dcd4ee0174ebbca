/// <summary>
/// Provides a file's record reader and version number, and maps one integer value to another
/// through DecodeValue.
/// </summary>
internal interface IFileHeader
{
	RecordReaderBase GetRecordReader();
	ushort GetVersion();
	int DecodeValue(int value);
}
