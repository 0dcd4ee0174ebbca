/*
 * Holds a design condition as a display brush with temperature and pressure values; each
 * construction first calls TokenClassManager.WarmUp.
 */
namespace Obdanix.MetaPiping.Revision
{
    public class DesignConditionElement
    {
        public DesignConditionElement()
        {
            Obdanix.Managers.TokenClassManager.WarmUp();
        }

        public System.Windows.Media.SolidColorBrush Brush { get; set; }

        public double Temperature { get; set; }

        public double Pressure { get; set; }

        /// <summary>
        /// Takes no input and returns true; GetDescriptor below returns false.
        /// </summary>
        internal static bool UpdateDescriptor()
        {
            return true;
        }

        internal static bool GetDescriptor()
        {
            return false;
        }
    }
}
