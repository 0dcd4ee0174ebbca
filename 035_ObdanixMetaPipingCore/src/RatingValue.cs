/*
 * Holds one temperature and pressure pair, and both start at zero until they are set.
 */
namespace Obdanix.MetaPiping.Core
{
    public class RatingValue
    {
        /// <summary>
        /// Both are plain doubles with no unit or range checks, so any value, negatives included,
        /// is accepted.
        /// </summary>
        private double m_Temperature = 0;
        private double m_Pressure = 0;

        public double Temperature
        {
            get
            {
                return m_Temperature;
            }
            set
            {
                m_Temperature = value;
            }
        }
        public double Pressure
        {
            get
            {
                return m_Pressure;
            }
            set
            {
                m_Pressure = value;
            }
        }
    }
}
