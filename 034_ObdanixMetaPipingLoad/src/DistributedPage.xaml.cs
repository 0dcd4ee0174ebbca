/*
 * Edits one distributed load (wind, snow or force per length) on a WPF page and hands the result
 * to a LoadingViewModel. SetDesignModel must run before SetDistributed or Apply, because both use
 * the model's unit system to convert between stored values and the text boxes. SetDistributed
 * fills the boxes from a stored load and records its type. That stored type later decides which
 * boxes Apply reads and how it builds the load vector. Apply and Remove pass the work to the view
 * model, and SetDistributedType only switches which input grids are visible.
 */
#region --- Using directives ---

using Obdanix.MetaPiping.Core;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

#endregion

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Логика взаимодействия для DistributedPage.xaml
    /// </summary>
    public partial class DistributedPage : Page, IComponentConnector
    {
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public DistributedPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            _viewModel = aViewModel;
            _titlePage = new LoadTitlePage();
            TitleFrame.Navigate(_titlePage);
        }

        /// <summary>
        /// Title page in the top frame; SetTitleDescription forwards its text here.
        /// </summary>
        private LoadTitlePage _titlePage;

        private LoadingViewModel _viewModel;

        private Model _model;

        /// <summary>
        /// Set by SetDistributed and read by BtnApply_Click; until SetDistributed runs it holds the
        /// enum's default value.
        /// </summary>
        private DistributedLoadType _type;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDesignModel(Model aModel)
        {
            _model = aModel;
            // Also stores the model whose Units every later conversion uses, so this call must
            // come first.
            P.ToolTip = _model.Units.GetUnitLabel(UNIT.LinearForce);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTitleDescription(string aValue)
        {
            _titlePage.SetDescription(aValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDistributed(DistributedLoad aDistributed, DistributedLoadType aType)
        {
            _type = aType;
            if (aType == DistributedLoadType.WIND || aType == DistributedLoadType.SNOW)
            {
                // For wind and snow, the load vector's length is its magnitude: for (3,0,4), P
                // shows 5 converted to display units.
                double length = (aDistributed != null) ? aDistributed.Load.Length : 0.0;
                P.Text = ((aDistributed != null) ? _model.Units.ConvertFromMKSToString(UNIT.LinearForce, length, 20) : "");
                if (aType == DistributedLoadType.WIND)
                {
                    // Wind direction is shown as the unit vector, so (3,0,4) gives X=0.6, Y=0,
                    // Z=0.8; a zero-length vector leaves the boxes blank instead of dividing by
                    // zero.
                    X.Text = ((aDistributed != null) && (length != 0.0) ? (aDistributed.Load.X / length).ToString() : "");
                    Y.Text = ((aDistributed != null) && (length != 0.0) ? (aDistributed.Load.Y / length).ToString() : "");
                    Z.Text = ((aDistributed != null) && (length != 0.0) ? (aDistributed.Load.Z / length).ToString() : "");
                }
            }
            else if (aType == DistributedLoadType.FDIS)
            {
                // Force-per-length loads show each component converted on its own, and P is left
                // untouched.
                X.Text = ((aDistributed != null) ? _model.Units.ConvertFromMKSToString(UNIT.LinearForce, aDistributed.Load.X, 20) : "");
                Y.Text = ((aDistributed != null) ? _model.Units.ConvertFromMKSToString(UNIT.LinearForce, aDistributed.Load.Y, 20) : "");
                Z.Text = ((aDistributed != null) ? _model.Units.ConvertFromMKSToString(UNIT.LinearForce, aDistributed.Load.Z, 20) : "");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDistributedType(int type)
        {
            // 0 shows both grids, 1 only gridP, 2 only gridD; any other value leaves visibility as
            // it was.
            switch (type)
            {
                case 0:
                    gridP.Visibility = Visibility.Visible;
                    gridD.Visibility = Visibility.Visible;
                    break;
                case 1:
                    gridP.Visibility = Visibility.Visible;
                    gridD.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    gridP.Visibility = Visibility.Collapsed;
                    gridD.Visibility = Visibility.Visible;
                    break;
            }
        }

        /**
              Create a new distributed load.
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            double value = 0.0;
            double x = 0.0;
            double y = 0.0;
            double z = 0.0;
            // A failed TryParse leaves its value at 0, so empty or bad text adds nothing to the
            // vector; a type other than these three gives a zero vector.
            switch (_type)
            {
                case DistributedLoadType.WIND:
                    double.TryParse(P.Text, out value);
                    double.TryParse(X.Text, out x);
                    double.TryParse(Y.Text, out y);
                    double.TryParse(Z.Text, out z);
                    value *= _model.Units.GetUnitMultiplier(UNIT.LinearForce);
                    // The direction is not normalised here, so its entered size scales the load:
                    // P=5, X=0.6 gives x = 0.6 × 5 × multiplier.
                    x *= value;
                    y *= value;
                    z *= value;
                    break;
                case DistributedLoadType.SNOW:
                    double.TryParse(P.Text, out value);
                    value *= _model.Units.GetUnitMultiplier(UNIT.LinearForce);
                    // Snow always acts downward along the model's vertical axis, Z or Y, with P as
                    // its magnitude.
                    if (_model.ZVertical)
                    {
                        z = -value;
                    }
                    else
                    {
                        y = -value;
                    }
                    break;
                case DistributedLoadType.FDIS:
                    double.TryParse(X.Text, out x);
                    double.TryParse(Y.Text, out y);
                    double.TryParse(Z.Text, out z);
                    double multiplier = _model.Units.GetUnitMultiplier(UNIT.LinearForce);
                    x *= multiplier;
                    y *= multiplier;
                    z *= multiplier;
                    break;
            }

            // The stored _type goes with the vector, so the load keeps the type last set by
            // SetDistributed.
            DistributedLoad load = new DistributedLoad(-1, _type, new Vector3D(x, y, z));
            _viewModel.CreateDistributed(load);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.RemoveDistributed();
        }
    }
}
