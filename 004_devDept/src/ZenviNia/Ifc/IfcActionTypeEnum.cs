/*
 * IFC2x2 structural action categories: permanent, variable or extraordinary, plus the two
 * placeholders.
 */
namespace ZenviNia.Ifc
{
	[VersionAdded(ReleaseVersion.IFC2x2)]
	internal enum IfcActionTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1,
		PERMANENT_G = 2,
		VARIABLE_Q = 3,
		EXTRAORDINARY_A = 4
	}
}
