/*
 * Lets the user edit a card's DX, DY and DZ offsets either directly or as a length, azimuth and
 * elevation, and keeps both forms in step. Each key-up handler parses its own three boxes,
 * converts them with the geometry helper, and overwrites the other three boxes, formatted to the
 * chosen number of decimals. The previous card's offset is shown in polar form so its direction
 * can be copied. OK writes the three Cartesian boxes back to the card.
 */
using Alternet.Syntax;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Geometry = Obdanix.Helper.Geometry;


namespace Obdanix.MetaPiping.Metal.Dialogs
{
    public partial class SmartCoordinates : Window
    {
        private FreCard m_Card;

        private bool m_Global = false; //是否直接是全局坐标
        private int m_Decimals = 3; //小数点后保留位数

        /// <summary>
        /// Shows the card's DX, DY and DZ with the same offset in polar form, and the direction of
        /// the previous card that has an offset, for reuse.
        /// </summary>
        public SmartCoordinates(FreCard aCard, FreCard aPreviousCard, int aUnits, bool aZVertical, int aDecimals)
        {
            InitializeComponent();
            m_Card = aCard;
            // This flag is passed to both conversion directions, so the two always agree.
            m_Global = aZVertical;
            // Replaces the default of 3 for every value formatted afterwards.
            m_Decimals = aDecimals;
            txtDX.Text = aCard.GetString("DX");
            txtDY.Text = aCard.GetString("DY");
            txtDZ.Text = aCard.GetString("DZ");
            // Fills the polar boxes from the card's current offsets; passing null is fine because
            // the handler reads neither argument.
            Cartesian_KeyUp(null, null);
            if (aPreviousCard != null)
            {
                double length, azimuth, elevation;
                // The previous card's offsets are read as numbers, and only their polar form is
                // displayed.
                Geometry.CartesianToPolarCoordinates(aPreviousCard.GetReal("DX"), aPreviousCard.GetReal("DY"), aPreviousCard.GetReal("DZ"), m_Global, out length, out azimuth, out elevation);
                txtLengthPrev.Text = StrUtils.SmartFormat(length, m_Decimals);
                txtAzimuthPrev.Text = StrUtils.SmartFormat(azimuth, m_Decimals);
                txtElevationPrev.Text = StrUtils.SmartFormat(elevation, m_Decimals);
            }
        }

        private void Cartesian_KeyUp(object sender, KeyEventArgs e)
        {
            double dx, dy, dz;
            double length = 0, azimuth = 0, elevation = 0;            

            // Text that fails to parse gives 0, so DX 3, DY 4 and a blank DZ are converted as (3,
            // 4, 0).
            double.TryParse(txtDX.Text, out dx);
            
            double.TryParse(txtDY.Text, out dy);
            
            double.TryParse(txtDZ.Text, out dz);

            Geometry.CartesianToPolarCoordinates(dx, dy, dz, m_Global, out length, out azimuth, out elevation);

            txtLength.Text = StrUtils.SmartFormat(length, m_Decimals);
            txtAzimuth.Text = StrUtils.SmartFormat(azimuth, m_Decimals);
            txtElevation.Text = StrUtils.SmartFormat(elevation, m_Decimals);
        }

        private void Polar_KeyUp(object sender, KeyEventArgs e)
        {
            double length, azimuth, elevation;
            double dx = 0, dy = 0, dz = 0;

            double.TryParse(txtLength.Text, out length);
            
            double.TryParse(txtAzimuth.Text, out azimuth);
            
            double.TryParse(txtElevation.Text, out elevation);
            
            // Setting Text from code raises no KeyUp, so this handler and Cartesian_KeyUp never
            // trigger each other.
            Geometry.PolarToCartesianCoordinates(length, azimuth, elevation, m_Global, out dx, out dy, out dz);

            txtDX.Text = StrUtils.SmartFormat(dx, m_Decimals);
            txtDY.Text = StrUtils.SmartFormat(dy, m_Decimals);
            txtDZ.Text = StrUtils.SmartFormat(dz, m_Decimals);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The box text is stored as typed, not the parsed numbers.
            m_Card.SetFieldValue("DX", txtDX.Text, false);
            m_Card.SetFieldValue("DY", txtDY.Text, false);
            m_Card.SetFieldValue("DZ", txtDZ.Text, false);

            DialogResult = true;
            Close();
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Only the angles are copied and the current length stays, so the offset keeps its
            // size but takes the previous card's direction.
            txtAzimuth.Text = txtAzimuthPrev.Text;
            txtElevation.Text = txtElevationPrev.Text;

            // Recomputes DX, DY and DZ from the copied angles, because setting Text does not do
            // this on its own.
            Polar_KeyUp(null, null);
        }
    }
}
