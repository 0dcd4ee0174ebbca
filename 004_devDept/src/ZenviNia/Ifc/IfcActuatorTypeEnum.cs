/*
 * IFC actuator kinds by drive: electric, hand-operated, hydraulic, pneumatic or thermostatic, plus
 * placeholders.
 */
namespace ZenviNia.Ifc
{
	internal enum IfcActuatorTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1,
		ELECTRICACTUATOR = 2,
		HANDOPERATEDACTUATOR = 3,
		HYDRAULICACTUATOR = 4,
		PNEUMATICACTUATOR = 5,
		THERMOSTATICACTUATOR = 6
	}
}
