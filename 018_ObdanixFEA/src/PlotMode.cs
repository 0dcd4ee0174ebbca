/*
 * Plot choices; each Iso mode is its base mode plus 10, and Group is 20.
 */
namespace Obdanix.FEA
{
    public enum PlotMode
    {
        Mesh = 0,
        Displacement = 1,
        Stress = 2,
        Strain = 3,
        Compression = 4,
        IsoDisplacement = 11,
        IsoStress = 12,
        IsoStrain = 13,
        IsoCompression = 14,
        Group = 20,
    }
}
