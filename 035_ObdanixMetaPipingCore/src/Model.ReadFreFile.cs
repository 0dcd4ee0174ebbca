using System.Collections.Generic;
using System.Dynamic;
using System.Windows.Media.Media3D;
using Newtonsoft.Json.Linq;

namespace Obdanix.MetaPiping.Core
{
    public partial class Model
    {
        /// <summary>
        /// Reads a PIPESTRESS input: its IDEN/INFO settings (code, edition, units, vertical axis,
        /// plant, engineer) and its cards and errors. The room temperature and the densities are
        /// the defaults to keep; NaN leaves the model's own.
        /// </summary>
        public void ReadFreFile(string aFilename, IList<string> aLines, double aRoomTemperature, double aOperatingDensity, double aTestDensity)
        {
            FreReader.ReadInfo(aLines, out char code, out int edition, out int units, out bool zVertical, out string plant, out string engineer);
            Units = new Units((UNITSYSTEM)units);
            OutUnits = Units;
            ZVertical = zVertical;
            Plant = plant;
            Engineer = engineer;
            CalculationCode = PipingCode.GetPipingCode(code, edition, PressureStiffening, BranchModeling);
            if (!double.IsNaN(aRoomTemperature))
                DefaultRoomTemperature = aRoomTemperature;
            if (!double.IsNaN(aOperatingDensity))
                DefaultOperatingDensity = aOperatingDensity;
            if (!double.IsNaN(aTestDensity))
                DefaultTestDensity = aTestDensity;
            FreReader.ReadCards(aFilename, aLines, Cards, Errors, out units, out char delimitor, out zVertical);
        }
    }
}
