/*
 * Valve data in three nested levels: a ValveModel for one DN holds ValvePressionItem entries, one
 * for each PN, and each of these holds ValveTypeItem entries with per-type dimensions. The classes
 * only store values; they do no lookup, conversion or validation. Neither list is created here, so
 * both stay null until assigned.
 */
namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Type is kept as a plain int, while Connection uses the JointType enum; no mapping between
    /// the two is made here.
    /// </summary>
    public class ValveTypeItem
    {
        private string m_Description;
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        private int m_Type;
        public int Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        private double m_Length;
        public double Length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }

        private double m_Mass;
        public double Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        /// <summary>
        /// Stored as given; no range is enforced on the factor.
        /// </summary>
        private double m_ThicknessFactor;
        public double ThicknessFactor
        {
            get { return m_ThicknessFactor; }
            set { m_ThicknessFactor = value; }
        }

        /// <summary>
        /// BX, BY and BZ are three independent doubles; no relation between them and no unit
        /// conversion is applied here.
        /// </summary>
        private double m_BX;
        public double BX
        {
            get { return m_BX; }
            set { m_BX = value; }
        }

        private double m_BY;
        public double BY
        {
            get { return m_BY; }
            set { m_BY = value; }
        }

        private double m_BZ;
        public double BZ
        {
            get { return m_BZ; }
            set { m_BZ = value; }
        }

        private bool m_FilledStem;
        public bool FilledStem
        {
            get { return m_FilledStem; }
            set { m_FilledStem = value; }
        }

        private JointType m_Connection;
        public JointType Connection
        {
            get { return m_Connection; }
            set { m_Connection = value; }
        }

    }
    /// <summary>
    /// Groups valve types under one pressure class string; nothing stops two entries with the same
    /// PN.
    /// </summary>
    public class ValvePressionItem
    {
        private string m_PN;
        public string PN
        {
            get { return m_PN; }
            set { m_PN = value; }
        }

        private System.Collections.Generic.List<ValveTypeItem> m_Items;
        public System.Collections.Generic.List<ValveTypeItem> Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }

    }
    /// <summary>
    /// Top level for one DN string; its Items list holds the pressure-class groups in the order
    /// they were added.
    /// </summary>
    public class ValveModel
    {
        private string m_DN;
        public string DN
        {
            get { return m_DN; }
            set { m_DN = value; }
        }

        private System.Collections.Generic.List<ValvePressionItem> m_Items;
        public System.Collections.Generic.List<ValvePressionItem> Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }

    }
}
