namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// A translational restraint support with a description and its stiffness, maximum force, size
    /// and mass values. No unit conversion is done in this class.
    /// </summary>
    public class TranslationalRestraintModel : SupportBaseModel
    {
        private string predicateVal;
        public string Description
        {
            get { return predicateVal; }
            set { predicateVal = value; }
        }

        private double m_MapperVal;
        public double Stiffness
        {
            get { return m_MapperVal; }
            set { m_MapperVal = value; }
        }

        private double broadcasterVal;
        public double MaxForce
        {
            get { return broadcasterVal; }
            set { broadcasterVal = value; }
        }

        private double readerVal;
        public double Size
        {
            get { return readerVal; }
            set { readerVal = value; }
        }

        private double _WatcherVal;
        public double Mass
        {
            get { return _WatcherVal; }
            set { _WatcherVal = value; }
        }
    }
}
