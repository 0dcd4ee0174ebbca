/*
 * Holds the data for a rotational restraint support, adding description, stiffness, maximum
 * moment, size and mass to SupportBaseModel. Each setter stores the value as given, with no check
 * on range and no unit conversion. The two static methods return fixed values.
 */
namespace Obdanix.MetaPiping.Core
{
    public class RotationalRestraintModel : SupportBaseModel
	{
		private string m_Description;

		private double m_Stiffness;

		private double m_MaxMoment;

		private double m_Size;

		private double m_Mass;

		public string Description
		{
			get
			{
				return m_Description;
			}
			set
			{
				m_Description = value;
			}
		}

		public double Stiffness
		{
			get
			{
				return m_Stiffness;
			}
			set
			{
				m_Stiffness = value;
			}
		}

		public double MaxMoment
		{
			get
			{
				return m_MaxMoment;
			}
			set
			{
				m_MaxMoment = value;
			}
		}

		public double Size
		{
			get
			{
				return m_Size;
			}
			set
			{
				m_Size = value;
			}
		}

		public double Mass
		{
			get
			{
				return m_Mass;
			}
			set
			{
				m_Mass = value;
			}
		}

        internal static bool ResetResolver()
        {
            return true;
        }

        internal static bool DefineResolver()
        {
            return false;
        }
    }
}
