/*
 * Plain data holder for a translational restraint: description, stiffness, maximum force, size and
 * mass, added to the members inherited from SupportBaseModel. No unit handling, validation or
 * defaults apply here, so each value is kept exactly as assigned.
 */
namespace Obdanix.MetaPiping.Core
{
    public class TranslationalRestraintModel : SupportBaseModel
    {
        private string m_Description;
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        private double m_Stiffness;
        public double Stiffness
        {
            get { return m_Stiffness; }
            set { m_Stiffness = value; }
        }

        private double m_MaxForce;
        public double MaxForce
        {
            get { return m_MaxForce; }
            set { m_MaxForce = value; }
        }

        private double m_Size;
        public double Size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        private double m_Mass;
        public double Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }
    }
}
