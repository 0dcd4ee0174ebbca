/*
 * Reads fixed-length records by counting how many bytes of the current record have been consumed,
 * so the stream can reach the next or any other record with one relative seek. Each overridden
 * read and Skip add their byte size to that count. NextRecord and GoToRecord use the count to
 * compute the seek, then reset it to zero. Reads through BinaryReader members not overridden here
 * leave the count unchanged.
 */
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    using Obdanix.Wrappers;
    using Obdanix.Resolver;

    public class DirectBinaryReader : BinaryReader
    {
        private int _currentRecord;
        private int _recordLength;
        /// <summary>
        /// Bytes consumed since the start of the current record; the reader starts at record 0 with
        /// a count of 0.
        /// </summary>
        private int _positionInRecord;

        /// <summary>A reader of fixed-length records, standing on the first one.</summary>
        public DirectBinaryReader(Stream input, int recordLength)
            : base(input)
        {
            _recordLength = recordLength;
        }

        public int CurrentRecord
        {
            get
            {
                return _currentRecord;
            }
            set
            {
                _currentRecord = value;
            }
        }

        public void Skip(int length)
        {
            BaseStream.Seek(length, SeekOrigin.Current);
            UpdatePosition(length);
        }

        public override byte ReadByte()
        {
            byte ret = base.ReadByte();
            UpdatePosition(1);
            return ret;
        }

        public override double ReadDouble()
        {
            double ret = base.ReadDouble();
            UpdatePosition(8);
            return ret;
        }

        public string ReadString(int length)
        {
            string ret = new string(ReadChars(length));
            // The count advances by length, the number of characters requested, whatever number of
            // bytes ReadChars consumed.
            UpdatePosition(length);
            return ret;
        }

        public override bool ReadBoolean()
        {
            bool ret = base.ReadBoolean();
            UpdatePosition(1);
            return ret;
        }

        public override int ReadInt32()
        {
            int ret = base.ReadInt32();
            UpdatePosition(4);
            return ret;
        }

        public void NextRecord()
        {
            int fieldNo = CurrentRecord;

            // Seeks past the rest of the record: with a record length of 100 and 12 bytes already
            // read, the stream moves forward 88 bytes.
            BaseStream.Seek(_recordLength - _positionInRecord, SeekOrigin.Current);

            _positionInRecord = 0;
            CurrentRecord = fieldNo + 1;
        }

        public void GoToRecord(int recordNumber)
        {
            // At record 2 with 12 bytes read and a record length of 100, going to record 5 gives
            // 3*100-12 = 288; a lower record number gives a negative offset, which seeks
            // backwards.
            long offset = (recordNumber - CurrentRecord) * _recordLength - _positionInRecord;
            
            BaseStream.Seek(offset, SeekOrigin.Current);

            _positionInRecord = 0;
            CurrentRecord = recordNumber;
        }

        public void UpdatePosition(int length)
        {
            _positionInRecord += length;
        }
    }
}
