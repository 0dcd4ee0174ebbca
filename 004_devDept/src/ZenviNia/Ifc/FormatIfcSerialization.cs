/*
 * Selects the IFC serialization form: STEP text or XML.
 */
namespace ZenviNia.Ifc
{
	internal enum FormatIfcSerialization
	{
		STEP = 0,
		XML = 1
	}
}
