/*
 * Shows a longitudinal weld type and mismatch length on a WPF page and reads them back in MKS
 * units. The application and both controllers come in through setters. TranslateAll fills the Type
 * combo with three translated entries. InitializePage turns on updates, then SelectionChanged
 * shows the values of a single selected Piping, or else the specification's current piping values.
 * FinalizePage turns updates off again. GetMKSLongWeldProperties converts the edited fields back
 * into an enum value and an MKS length.
 */
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
  /// <summary>
  /// Logique d'interaction pour LongWeldPage.xaml
  /// </summary>
  public partial class LongWeldPage : Page
  {

        public LongWeldPage()
        {
            InitializeComponent();
        }
    /// <summary>
    /// These are filled only by the setters, and TranslateAll and GetMKSLongWeldProperties use them
    /// without a null check, so the setters must run first.
    /// </summary>
    IObdanixApplication? _application;
    SpecController? _specificationController;
    SelectionController? _selectionController;

    /// <summary>
    /// This is true only between InitializePage and FinalizePage, and SelectionChanged does nothing
    /// while it is false.
    /// </summary>
    bool _loadFinished;

    public void SetApplication(IObdanixApplication application)
    {
      _application = application;
    }

    public void SetSelectionController(SelectionController aSelectionController)
    {
      _selectionController = aSelectionController;
    }

    public void SetSpecificationController(SpecController aSpecController)
    {
      _specificationController = aSpecController;
    }

    public void TranslateAll()
    {
      // Clearing first keeps exactly three entries on repeated calls; the item order must match
      // LongWeldType, because SelectedIndex is cast to and from that enum.
      Type.Items.Clear();
      Type.Items.Add(_application.GetTranslated(ParamsDatabaseConfig.HiddenString(76)));
      Type.Items.Add(_application.GetTranslated(ParamsDatabaseConfig.HiddenString(80)));
      Type.Items.Add(_application.GetTranslated(ParamsDatabaseConfig.HiddenString(84)));
    }

    public void InitializePage()
    {
      // This must be set before the call below, or SelectionChanged would return without filling
      // the fields.
      _loadFinished = true;
      SelectionChanged();
      Mismatch.ToolTip = _selectionController.model.Units.GetUnitLabel(UNIT.Length);
    }

    public void FinalizePage()
    {
      _loadFinished = false;
    }

    public void SelectionChanged()
    {
      Piping aPiping;

      // When this configuration check is true, the fields are left as they are.
      if (ParamsDatabaseConfig.InvokeReponse(84))
        return;

      if (!_loadFinished)
        return;

      if (_specificationController == null)
        return;

      if (_selectionController == null)
        return;
      
      // Only a single selected Piping shows its own values. One non-Piping object, an empty
      // selection or several objects (for example two pipings, Count 2) all fall back to the
      // specification's current values.
      if (_selectionController.selectedList.Count == 1)
      {
        if (_selectionController.selectedList[0] is not Piping)
        {
          Type.SelectedIndex = (int)_specificationController.currentPipingValues.LongWeldType;
          // The mismatch is stored in MKS and shown as a string in the model's length unit.
          Mismatch.Text = _selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, _specificationController.currentPipingValues.MKS_LongWeldMismatch, 20, false);
          return;
        }
        aPiping = (Piping)_selectionController.selectedList[0];
        Type.SelectedIndex = (int)aPiping.LongWeldType;
        Mismatch.Text = _selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, aPiping.LongWeldMismatch, 20, false);
        return;
      }

      Type.SelectedIndex = (int)_specificationController.currentPipingValues.LongWeldType;
      Mismatch.Text = _selectionController.model.Units.ConvertFromMKSToString(UNIT.Length, _specificationController.currentPipingValues.MKS_LongWeldMismatch, 20, false);
    }

    public void SpecificationChanged()
    {

    }

    public void GetMKSLongWeldProperties(out LongWeldType aLongWeldType, out double aMKSLongWeldMismatch)
    {
      double aLongWeldMismatch;

      // If nothing is selected, SelectedIndex is -1 and that value is cast as is.
      aLongWeldType = (LongWeldType)Type.SelectedIndex;

      aLongWeldMismatch = 0.0;
      // double.TryParse uses the current culture, and text that is empty or not numeric becomes 0.
      if (double.TryParse(Mismatch.Text, out aLongWeldMismatch) == false)
      {
        aLongWeldMismatch = 0.0;
      }
      // This reverses the display conversion, turning the typed length back into MKS.
      aMKSLongWeldMismatch = _selectionController.model.Units.ConvertToMKS(UNIT.Length, aLongWeldMismatch);
    }
  }
}
