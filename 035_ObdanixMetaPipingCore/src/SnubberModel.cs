/*
 * Holds the data for a snubber support, adding description, stiffness, maximum force, size and
 * mass to SupportBaseModel. Values are stored exactly as they are set. The static methods return
 * fixed booleans.
 */
namespace Obdanix.MetaPiping.Core
{
    public class SnubberModel : SupportBaseModel
    {
        private string m_Description;

        private double m_Stiffness;

        private double m_MaxForce;

        private double m_Size;

        private double m_Mass;

        public string Description { get => m_Description; set => m_Description = value; }
        public double Stiffness { get => m_Stiffness; set => m_Stiffness = value; }
        public double MaxForce { get => m_MaxForce; set => m_MaxForce = value; }
        public double Size { get => m_Size; set => m_Size = value; }
        public double Mass { get => m_Mass; set => m_Mass = value; }

        internal static bool CreateResolver()
        {
            return true;
        }

        internal static bool ViewResolver()
        {
            return false;
        }
    }
}
