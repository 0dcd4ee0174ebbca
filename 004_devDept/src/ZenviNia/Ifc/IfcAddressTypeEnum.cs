/*
 * IFC address roles: office, site, home or distribution point, plus placeholders.
 */
namespace ZenviNia.Ifc
{
	internal enum IfcAddressTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1,
		OFFICE = 2,
		SITE = 3,
		HOME = 4,
		DISTRIBUTIONPOINT = 5
	}
}
