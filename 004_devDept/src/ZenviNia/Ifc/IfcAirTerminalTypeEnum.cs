/*
 * IFC air terminal forms, ranging from grilles and registers to diffusers, louvres, eyeballs and
 * irises.
 */
namespace ZenviNia.Ifc
{
	internal enum IfcAirTerminalTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1,
		GRILLE = 2,
		REGISTER = 3,
		DIFFUSER = 4,
		LOUVRE = 5,
		EYEBALL = 6,
		IRIS = 7,
		LINEARGRILLE = 8,
		LINEARDIFFUSER = 9
	}
}
