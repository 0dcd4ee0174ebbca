/*
 * Manages the specification libraries behind the piping and beam commands. It renumbers model
 * sections and materials by specification position, reapplies out-of-specification beam data to
 * grouped beams, and locates, lists and loads material, piping and specification libraries. It
 * fills a specification combo box and handles its selection. A selection turns a specification
 * name into its material and piping libraries, renumbers those materials from the block that
 * matches the name's index in the model list, and then refreshes the dependent section combo box.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Pages;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Specification
{
  public partial class SpecController
  {
    /// <summary>
    /// Numbers sections in model order from 1 and materials from 100. Both sequences run with no
    /// gaps, so with three sections and two materials the names become 1, 2, 3 and 100, 101.
    /// </summary>
    public void RenameSectionsAndMaterialsFromStart(Model aModel)
    {
      int sectionNumber = 1;
      foreach (Section section in aModel.Sections)
      {
        section.Name = sectionNumber.ToString();
        ++sectionNumber;
      }
      int materialNumber = 100;
      foreach (Material material in aModel.Materials)
      {
        material.Name = materialNumber.ToString();
        ++materialNumber;
      }
    }

    public void RenameSectionsAndMaterialsofNextSpecs(
      Model aModel,
      string aRemovedSpecificationName)
    {
      // When the removed name is at the last position there are no later specifications to shift,
      // so nothing is renamed.
      int index = aModel.Specifications.IndexOf(aRemovedSpecificationName);
      if (index >= aModel.Specifications.Count - 1)
        return;
      foreach (Section section in aModel.Sections)
      {
        int row;
        int col;
        // SplitSpecificationItemId splits a name into a specification row and a position within it. Items in rows
        // after the removed one move up one row: row 3, col 4 becomes 9000 + 2*100 + 5 = 9205.
        this.SplitSpecificationItemId(section.Name, out row, out col);
        if (row > index)
          section.Name = (m_SpecificationItemIdBase + (row - 1) * m_SpecificationItemIdsPerSpecification + (col + 1)).ToString();
      }
      foreach (Material material in aModel.Materials)
      {
        int row;
        int col;
        this.SplitSpecificationItemId(material.Name, out row, out col);
        if (row > index)
          material.Name = (m_SpecificationItemIdBase + (row - 1) * m_SpecificationItemIdsPerSpecification + (col + 1)).ToString();
      }
    }

    public void UpdateBeamSectionsAndMaterialsFromSpecification(
      List<List<Beam>> aSortedBeamListBySpec)
    {
      // Tracks whether at least one command ran, so that observers hear about it once and only
      // after a real change.
      bool anyBeamModified = false;
      for (int index = 0; index < aSortedBeamListBySpec.Count; ++index)
      {
        List<Beam> beamSilo = aSortedBeamListBySpec[index];
        // Beam groups are matched to out-of-specification beam entries by position. A group whose
        // index has no matching entry is left unchanged.
        if (this.outofspecSpecification.Beams.Count > index)
        {
          BeamSpecificationModel beam = this.outofspecSpecification.Beams[index];
          foreach (Beam aBeamModified in beamSilo)
          {
            // Every beam in a group gets the section and material of the same spec beam. The
            // shared piping values are overwritten before each command is built.
            this.currentPipingValues.MKS_SpecBeamSection = this.GetMKSSectionWithSpecBeam(beam);
            this.currentPipingValues.SpecMaterial = this.GetMaterialWithSpecBeam(beam);
            // Each command is applied at once through Redo rather than being queued, and the loop
            // keeps no reference to it.
            new ModifyBeamCommand(this.model, aBeamModified, this.currentPipingValues).Redo();
            anyBeamModified = true;
          }
        }
      }
      if (!anyBeamModified)
        return;
      // Notifies every registered command observer once, passing a null command because the change
      // comes from several commands at once.
      foreach (object plugin in (this.m_Application as IObdanixPluginRegistry).EnumPluginSupportingInterface<IObdanixCommandObserver>())
        (plugin as IObdanixCommandObserver).ModelChangedByCommand(this.model, (BaseCommand) null);
    }

    public string GetMaterialLibrariesDirectory()
    {
      // Gives the data directory plus libraries/Materials.
      return Path.Combine(Path.Combine(this.m_Application.GetDatasDirectory(), "libraries"), "Materials");
    }

    public string GetPipingLibrariesDirectory()
    {
      return Path.Combine(Path.Combine(this.m_Application.GetDatasDirectory(), "libraries"), "Piping");
    }

    /// <summary>
    /// Unlike the material and piping directories, specifications sit directly under the data
    /// directory, not under libraries.
    /// </summary>
    public string GetSpecificationLibrariesDirectory()
    {
      return Path.Combine(this.m_Application.GetDatasDirectory(), "Specifications");
    }

    /// <summary>
    /// Lists library names from the fixed data directory, filtered by the model's unit system. The
    /// loaders below instead resolve each name's directory through preferences.
    /// </summary>
    public List<string> GetMaterialLibrariesName(MaterialLibraryType aModule)
    {
      return MaterialLibraryViewModel.FindLibrariesByUnits(this.GetMaterialLibrariesDirectory(), this.model.Units.UnitSystem, aModule);
    }

    public List<string> GetPipingLibrariesName()
    {
      return PipingLibraryViewModel.FindLibrariesByUnits(this.GetPipingLibrariesDirectory(), this.model.Units.UnitSystem);
    }

    public List<string> GetSpecificationLibrariesName()
    {
      List<string> specificationNames = new List<string>();
      // Extensions are stripped, so two files that share a base name but differ in extension
      // produce duplicate entries.
      foreach (string shortFilename in FileUtils.GetShortFilenamesInDirectory(this.GetSpecificationLibrariesDirectory()))
      {
        string withoutExtension = Path.GetFileNameWithoutExtension(shortFilename);
        specificationNames.Add(withoutExtension);
      }
      return specificationNames;
    }

    public MaterialLibraryModel LoadMaterialLibraryByName(string aMaterialLibraryShortName)
    {
      // The directory comes from preferences per name and library type, so a library can be loaded
      // from outside the default data directory.
      return MaterialLibraryViewModel.LoadLibrary(this.m_Preferences.GetDirectory(aMaterialLibraryShortName, DatabaseType.Material), aMaterialLibraryShortName);
    }

    public PipingLibraryModel LoadPipingLibrary(string aPipingLibraryShortName)
    {
      return PipingLibraryViewModel.LoadLibrary(this.m_Preferences.GetDirectory(aPipingLibraryShortName, DatabaseType.Piping), aPipingLibraryShortName);
    }

    public SpecificationLibraryModel LoadSpecificationLibraryByName(string aSpecificationShortName)
    {
      return SpecificationLibraryViewModel.LoadLibrary(this.m_Preferences.GetDirectory(aSpecificationShortName, DatabaseType.Specification), aSpecificationShortName);
    }

    public string GetMaterialLibraryByName(string aMaterialLibraryShortName)
    {
      return MaterialLibraryViewModel.GetLibraryFullPath(this.m_Preferences.GetDirectory(aMaterialLibraryShortName, DatabaseType.Material), aMaterialLibraryShortName);
    }

    public string GetPipingLibraryByName(string aPipingLibraryShortName)
    {
      return PipingLibraryViewModel.GetLibraryFullPath(this.m_Preferences.GetDirectory(aPipingLibraryShortName, DatabaseType.Piping), aPipingLibraryShortName);
    }

    public string GetSpecificationLibraryByName(string aSpecificationShortName)
    {
      return SpecificationLibraryViewModel.GetLibraryFullPath(this.m_Preferences.GetDirectory(aSpecificationShortName, DatabaseType.Specification), aSpecificationShortName);
    }

    /// <summary>
    /// Returns true for calculation codes '7', '6', '1' and 'X'. It returns false when no
    /// calculation code is set, so 'E' gives false here but true in IsComposite.
    /// </summary>
    public bool IsClass1()
    {
      if (this.model.CalculationCode == null)
        return false;
      if (this.model.CalculationCode.Code != '7' && this.model.CalculationCode.Code != '6')
      {
        if (this.model.CalculationCode.Code != '1')
          return this.model.CalculationCode.Code == 'X';
      }
      return true;
    }

    public bool IsComposite()
    {
      if (this.model.CalculationCode != null)
        return this.model.CalculationCode.Code == 'E';
      return false;
    }

    /// <summary>
    /// A '*' specification code acts as a wildcard and matches any model code. Otherwise the two
    /// codes must be equal.
    /// </summary>
    public bool AreCodesCompatibles(char specCode, char modelCode)
    {
      if (specCode == '*')
        return true;
      return specCode == modelCode;
    }

    /// <summary>
    /// An edition of 0 in the specification matches every model edition.
    /// </summary>
    public bool AreEditionsCompatibles(int specEdition, int modelEdition)
    {
      if (specEdition == 0)
        return true;
      return specEdition == modelEdition;
    }

    public bool IsSpecificationEmpty(ObdanixModule aModule)
    {
      bool isEmpty;
      switch (aModule)
      {
        case ObdanixModule.Pipe:
          // For pipes, emptiness needs both an empty specification list in the model and no
          // out-of-specification pipes. Beams only check the out-of-specification beams, and any
          // other module is never reported empty.
          isEmpty = this.model.Specifications.Count == 0 && this.outofspecSpecification.Pipes.Count == 0;
          break;
        case ObdanixModule.Beam:
          isEmpty = this.outofspecSpecification.Beams.Count == 0;
          break;
        default:
          isEmpty = false;
          break;
      }
      return isEmpty;
    }

    public void InitializeSpecificationCombobox(
      ComboBox aSpecificationComboBox,
      string aCurrentSpecificationName,
      bool aAddVariable = false)
    {
      // Item order is: the optional "Out Of Specification" entry, then each specification that
      // loads, and last the entry tagged with the out-of-specification data.
      aSpecificationComboBox.Items.Clear();
      ComboBoxItem comboBoxItem;
      if (aAddVariable)
      {
        comboBoxItem = new ComboBoxItem();
        // This entry has no Tag, so selecting it leaves the selected specification null in the
        // selection handler.
        comboBoxItem.Content = (object) "Out Of Specification";
        aSpecificationComboBox.Items.Add((object) comboBoxItem);
      }
      // Each specification in the model list gets a block of 100 ids: 9000, 9100, 9200 and so on. This is
      // the same numbering the renaming above uses.
      int startId = m_SpecificationItemIdBase;
      foreach (string specificationName in this.model.Specifications)
      {
        // A specification that fails to load (null) gets no item in the list.
        SpecificationLibraryModel specification = this.LoadSpecificationLibraryByName(specificationName);
        if (specification != null)
        {
          // Pipe names in the loaded specification are renumbered from its block start before the
          // item is stored in Tag, so the combo box holds the renamed copy.
          specification.RenamePipesWithUnicID(startId);
          comboBoxItem = new ComboBoxItem();
          comboBoxItem.Content = (object) specificationName;
          comboBoxItem.Tag = (object) specification;
          comboBoxItem.ToolTip = (object) specification.Description;
          aSpecificationComboBox.Items.Add((object) comboBoxItem);
        }
        // The id advances for every specification, loaded or not, so each block matches the
        // specification's index in the model list. The selection handlers use that index.
        startId += m_SpecificationItemIdsPerSpecification;
      }
      comboBoxItem = new ComboBoxItem();
      comboBoxItem.Content = (object) "<unreadable>";
      comboBoxItem.Tag = (object) this.outofspecSpecification;
      aSpecificationComboBox.Items.Add((object) comboBoxItem);
      // Selection is cleared first, so the combo box stays unselected when no item's text equals
      // the current name. When several match, the first one wins.
      aSpecificationComboBox.SelectedItem = (object) null;
      for (int index = 0; index < aSpecificationComboBox.Items.Count; ++index)
      {
        comboBoxItem = (ComboBoxItem) aSpecificationComboBox.Items[index];
        if ((string) comboBoxItem.Content == aCurrentSpecificationName)
        {
          aSpecificationComboBox.SelectedItem = (object) comboBoxItem;
          return;
        }
      }
    }

    public void SpecificationComboboxSelectionChanged(
      ComboBox aSpecificationComboBox,
      ComboBox aSectionComboBox)
    {
      // Ignores clearing events and calls made before a model exists.
      if (aSpecificationComboBox.SelectedItem == null || this.model == null)
        return;
      this.selectionSpecificationName = (string) ((ContentControl) aSpecificationComboBox.SelectedItem).Content;
      this.selectionSpecification = (SpecificationLibraryModel) ((ComboBoxItem) aSpecificationComboBox.SelectedItem).Tag;
      // The name and specification are stored before this check, so choosing "Out Of
      // Specification" leaves a null specification and skips library and section updates.
      if (this.selectionSpecificationName == "Out Of Specification")
        return;
      // The default out-of-specification entry reuses the preloaded out-of-spec libraries and
      // skips material renumbering.
      if (this.selectionSpecificationName == this.m_DefaultSpecificationName)
      {
        this.selectionMaterialLibrary = this.outofspecMaterialLibrary;
        this.selectionPipingLibrary = this.outofspecPipingLibrary;
      }
      else
      {
        this.selectionMaterialLibrary = this.GetMaterialLibraryOfSpec(this.selectionSpecificationName);
        this.selectionPipingLibrary = this.GetPipingLibraryOfSpec(this.selectionSpecificationName);
        // When the material library cannot be found, the section combo box is not refreshed and
        // keeps its previous items.
        if (this.selectionMaterialLibrary == null)
          return;
        // The block start comes from the name's index in the model list, which matches the ids
        // given to pipes in InitializeSpecificationCombobox. For example, index 1 starts one block
        // size above the base.
        int startId = m_SpecificationItemIdBase + this.model.Specifications.IndexOf(this.selectionSpecificationName) * m_SpecificationItemIdsPerSpecification;
        this.selectionMaterialLibrary.RenameMaterialsWithUnicID(startId);
      }
      this.PipeSectionCombobox_InitializeCombobox(aSectionComboBox, this.selectionSpecification);
    }

    public void InitializeSpecificationCombobox()
    {
      // Fills the ribbon's current-specification combo box and preselects the current
      // specification, without the "Out Of Specification" entry.
      this.InitializeSpecificationCombobox(this.RibbonPage.CurrentSpecCombo, this.currentSpecificationName, false);
    }

    /// <summary>
    /// Works like SpecificationComboboxSelectionChanged but writes the current (not selection)
    /// fields and feeds the ribbon pipe combo box. It also stops when the piping library is
    /// missing.
    /// </summary>
    private void CurrentSpecCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (this.RibbonPage.CurrentSpecCombo.SelectedItem == null || this.model == null)
        return;
      this.currentSpecificationName = (string) ((ContentControl) this.RibbonPage.CurrentSpecCombo.SelectedItem).Content;
      this.currentSpecification = (SpecificationLibraryModel) ((ComboBoxItem) this.RibbonPage.CurrentSpecCombo.SelectedItem).Tag;
      if (this.currentSpecificationName == this.m_DefaultSpecificationName)
      {
        this.currentMaterialLibrary = this.outofspecMaterialLibrary;
        this.currentPipingLibrary = this.outofspecPipingLibrary;
      }
      else
      {
        this.currentMaterialLibrary = this.GetMaterialLibraryOfSpec(this.currentSpecificationName);
        this.currentPipingLibrary = this.GetPipingLibraryOfSpec(this.currentSpecificationName);
        if (this.currentMaterialLibrary == null || this.currentPipingLibrary == null)
          return;
        int aStartId = m_SpecificationItemIdBase + this.model.Specifications.IndexOf(this.currentSpecificationName) * m_SpecificationItemIdsPerSpecification;
        this.currentMaterialLibrary.RenameMaterialsWithUnicID(aStartId);
      }
      this.PipeSectionCombobox_InitializeCombobox(this.RibbonPage.CurrentPipeCombo, this.currentSpecification);
    }

    public string GetOutOfSpecName()
    {
      // The out-of-spec name is the one both selection handlers compare against to choose the
      // preloaded out-of-spec libraries.
      return this.m_DefaultSpecificationName;
    }
  }
}
