/*
 * IFC air terminal box kinds: constant flow, or variable flow that is pressure dependent or
 * independent.
 */
namespace ZenviNia.Ifc
{
	internal enum IfcAirTerminalBoxTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1,
		CONSTANTFLOW = 2,
		VARIABLEFLOWPRESSUREDEPENDANT = 3,
		VARIABLEFLOWPRESSUREINDEPENDANT = 4
	}
}
