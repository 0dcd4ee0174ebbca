/*
 * IFC alignment cant segment forms with no placeholder values, so the default value zero means
 * constant cant.
 */
namespace ZenviNia.Ifc
{
	internal enum IfcAlignmentCantSegmentTypeEnum
	{
		CONSTANTCANT = 0,
		LINEARTRANSITION = 1,
		HELMERTCURVE = 2,
		BLOSSCURVE = 3,
		COSINECURVE = 4,
		SINECURVE = 5,
		VIENNESEBEND = 6
	}
}
