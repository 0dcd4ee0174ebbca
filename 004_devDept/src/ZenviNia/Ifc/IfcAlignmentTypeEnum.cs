/*
 * IFC alignment types that contain only the not-defined and user-defined placeholders.
 */
namespace ZenviNia.Ifc
{
	internal enum IfcAlignmentTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1
	}
}
