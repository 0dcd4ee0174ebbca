/*
 * Describes one socket type with a description, length, mass and thickness factor, all stored
 * exactly as set. It sits at the bottom of the SocketModel to SocketPressionItem to SocketTypeItem
 * chain. The two static methods return fixed booleans and have no effect.
 */
namespace Obdanix.MetaPiping.Core
{
    public class SocketTypeItem
	{
		private string m_description;

		private double m_length;

        private double m_ThicknessFactor;
		private double m_mass;

		public string Description
		{
			get
			{
				return m_description;
			}
			set
			{
				m_description = value;
			}
		}

		public double Length
		{
			get
			{
				return m_length;
			}
			set
			{
				m_length = value;
			}
		}

		public double Mass
		{
			get
			{
				return m_mass;
			}
			set
			{
				m_mass = value;
			}
		}

        public double ThicknessFactor
        {
            get
            {
                return m_ThicknessFactor;
            }
            set
            {
                m_ThicknessFactor = value;
            }
        }

        internal static bool SearchResolver()
        {
            return true;
        }

        internal static bool FindResolver()
        {
            return false;
        }
	}
}
