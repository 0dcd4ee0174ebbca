/*
 * Reads a stream of length-framed records and counts the bytes itself: _position mirrors the
 * absolute stream offset, and _recordPosition is the offset within the current record, whose first
 * four bytes hold its length. Each read goes through Advance, which throws once a read passes the
 * record length plus eight framing bytes.
 */
using System;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
  public partial class SequentialBinaryReader : BinaryReader
  {
    private int _recordLength;
    private int _recordPosition;
    private long _position;
    private long _length;

    /// <summary>A reader of length-framed records, standing on the first one.</summary>
    public SequentialBinaryReader(Stream input)
      : base(input)
    {
      _length = input.Length;
      GoToRecord(0);
    }

    public void Skip(int length)
    {
      BaseStream.Seek((long) length, SeekOrigin.Current);
      Advance(length);
    }

    public override byte ReadByte()
    {
      byte num = base.ReadByte();
      Advance(1);
      return num;
    }

    public override char ReadChar()
    {
      char ch = base.ReadChar();
      Advance(1);
      return ch;
    }

    public override double ReadDouble()
    {
      double num = base.ReadDouble();
      Advance(8);
      return num;
    }

    public string ReadString(int length)
    {
      string str = new string(ReadChars(length));
      Advance(length);
      return str;
    }

    public override int ReadInt32()
    {
      int num = base.ReadInt32();
      Advance(4);
      return num;
    }

    public void NextRecord()
    {
      // Moves to the next record's length field: with length 100 and the 4-byte header read,
      // Skip(104) lands at offset 108 from the record start.
      Skip(_recordLength - _recordPosition + 8);
      if (_position >= _length)
        return;
      _recordPosition = 0;
      _recordLength = ReadInt32();
    }

    public void GoToRecord(long position)
    {
      // Seeks relative to the tracked _position, so that counter must match the real stream
      // offset; the constructor starts it at zero.
      BaseStream.Seek(position - _position, SeekOrigin.Current);
      _position = position;
      _recordPosition = 0;
      _recordLength = ReadInt32();
    }

    public long RecordStartPosition()
    {
      // Gives the offset of the current record's length field, a value GoToRecord accepts.
      return _position - _recordPosition;
    }

    private void Advance(int count)
    {
      _recordPosition += count;
      _position += (long) count;
      if (_recordPosition > _recordLength + 8)
        throw new Exception(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8968));
    }

    public bool IsEndOfPipestressFile()
    {
      if (_position >= _length)
        return true;
      if (ReadString(6) != Obdanix.Wrappers.AnnotationInterpreter.HiddenString(8972))
      {
        // A negative Skip rewinds the stream and the counters alike, leaving the reader where it
        // was.
        Skip(-6);
        return false;
      }
      Skip(2);
      return true;
    }
  }
}
