/*
 * Reads a given count of records from a binary reader within a record context.
 */
using System.Collections.Generic;

internal interface IRecordReader
{
	IReadOnlyList<RecordData> Read(int count, IBinaryReader reader, RecordContext context);
}
