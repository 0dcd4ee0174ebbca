/*
 * IFC horizontal alignment segment geometries with no placeholder values, so the default value
 * zero is LINE.
 */
namespace ZenviNia.Ifc
{
	internal enum IfcAlignmentHorizontalSegmentTypeEnum
	{
		LINE = 0,
		CIRCULARARC = 1,
		CLOTHOID = 2,
		CUBIC = 3,
		HELMERTCURVE = 4,
		BLOSSCURVE = 5,
		COSINECURVE = 6,
		SINECURVE = 7,
		VIENNESEBEND = 8
	}
}
