namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// One valve entry within a DN/PN pair. Type is a plain int and Connection gives the joint type
    /// at the ends.
    /// </summary>
    public class ValveTypeItem
    {
        private string _TagVal;
        public string Description
        {
            get { return _TagVal; }
            set { _TagVal = value; }
        }

        private int m_MessageVal;
        public int Type
        {
            get { return m_MessageVal; }
            set { m_MessageVal = value; }
        }

        private double m_CandidateVal;
        public double Length
        {
            get { return m_CandidateVal; }
            set { m_CandidateVal = value; }
        }

        private double m_ClientVal;
        public double Mass
        {
            get { return m_ClientVal; }
            set { m_ClientVal = value; }
        }

        private double _ServiceVal;
        public double ThicknessFactor
        {
            get { return _ServiceVal; }
            set { _ServiceVal = value; }
        }

        private double reponseVal;
        public double BX
        {
            get { return reponseVal; }
            set { reponseVal = value; }
        }

        private double setterVal;
        public double BY
        {
            get { return setterVal; }
            set { setterVal = value; }
        }

        private double _PublisherVal;
        public double BZ
        {
            get { return _PublisherVal; }
            set { _PublisherVal = value; }
        }

        private bool _ItemVal;
        public bool FilledStem
        {
            get { return _ItemVal; }
            set { _ItemVal = value; }
        }

        private JointType _RefVal;
        public JointType Connection
        {
            get { return _RefVal; }
            set { _RefVal = value; }
        }

    }
    /// <summary>
    /// Valves available for one pressure rating; Items holds the valve type entries at that PN.
    /// </summary>
    public class ValvePressionItem
    {
        private string proccesorVal;
        public string PN
        {
            get { return proccesorVal; }
            set { proccesorVal = value; }
        }

        private System.Collections.Generic.List<ValveTypeItem> taskVal;
        public System.Collections.Generic.List<ValveTypeItem> Items
        {
            get { return taskVal; }
            set { taskVal = value; }
        }

    }
    /// <summary>
    /// Valve catalogue for one nominal size, grouped by pressure rating. Nested lists are not
    /// created here and may be null until assigned.
    /// </summary>
    public class ValveModel
    {
        private string collectionVal;
        public string DN
        {
            get { return collectionVal; }
            set { collectionVal = value; }
        }

        private System.Collections.Generic.List<ValvePressionItem> m_PolicyVal;
        public System.Collections.Generic.List<ValvePressionItem> Items
        {
            get { return m_PolicyVal; }
            set { m_PolicyVal = value; }
        }

    }
}
