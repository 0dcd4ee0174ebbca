/*
 * Stores twelve double values as one set and offers a field-by-field copy (Clone) and a comparison
 * (Equal) over the same twelve members in the same order. Each property is a plain get/set over a
 * private field. Every accessor and both methods carry NoInlining, so the JIT keeps each one as a
 * separate call. A new instance starts with all twelve values at 0.0.
 */
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Mutable holder with no constructor logic. Any member added here must also be added to both
    /// Clone and Equal, or copies and comparisons will leave it out.
    /// </summary>
    public class MaterialProperties
    {
        /// <summary>
        /// Overwrites all twelve values of this instance with those of source through the property
        /// setters. A null source throws NullReferenceException on the first read. Calling it with
        /// this as source leaves the values unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(MaterialProperties source)
        {
            TE = source.TE;
            EH = source.EH;
            EX = source.EX;
            SH = source.SH;
            SY = source.SY;
            SU = source.SU;
            SM = source.SM;
            CR = source.CR;
            GH = source.GH;
            E2 = source.E2;
            CO = source.CO;
            DI = source.DI;
        }

        /// <summary>
        /// Compares the twelve pairs one by one with Compare.Equal, passing the same 1e-09 to each
        /// call whatever the size of the values. The &amp;&amp; chain stops at the first pair
        /// reported unequal, so later pairs are not checked. A null other throws
        /// NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(MaterialProperties other)
        {
            return Obdanix.Helper.Compare.Equal(TE, other.TE, 1e-09)
                && Obdanix.Helper.Compare.Equal(EH, other.EH, 1e-09)
                && Obdanix.Helper.Compare.Equal(EX, other.EX, 1e-09)
                && Obdanix.Helper.Compare.Equal(SH, other.SH, 1e-09)
                && Obdanix.Helper.Compare.Equal(SY, other.SY, 1e-09)
                && Obdanix.Helper.Compare.Equal(SU, other.SU, 1e-09)
                && Obdanix.Helper.Compare.Equal(SM, other.SM, 1e-09)
                && Obdanix.Helper.Compare.Equal(CR, other.CR, 1e-09)
                && Obdanix.Helper.Compare.Equal(GH, other.GH, 1e-09)
                && Obdanix.Helper.Compare.Equal(E2, other.E2, 1e-09)
                && Obdanix.Helper.Compare.Equal(CO, other.CO, 1e-09)
                && Obdanix.Helper.Compare.Equal(DI, other.DI, 1e-09);
        }

        #region props

        /// <summary>
        /// Like the eleven that follow, this property stores any double as given, with no range
        /// check, so negative, NaN or infinite values pass straight through to Clone and Equal.
        /// </summary>
        public double TE
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_TE; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_TE = value; }
        }

        private double m_TE;//TE

        public double EH
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_EH; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_EH = value; }
        }

        private double m_EH;//EH

        public double EX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_EX; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_EX = value; }
        }

        private double m_EX;//EX

        public double SH
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_SH; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_SH = value; }
        }

        private double m_SH;//SH

        public double SY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_SY; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_SY = value; }
        }

        private double m_SY;//SY

        public double SU
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_SU; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_SU = value; }
        }

        private double m_SU;//SU

        public double SM
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_SM; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_SM = value; }
        }

        private double m_SM;//SM

        public double CR
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_CR; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_CR = value; }
        }

        private double m_CR;//CR

        public double GH
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_GH; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_GH = value; }
        }

        private double m_GH;//GH

        public double E2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_E2; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_E2 = value; }
        }

        private double m_E2;//E2

        public double CO
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_CO; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_CO = value; }
        }

        private double m_CO;//CO

        public double DI
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_DI; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_DI = value; }
        }

        private double m_DI;//DI

        #endregion
    }
}
