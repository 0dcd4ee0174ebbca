/*
 * Holds one flange entry of a piping specification (size, pressure class, flange type, length and
 * mass) and supports copying, exact comparison, unit conversion and checking a placed flange
 * against it. Convert rewrites Length and Mass in place by passing them through the model's Units
 * together with a Units built for the given unit system. IsRespectedBy first converts the stored
 * values from the piping library's unit system to MKS, then compares them with the flange's own
 * length and mass.
 */
namespace Obdanix.MetaPiping.Core
{
    public class SpecificationFlange
    {

        private string m_DN;
        public string DN
        {
            get { return m_DN; }
            set { m_DN = value; }
        }

        private string m_PN;
        public string PN
        {
            get { return m_PN; }
            set { m_PN = value; }
        }

        private FlangeType m_Type;
        public FlangeType Type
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
        /// Copies all five values field by field; source must not be null.
        /// </summary>
        public void Clone(SpecificationFlange source)
        {
            DN = source.DN;
            PN = source.PN;
            Type = source.Type;

            Length = source.Length;
            Mass = source.Mass;
        }
        /// <summary>
        /// Checks each field in turn and stops at the first mismatch; doubles are compared with
        /// exact equality, so a rounding difference in Length or Mass makes two entries unequal.
        /// </summary>
        public bool Equal(SpecificationFlange other)
        {
            if (DN != other.DN)
            {
                return false;
            }

            if (PN != other.PN)
            {
                return false;
            }
            if (Type != other.Type)
            {
                return false;
            }
            if (Length != other.Length)
            {
                return false;
            }
            return Mass == other.Mass;
        }

        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // Returns early when the model already uses this unit system, so Length and Mass stay
            // untouched.
            if (aModel.Units.UnitSystem == currentUnits)
                return;

            Units newUnits = new Units(currentUnits);

            Length = aModel.Units.ConvertFrom(newUnits, UNIT.Length, Length);

            Mass = aModel.Units.ConvertFrom(newUnits, UNIT.Mass, Mass);
        }
        public bool IsRespectedBy(Flange aFlange, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel)
        {
            // The stored Length and Mass are expressed in the piping library's unit system, so
            // they are converted to MKS before comparing.
            Units libraryUnits = new Units(aPipingLibraryModel.Units);
            double mksLength = libraryUnits.ConvertToMKS(UNIT.Length, Length);
            double mksMass = libraryUnits.ConvertToMKS(UNIT.Mass, Mass);

            // Only length and mass are compared; DN, PN and Type play no part in the result. The
            // flange's values are compared directly with the MKS values, so they are taken to be
            // in MKS already.
            if (!Obdanix.Helper.Compare.Equal(aFlange.DL.Length, mksLength, 1e-09))
            {
                return false;
            }
            if (!Obdanix.Helper.Compare.Equal(aFlange.Mass, mksMass, 1e-09))
            {
                return false;
            }
            return true;
        }
    }
}
