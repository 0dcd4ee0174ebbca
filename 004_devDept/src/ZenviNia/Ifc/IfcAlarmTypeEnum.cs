/*
 * IFC alarm device kinds, including bells, sirens, lights, manual pull boxes and railway signals.
 */
namespace ZenviNia.Ifc
{
	internal enum IfcAlarmTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1,
		BELL = 2,
		BREAKGLASSBUTTON = 3,
		LIGHT = 4,
		MANUALPULLBOX = 5,
		SIREN = 6,
		WHISTLE = 7,
		RAILWAYCROCODILE = 8,
		RAILWAYDETONATOR = 9
	}
}
