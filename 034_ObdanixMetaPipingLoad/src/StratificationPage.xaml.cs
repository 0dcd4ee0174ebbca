/*
 * Code-behind for a WPF page that edits one stratification, using the index of the cbMethod combo
 * box to choose among five input layouts. SetDesignModel must run before SetStratification or an
 * Apply click, because both convert values through the model's unit system; it also puts each
 * field's unit label in its tooltip. SetStratification turns stored MKS values into display text,
 * and OnMethodSelectionChanged shows the input grid for the chosen method. Apply converts the text
 * back to MKS, builds a new Stratification and hands it to the LoadingViewModel. Remove is
 * forwarded to the view model as well.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

using Obdanix.Helper;

using Obdanix.MetaPiping;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Layers;

namespace Obdanix.MetaPiping.Load
{
	public partial class StratificationPage : Page
	{
        /// <summary>
        /// Creates the page for the loading view model; the title page shows in the top frame.
        /// </summary>
        public StratificationPage(LoadingViewModel aViewModel)
        {
            InitializeComponent();
            _ViewModel = aViewModel;
            // The title page is kept in a field so SetTitleDescription can update it later.
            _TitlePage = new LoadTitlePage();
            TitleFrame.Navigate(_TitlePage);
        }

		private LoadTitlePage _TitlePage;
		private LoadingViewModel _ViewModel;
		/// <summary>
		/// Stays null until SetDesignModel runs.
		/// </summary>
		private Model _Model;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetDesignModel(Model aModel)
		{
			_Model = aModel; 
			T1.ToolTip = _Model.Units.GetUnitLabel(UNIT.Temperature);
			T2.ToolTip = T1.ToolTip;
			V1.ToolTip = _Model.Units.GetUnitLabel(UNIT.Length);
			V2.ToolTip = V1.ToolTip;
			Gu.ToolTip = _Model.Units.GetUnitLabel(UNIT.TemperatureGradient);
			// GuX and GvX take temperature gradients like Gu, so they share its unit label.
			GvX.ToolTip = Gu.ToolTip;
			GuX.ToolTip = Gu.ToolTip;
			Alpha.ToolTip = _Model.Units.GetUnitLabel(UNIT.Stress);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTitleDescription(string aValue)
		{
			_TitlePage.SetDescription(aValue);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetStratification(Stratification aStratification)
		{
			// A null stratification only clears the method selection. The text boxes keep whatever
			// they held, and _Model is not used.
			if (aStratification == null)
			{
				cbMethod.SelectedIndex = -1;
				return;
			}

			// The combo index is the enum's integer value, and BuildStratification casts it back
			// the same way, so the combo items must stay in enum order.
			cbMethod.SelectedIndex = (int) aStratification.Type;
			T1.Text = aStratification != null ? _Model.Units.ConvertTemperatureFromMKSToString(aStratification.T1,20) : "";
			T2.Text = aStratification != null ? _Model.Units.ConvertTemperatureFromMKSToString(aStratification.T2,20) : "";
			V1.Text = aStratification != null ? _Model.Units.ConvertFromMKSToString(UNIT.Length,aStratification.V1,20,false) : "";
			V2.Text = aStratification != null ? _Model.Units.ConvertFromMKSToString(UNIT.Length,aStratification.V2,20,false) : "";
			Gu.Text = aStratification != null ? _Model.Units.ConvertFromMKSToString(UNIT.TemperatureGradient,aStratification.Gu,20,false) : "";
			// GuX mirrors Gu, so the method-4 layout shows the same Gu value as the method-3
			// layout.
			GuX.Text = Gu.Text;
			GvX.Text = aStratification != null ? _Model.Units.ConvertFromMKSToString(UNIT.TemperatureGradient,aStratification.Gv,20,false) : "";
			Alpha.Text = aStratification != null ? _Model.Units.ConvertFromMKSToString(UNIT.Stress,aStratification.Alpha,20,false) : "";
			// Offset components use plain ToString formatting, with no unit conversion.
			X.Text = aStratification.V.X.ToString();
			Y.Text = aStratification.V.Y.ToString();
			Z.Text = aStratification.V.Z.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMethodSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int config = cbMethod.SelectedIndex;

			// All three grids are collapsed first so that only the chosen one ends up visible. An
			// index of -1 or above 4 leaves none shown.
			gridSTRF_T.Visibility = Visibility.Collapsed;
			gridSTRF_Gu.Visibility = Visibility.Collapsed;
			gridSTRX.Visibility = Visibility.Collapsed;
			
			switch (config)
			{
				case 0:
				case 1:
				case 2:
					gridSTRF_T.Visibility = Visibility.Visible;
					// Methods 0 to 2 share one grid. Method 0 enables neither V field, 1 enables
					// V1 only, and 2 enables both; for example, config 1 gives V1 enabled and V2
					// disabled.
					V1.IsEnabled = config > 0;
					V2.IsEnabled = config > 1;
					break;

				case 3:
					gridSTRF_Gu.Visibility = Visibility.Visible;
					break;

				case 4:
					gridSTRX.Visibility = Visibility.Visible;
					break;

				default:
					break;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnApplyClick(object sender, RoutedEventArgs e)
		{
			var config = cbMethod.SelectedIndex;
			var T1 = 0.0;
			var T2 = 0.0;
			var V1 = 0.0;
			var V2 = 0.0;
			var Gu = 0.0;
			var Gv = 0.0;
			// Alpha is converted for every method, while the other inputs stay 0 unless the chosen
			// method reads them.
			var alpha = _Model.Units.ConvertToMKS(UNIT.Stress, this.Alpha.Text);
			
			switch (config)
			{
				case 0:
				case 1:
				case 2:
					T1 = _Model.Units.ConvertTemperatureToMKS(this.T1.Text);
					T2 = _Model.Units.ConvertTemperatureToMKS(this.T2.Text);
					V1 = _Model.Units.ConvertToMKS(UNIT.Length, this.V1.Text);
					V2 = _Model.Units.ConvertToMKS(UNIT.Length, this.V2.Text);
					break;

				case 3:
					Gu = _Model.Units.ConvertToMKS(UNIT.TemperatureGradient, this.Gu.Text);
					break;

				case 4:
					Gu = _Model.Units.ConvertToMKS(UNIT.TemperatureGradient, this.GuX.Text);
					Gv = _Model.Units.ConvertToMKS(UNIT.TemperatureGradient, this.GvX.Text);
					break;

				default:
					break;
			}
			
			double xOffset, yOffset, zOffset;
			
			// TryParse leaves 0 in an offset whose text does not parse, so a blank or invalid box
			// gives a zero component.
			double.TryParse(this.X.Text, out xOffset);
			double.TryParse(this.Y.Text, out yOffset);
			double.TryParse(this.Z.Text, out zOffset);
			
			var stratification = BuildStratification(config, alpha, T1, T2, V1, V2, Gu, Gv, xOffset, yOffset, zOffset);

			_ViewModel.CreateStratification(stratification);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnRemoveClick(object sender, RoutedEventArgs e)
		{
			_ViewModel.RemoveStratification();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Stratification BuildStratification(int config, double alpha, double T1, double T2, double V1, double V2, double Gu, double Gv, double xOffset, double yOffset, double zOffset)
		{
			// Only the fields of the chosen method are set here; the rest keep whatever the
			// constructor gives them.
			var stratification = new Stratification(-1);

			stratification.Alpha = alpha;
			stratification.Type = (StratificationType) config;
			switch (config)
			{
				case 0:
				case 1:
				case 2:
					stratification.T1 = T1;
					stratification.T2 = T2;
					stratification.V1 = V1;
					stratification.V2 = V2;
					break;

				case 3:
					stratification.Gu = Gu;
					break;

				case 4:
					stratification.Gu = Gu;
					stratification.Gv = Gv;
					// The offsets parsed in OnApplyClick reach the stratification only for method
					// 4.
					stratification.V = new Vector3D(xOffset, yOffset, zOffset);
					break;
			}

			return stratification;
		}
	}
}
