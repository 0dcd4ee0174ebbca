/*
 * Two-value IFC ahead-or-behind flag, marked obsolete as deprecated in IFC4, so using it gives
 * warnings rather than errors.
 */
namespace ZenviNia.Ifc
{
	[System.Obsolete("DEPRECATED IFC4", false)]
	internal enum IfcAheadOrBehind
	{
		AHEAD = 0,
		BEHIND = 1
	}
}
