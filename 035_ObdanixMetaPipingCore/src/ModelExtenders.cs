namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Property names of the HDPE material properties (HDPEMaterial.GetProperty).
    /// </summary>
    public static class ModelExtenders
    {
        public const string YoungModulus = "YoungModulus";
        public const string CreepModulus = "CreepModulus";
        public const string ThermalConductivity = "ThermalConductivity";
        public const string HDPEWeldingFactor = "HDPEWeldingFactor";
    }
}
