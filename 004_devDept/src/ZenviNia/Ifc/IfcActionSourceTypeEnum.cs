/*
 * IFC action source types, added in IFC2x2, that classify where structural loads come from, such
 * as dead, live, snow, wind, temperature or earthquake loads. Zero and one are the not-defined and
 * user-defined placeholders.
 */
namespace ZenviNia.Ifc
{
	[VersionAdded(ReleaseVersion.IFC2x2)]
	internal enum IfcActionSourceTypeEnum
	{
		NOTDEFINED = 0,
		USERDEFINED = 1,
		DEAD_LOAD_G = 2,
		COMPLETION_G1 = 3,
		LIVE_LOAD_Q = 4,
		SNOW_S = 5,
		WIND_W = 6,
		PRESTRESSING_P = 7,
		SETTLEMENT_U = 8,
		TEMPERATURE_T = 9,
		EARTHQUAKE_E = 10,
		FIRE = 11,
		IMPULSE = 12,
		IMPACT = 13,
		TRANSPORT = 14,
		ERECTION = 15,
		PROPPING = 16,
		SYSTEM_IMPERFECTION = 17,
		SHRINKAGE = 18,
		CREEP = 19,
		LACK_OF_FIT = 20,
		BUOYANCY = 21,
		ICE = 22,
		CURRENT = 23,
		WAVE = 24,
		RAIN = 25,
		BRAKES = 26
	}
}
