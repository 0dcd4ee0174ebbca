/*
 * Loads content from the given stream.
 */
using System.IO;

internal interface IStreamLoader
{
	void Load(Stream stream);
}
