/*
 * Four database kinds, numbered 0 through 3 in declaration order.
 */
namespace Obdanix.MetaPiping.Specification
{
    public enum DatabaseType
    {
        Specification,
        Piping,
        Material,
        Beam
    }
}
