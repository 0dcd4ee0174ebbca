/*
 * Three hole offset choices; Centered is 0, so it is the default value.
 */
namespace Obdanix.FEA
{
    public enum HolePositionOffset
    {
        Centered = 0,
        External = 1,
        Internal = 2,
    }
}
