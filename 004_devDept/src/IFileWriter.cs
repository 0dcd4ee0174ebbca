/*
 * Writes a file's sections to a stream from header info, writer options, a preview byte array and
 * extra bytes.
 */
using System.IO;

internal interface IFileWriter
{
	void WriteSections(Stream stream, FileHeaderInfo header, WriterOptions options, byte[] preview, byte[] extra);
}
