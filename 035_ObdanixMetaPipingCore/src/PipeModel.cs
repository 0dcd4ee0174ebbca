/*
 * Holds one pipe's name (PN), denomination (DN), outside diameter, wall thickness and mass per
 * metre. Values are filled by copying another PipeModel or a PipeSection, and Convert can move
 * them between unit systems. Equal compares them with a fixed tolerance.
 */
using System;

namespace Obdanix.MetaPiping.Core
{
    // Класс является контейнером для имени трубы,
    // наружного и внутреннего диаметра 
    public partial class PipeModel
    {
        public PipeModel(string aPN, string aDN)
        {
            PN = aPN;
            DN = aDN;
        }

        // Свойства класа
        private string _dn;
        public string DN // External diameter
        {
            get { return _dn; }
            set { _dn = value; }
        }

        private string _pn;
        public string PN
        {
            get { return _pn; }
            set { _pn = value; }
        }

        private double _outsideDiameter;
        public double OutsideDiameter
        {
            get { return _outsideDiameter; }
            set { _outsideDiameter = value; }
        }

        private double _thickness;
        public double Thickness
        {
            get { return _thickness; }
            set { _thickness = value; }
        }

        private double _linearMass;
        public double LinearMass // Масса погонного метра
        {
            get { return _linearMass; }
            set { _linearMass = value; }
        }

        // Clone Object
        public void Clone(PipeModel source)
        {
            // A null source DN leaves this pipe's DN as it was, which lets PipeGroupModel.Clone
            // keep the group DN for such pipes.
            if (source.DN != null)
            {
                DN = source.DN;
            }
            PN = source.PN;
            OutsideDiameter = source.OutsideDiameter;
            Thickness = source.Thickness;
            LinearMass = source.LinearMass;
        }

        // Clone Object
        public void Clone(Model aModel, PipeSection source)
        {
            // Only the dimensions change, and PN and DN stay as set. Thickness is converted with
            // the same Diameter unit as the outside diameter.
            OutsideDiameter = aModel.Units.ConvertFromMKS(UNIT.Diameter, source.Diameter);
            Thickness = aModel.Units.ConvertFromMKS(UNIT.Diameter, source.Thickness);
            LinearMass = aModel.Units.ConvertFromMKS(UNIT.LinearMass, source.LinearMass);
        }

        // Convert Object
        public void Convert(Model aModel, UNITSYSTEM currentUnits)
        {
            // Nothing changes when the model already uses currentUnits. Otherwise, each value goes
            // through aModel.Units.ConvertFrom with a Units object built for currentUnits.
            if (aModel.Units.UnitSystem == currentUnits)
                return;

            Units units = new Units(currentUnits);
            OutsideDiameter = aModel.Units.ConvertFrom(units, UNIT.Diameter, OutsideDiameter);
            Thickness = aModel.Units.ConvertFrom(units, UNIT.Diameter, Thickness);
            LinearMass = aModel.Units.ConvertFrom(units, UNIT.LinearMass, LinearMass);
        }

        // Equal
        public bool Equal(PipeModel other, bool checkName = false)
        {
            if (checkName)
            {
                if (PN != other.PN)
                    return false;
                if (DN != other.DN)
                    return false;
            }

            // The dimensions use a 0.001 tolerance, ten times the 0.0001 that
            // GetPipeModelByDimensions uses. The first value outside the tolerance returns false.
            double epsilon = 0.001;
            if (!Obdanix.Helper.Compare.Equal(OutsideDiameter, other.OutsideDiameter, epsilon))
                return false;
            if (!Obdanix.Helper.Compare.Equal(Thickness, other.Thickness, epsilon))
                return false;
            return Obdanix.Helper.Compare.Equal(LinearMass, other.LinearMass, epsilon);
        }
    }
}
