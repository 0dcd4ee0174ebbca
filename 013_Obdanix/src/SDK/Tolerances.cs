namespace Obdanix.SDK
{
    /// <summary>
    /// Collection of constant values used in tolerance-based mathematical operations.
    /// </summary>
    public static class Tolerances
    {
        /// <summary>
        /// One-tenth of a millimeter expressed as a <see cref="double"/>.
        /// </summary>
        public const double OneTenthOfMM = 001.0 / 10000.0;

        /// <summary>
        /// Point distance tolerance (one thousandth) expressed as a <see cref="double"/>.
        /// </summary>
        public const double Point = 1.0 / 1000.0;

        /// <summary>
        /// One thousandth of an angular measure expressed as a <see cref="double"/>.
        /// </summary>
        public const double Angle = 1.0 / 1000.0;

        /// <summary>
        /// Proximity distance in pixels expressed as a <see cref="int"/>.
        /// </summary>
        public const int PixelProximity = 40;

        /// <summary>
        /// A generic, small value that can is useful for comparing <see cref="double"/> values.
        /// </summary>
        public const double Float = 1.0E-09;

        /// <summary>
        /// Constants are copied into callers at compile time and never trigger this constructor;
        /// changing a value needs dependent assemblies rebuilt.
        /// </summary>
        static Tolerances()
        {
            Managers.ImporterResolverManager.ForgotRecord();
        }
    }
}
