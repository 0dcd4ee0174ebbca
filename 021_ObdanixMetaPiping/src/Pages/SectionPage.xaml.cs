/*
 * Code-behind for a WPF page that shows the pipe specification, section and material of the
 * current selection, and keeps the user's section choice. SelectionChanged reads the selection
 * controller's list and fills the specification and section combo boxes through the spec
 * controller. It shows a placeholder and stops when the selected items disagree.
 * SectionComboBox_SelectionChanged caches the chosen specification, material and pipe models and
 * builds a tooltip. The Get methods then hand these cached values to callers. The page does
 * nothing until both controllers are set and InitializePage has made it active.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Selection;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obdanix.MetaPiping.Conception.Configurations;

namespace Obdanix.MetaPiping.Pages
{
    /// <summary>
    /// Interaction logic for SectionPage.xaml
    /// </summary>
    public partial class SectionPage : Page
    {
        private IObdanixApplication m_Application;

        /// <summary>
        /// Fills the specification combo box and the section rows. SelectionChanged returns early
        /// while this is null.
        /// </summary>
        private SpecController m_SpecController = null;

        private SelectionController m_SelectionController = null;
        /// <summary>
        /// These three are cached by SectionComboBox_SelectionChanged and read by the Get methods.
        /// SelectionChanged resets them to null.
        /// </summary>
        private MaterialModel m_MaterialModel;
        private PipeModel m_PipeModel;
        private SpecificationPipe m_SpecificationPipe;
        /// <summary>
        /// Optional callback, invoked with 0 after every section combo change that passes the
        /// initial check.
        /// </summary>
        private Action<int> m_OnChangeEvent;

        /// <summary>
        /// Gate for SelectionChanged: it is set only between InitializePage and FinalizePage.
        /// </summary>
        bool m_IsActive = false;

        /// <summary>
        /// Calls ValDatabaseConfig.EnsureInitialized before InitializeComponent, so it has run
        /// before any XAML-wired handler can fire.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SectionPage(Action<int> aOnChangeEvent = null)
        {
            ValDatabaseConfig.EnsureInitialized();

            m_OnChangeEvent = aOnChangeEvent;
            InitializeComponent();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetApplication(IObdanixApplication application)
        {
            m_Application = application;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSelectionController(SelectionController aSelectionController)
        {
            m_SelectionController = aSelectionController;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSpecificationController(SpecController aSpecController)
        {
            m_SpecController = aSpecController;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void TranslateAll()
        {
        }
        /// <summary>
        /// Sets m_IsActive first, because SelectionChanged returns at once while the page is
        /// inactive.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitializePage(int aSectionIndex = 0)
        {
            m_IsActive = true;
            SelectionChanged(aSectionIndex);
        }

        /// <summary>
        /// After this call, SelectionChanged does nothing until InitializePage runs again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FinalizePage()
        {
            m_IsActive = false;
        }

        /// <summary>
        /// Rebuilds the page from the first selected item; the other items only decide whether the
        /// selection is mixed. For example, if two pipes share one specification but have different
        /// sections, the specification box is filled normally. The section box then gets the
        /// placeholder and the material text is emptied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SelectionChanged(int aSectionIndex = 0)
        {
			if (!ParamsDatabaseConfig.InvokeReponse(204)) {
				return;
			}
            if ((!m_IsActive) || (null == m_SpecController) || (null == m_SelectionController)) {
				return;
			}
			// Cleared first so stale choices from the previous selection cannot reach the Get
			// methods.
			m_SpecificationPipe = null;
			m_MaterialModel = null;
			m_PipeModel = null;
			if (m_SelectionController.selectedList.Count > 0 && m_SelectionController.selectedList[0] is Element) {
				string aCurrentSpecification = m_SpecController.InitializeSelectionSpecificationOfSection((Element)m_SelectionController.selectedList[0], aSectionIndex);
				if (HasDifferentSpecifications(aCurrentSpecification)) {
					// With a mixed specification the box gets the placeholder text and the flag
					// true. The section list and material text are then emptied, so no section can
					// be picked.
					m_SpecController.InitializeSpecificationCombobox(SpecificationComboBox, ParamsDatabaseConfig.HiddenString(0), true);
					SectionComboBox.Items.Clear();
					MaterialValue.Text = "";
					return;
				}
				m_SpecController.InitializeSpecificationCombobox(SpecificationComboBox, aCurrentSpecification, false);
			}
			// A non-Element first item skips the specification step, and processing continues
			// here.
			if (m_SelectionController.selectedList.Count <= 0) {
				return;
			}
			Piping aPiping = m_SelectionController.selectedList[0] as Piping;
			if (aPiping == null) {
				return;
			}
			// The placeholder is inserted at index 0 and selected; the existing rows are left in
			// place.
			if (HasDifferentSectionOrMaterial(aPiping)) {
				ComboBoxItem aItem = new ComboBoxItem();
				aItem.Content = ParamsDatabaseConfig.HiddenString(0);

				SectionComboBox.Items.Insert(0, aItem);
				// In WPF, setting SelectedIndex raises SectionComboBox_SelectionChanged at once,
				// and that handler may fill the cached models. They are nulled again below so a
				// mixed selection leaves no material or pipe model.
				SectionComboBox.SelectedIndex = 0;
				MaterialValue.Text = "";
				m_MaterialModel = null;
				m_PipeModel = null;
				return;
			}
			m_SpecController.InitializeComboboxWithCurrentPiping(SectionComboBox, aPiping, aSectionIndex);

			// For a reducer the material comes from the SpecificationPipe stored in the selected
			// row's Tag, not from the piping object.
			if (aPiping is Reducer && SectionComboBox.SelectedItem != null) {
				SpecificationPipe aReducerSectionSpecification = (SpecificationPipe)((ComboBoxItem)SectionComboBox.SelectedItem).Tag;
				MaterialValue.Text = aReducerSectionSpecification.Material + ParamsDatabaseConfig.HiddenString(92) + m_SpecController.GetMaterialDescription(aReducerSectionSpecification.Material);
				return;
			}
			MaterialValue.Text = aPiping.Material.Name + ParamsDatabaseConfig.HiddenString(92) + aPiping.Material.Description;
        }

		/// <summary>
		/// Compares every other Element in the list against aCurrentSpecification. Each one's
		/// specification is looked up for section index 0. The first item and non-Element entries
		/// are skipped.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasDifferentSpecifications(string aCurrentSpecification)
		{
			foreach (object element in m_SelectionController.selectedList)
			{
				Element aElement = element as Element;
				if (aElement is null || ReferenceEquals(element, m_SelectionController.selectedList[0])) continue;
				if (m_SpecController.InitializeSelectionSpecificationOfSection(aElement, 0) != aCurrentSpecification) return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a key from the section name, a separator and the material name. Reducers use
		/// Section2 instead of Section. The key is compared with that of every Piping in the list,
		/// including the first, which always matches itself. Non-Piping entries are skipped, so a
		/// single pipe always gives false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool HasDifferentSectionOrMaterial(Piping refPipingPiping)
        {
			string selectedComplexType = string.Empty;
			Reducer aReducer = refPipingPiping as Reducer;
			if (aReducer == null)
				selectedComplexType = ((Section)refPipingPiping.Section).Name + ParamsDatabaseConfig.HiddenString(176) + refPipingPiping.Material.Name;
			else
				selectedComplexType = ((Section)aReducer.Section2).Name + ParamsDatabaseConfig.HiddenString(176) + refPipingPiping.Material.Name;

			foreach (object aPiping in m_SelectionController.selectedList) {
				Piping aComparePiping = aPiping as Piping;
				if (aComparePiping == null) continue;
				Reducer aCompareReducer = aComparePiping as Reducer;

				string compareComplextType = "";

				if (aCompareReducer == null)
					compareComplextType = ((Section)aComparePiping.Section).Name + ParamsDatabaseConfig.HiddenString(176) + aComparePiping.Material.Name;
				else
					compareComplextType = ((Section)aCompareReducer.Section2).Name + ParamsDatabaseConfig.HiddenString(176) + aComparePiping.Material.Name;
				if (compareComplextType != selectedComplexType) {
					return true;
				}
			}
			return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SpecificationChanged()
        {
        }

        /// <summary>
        /// When InvokeReponse(208) is true the handler does nothing, not even the callback.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			if (ParamsDatabaseConfig.InvokeReponse(208))
			{
				return;
			}
			ToolTip toolTip = null;
			List<object> item = m_SpecController.Combobox_SelectionChanged(SectionComboBox);
			// The controller's list must hold exactly four entries. Index 2 is never read. When
			// the check fails the cached models keep their earlier values, but the tooltip is
			// cleared below.
			if (item.Count == 4 && item[0] != null && item[1] != null && item[3] != null)
			{
				m_SpecificationPipe = (SpecificationPipe)item[0];
				m_MaterialModel = (MaterialModel)item[1];
				m_PipeModel = (PipeModel)item[3];
				MaterialValue.Text = m_MaterialModel.Denomination + ParamsDatabaseConfig.HiddenString(92) + m_MaterialModel.Description;

				// The tooltip stacks three gray lines: outside diameter and thickness, each
				// followed by the model's length unit label, then the material.
				StackPanel stackPanel = new StackPanel();
				TextBlock textBlock = new TextBlock()
				{
					Foreground = Brushes.Gray,
					Text = ParamsDatabaseConfig.HiddenString(180) + m_PipeModel.OutsideDiameter.ToString() + ParamsDatabaseConfig.HiddenString(184) + m_SpecController.model.Units.GetUnitLabel(UNIT.Length)
				};
				stackPanel.Children.Add(textBlock);
				TextBlock textBlock1 = new TextBlock()
				{
					Foreground = Brushes.Gray,
					Text = ParamsDatabaseConfig.HiddenString(188) + m_PipeModel.Thickness.ToString() + ParamsDatabaseConfig.HiddenString(184) + m_SpecController.model.Units.GetUnitLabel(UNIT.Length)
				};
				stackPanel.Children.Add(textBlock1);
				TextBlock textBlock2 = new TextBlock()
				{
					Foreground = Brushes.Gray,
					Text = ParamsDatabaseConfig.HiddenString(192) + m_MaterialModel.Denomination + ParamsDatabaseConfig.HiddenString(92) + m_MaterialModel.Description
				};
				stackPanel.Children.Add(textBlock2);
				toolTip = new ToolTip();
				toolTip.Content = stackPanel;
			}
			// Assigned even when null, so a row without full data removes the previous row's
			// tooltip.
			SectionComboBox.ToolTip = toolTip;
			if (m_OnChangeEvent != null)
			{
				m_OnChangeEvent(0);
			}
        }

        /// <summary>
        /// With no material chosen this returns an empty name and null. Otherwise it reuses the
        /// name of a model material whose description matches the Denomination. If there is none,
        /// it returns a newly generated name for the caller to use.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetMaterial(out string aMaterialName, out MaterialModel aMaterialModel)
		{
            Material buildMaterial;
            if ((null != m_MaterialModel))
            {
                buildMaterial = ModelHelper.FindMaterialByDescription(m_SelectionController.model, m_MaterialModel.Denomination);
                if ((null != buildMaterial))
                {
                    aMaterialName = buildMaterial.Name;
                    aMaterialModel = m_MaterialModel;
                    return;
                }
                else
                {
                    aMaterialName = ModelHelper.CreateNewMaterialName(m_SelectionController.model);
                    aMaterialModel = m_MaterialModel;
                    return;
                }
            }
            else
            {
                aMaterialName = "";
                aMaterialModel = null;
                return;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetSection(out PipeModel aPipeModel, out SpecificationPipe aPipeSection)
        {
            aPipeModel = m_PipeModel;
            aPipeSection = m_SpecificationPipe;
        }

        /// <summary>
        /// The pipe model holds values in the model's length units; they are converted to MKS
        /// before building the PipeSection. Returns null when no section row with full data has
        /// been picked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PipeSection GetSection(Model aModel)
        {
            if (null != m_PipeModel)
                return new PipeSection(-1, "", aModel.Units.ConvertToMKS(UNIT.Length, m_PipeModel.OutsideDiameter), aModel.Units.ConvertToMKS(UNIT.Length, m_PipeModel.Thickness));
            else
				return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GetPipeSpecification(out SpecificationPipe aSpecificationPipe)
        {
            aSpecificationPipe = m_SpecificationPipe;
        }

        /// <summary>
        /// Changing the specification hands both combo boxes to the controller, so the section rows
        /// can follow the new specification.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SpecificationComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			if (SpecificationComboBox.SelectedItem != null && m_SpecController != null)
			{
				m_SpecController.SpecificationComboboxSelectionChanged(SpecificationComboBox, SectionComboBox);
			}
        }
    }
}
