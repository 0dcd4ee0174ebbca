/*
 * Lets the user pick a material from a combo box built from the specification controller's current
 * material library. Each item carries its MaterialModel in Tag. The page's current material, set
 * by either SetCurrentMaterial overload, decides which item is preselected. SelectionChanged must
 * run after a current material is set. GetSelectedMaterial then returns the chosen item's model.
 */
using Obdanix.MetaPiping.Conception.Configurations;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.SDK;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Pages
{
  /// <summary>
  /// Logique d'interaction pour MaterialPage.xaml
  /// </summary>
  public partial class MaterialPage : Page
  {

        public MaterialPage()
        {
            InitializeComponent();
        }
    IObdanixApplication? _application;
    SpecController ? _specificationController;

    public MaterialModel materialModel;

    public void SetApplication(IObdanixApplication application)
    {
      _application = application;
    }

    public void SetSpecificationController(SpecController aSpecController)
    {
      _specificationController = aSpecController;
    }

    public void TranslateAll()
    {

    }

    public void SetCurrentMaterial(MaterialModel aMaterialModel)
    {
      materialModel = aMaterialModel;
    }

    /// <summary>
    /// This fills a new MaterialModel through Clone instead of storing aMaterial itself.
    /// </summary>
    public void SetCurrentMaterial(Model aModel, Material aMaterial)
    {
      materialModel = new MaterialModel("");
      materialModel.Clone(aModel, aMaterial);
    }

    public void SelectionChanged(Model aModel)
    {
      ComboBoxItem selectMaterialItem;
      ComboBoxItem materialItem;

      // Nothing is rebuilt when this configuration check is false.
      if (!ParamsDatabaseConfig.InvokeReponse(88))
        return;

      if (materialModel == null)
        return;

      // This stays null until a library entry matches the current material.
      selectMaterialItem = null;

      MaterialComboBox.Items.Clear();

      foreach (MaterialModel material in _specificationController.currentMaterialLibrary.Materials)
      {
        materialItem = new ComboBoxItem();
        // Each item reads as denomination, a separator string, then description.
        materialItem.Content = material.Denomination + ParamsDatabaseConfig.HiddenString(92) + material.Description;
        materialItem.Tag = material;
        MaterialComboBox.Items.Add(materialItem);

        // Matching compares Denomination only, so if several entries share it, the last one wins.
        if (materialModel.Denomination == material.Denomination)
          selectMaterialItem = materialItem;
      }

      // If no library entry matches, the current material is added as an extra item so it can
      // still be shown as selected.
      if (selectMaterialItem == null)
      {
        selectMaterialItem = new ComboBoxItem();
        selectMaterialItem.Content = materialModel.Denomination + ParamsDatabaseConfig.HiddenString(92) + materialModel.Description;
        selectMaterialItem.Tag = materialModel;
        MaterialComboBox.Items.Add(selectMaterialItem);
      }
      MaterialComboBox.SelectedItem = selectMaterialItem;
    }

    public MaterialModel GetSelectedMaterial()
    {
      // This gives null when nothing is selected, for example before SelectionChanged has filled
      // the list.
      if (MaterialComboBox.SelectedItem != null)
        return (MaterialModel)((ComboBoxItem)MaterialComboBox.SelectedItem).Tag;
      return null;
    }
  }
}
