/*
 * Action request channels added in IFC4, such as email, fax, phone, post or verbal.
 */
namespace ZenviNia.Ifc
{
	[VersionAdded(ReleaseVersion.IFC4)]
	internal enum IfcActionRequestTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1,
		EMAIL = 2,
		FAX = 3,
		PHONE = 4,
		POST = 5,
		VERBAL = 6
	}
}
