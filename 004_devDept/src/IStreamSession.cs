/*
 * Disposable session that opens a stream and gets, sets, copies and reports entry handles tied to
 * data objects, and also sets a decimal tolerance.
 */
using System;
using System.IO;

internal interface IStreamSession : IDisposable
{
	Stream OpenStream();
	EntryHandle GetEntry(DataObject value);
	EntryHandle SetEntry(DataObject value, EntryHandle entry);
	EntryHandle GetCurrentEntry();
	void SetTolerance(decimal tolerance);
	void CopyEntry(EntryHandle source, EntryHandle target);
}
