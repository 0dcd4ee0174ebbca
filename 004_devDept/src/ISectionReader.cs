/*
 * Disposable reader with container access that reads and writes section data by key.
 */
using System;

internal interface ISectionReader : IReaderBase, IContainerAccess, IDisposable
{
	SectionData ReadSection(SectionKey key);
	void WriteSection(SectionKey key, DataObject value);
}
