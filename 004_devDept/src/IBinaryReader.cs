/*
 * Disposable byte reader exposing position, length, availability, one-byte peek, optional seeking,
 * and a bulk read with an optional count.
 */
using System;

internal interface IBinaryReader : IDisposable
{
	long GetPosition();
	bool IsAvailable();
	byte ReadByte();
	long GetLength();
	byte? PeekByte();
	bool CanSeek();
	void SetPosition(long position);
	int Read(byte[] buffer, int? count);
}
