/*
 * Rebuilds the ribbon's load-case combo box for one load-case category and keeps it in step with
 * the model after commands run. SetLoadcaseCategory resets the selection, the drawing colours and
 * the open detail page, then lists the cases of the chosen category. UpdateViewAfterCommand then
 * either rebuilds that list through RefillLoadcaseSelector or refreshes the open detail page. The
 * category code is stored in currentCategory, and both methods branch on it with the same codes.
 * RefillLoadcaseSelector builds each entry's text with GetLoadCaseNumberAndTitleString, so entries
 * follow that method's format.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Obdanix.MetaPiping.Load
{
    using Obdanix.MetaPiping.Core;
    using Obdanix.MetaPiping.Load.Workers;
    using Obdanix.MetaPiping.Selection;

    public partial class LoadingViewModel
    {
        #region Member Functions

        /// <summary>
        /// Korrigiert die Auswahlliste der Lastfallinstanzen
        /// </summary>
        /// <param name="category">Kategorie der neuen Lastfallinstanzen</param>
        public void SetLoadcaseCategory(int category)
        {
            // Resetting currentLoadComponent to -1 marks that no detail page is open, so
            // UpdateViewAfterCommand stops refreshing pages of the previous category.
            currentCategory = category;
            currentLoadComponent = -1;

            // Before the list is rebuilt, the detail page is hidden, scene colouring and list
            // selection are cleared, the selection type is set to NONE and no load case is
            // selected, so nothing from the previous category stays highlighted.
            _LoadingPage.Visibility = Visibility.Hidden;
            _DrawController.UncolorList();
            UnselectList();
            SetSelectionType(SelectionType.NONE);
            // The combo selection is reset before its items are cleared, so the list is emptied
            // with no entry selected.
            _LoadcaseRibbonPage.cbLoadcases.SelectedIndex = -1;
            SelectLoadcase(-1);

            //combobox füllen, alle löschen
            _LoadcaseRibbonPage.cbLoadcases.Items.Clear();

            // Category codes as used here: 0 static, 1 response spectra, 2 RPrim, 3 RSec, 4 THF
            // cases, 5 combinations, 6 stress, 7 thermal, 8 load sets, 9 external, 10 THF events.
            // Any other value adds no entries, so the combo box stays empty with nothing selected.
            switch (category)
            {
                case 0:
                    {
                        foreach (StaticCase sc in model.StaticCases)
                        {
                            // Each entry is the case number, the string from HiddenString(976),
                            // then the title, for example number 3 and title Dead weight joined by
                            // that string.
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(sc.Number + StateIdentifierWorker.HiddenString(976) + sc.Title);
                        }

                        break;
                    }
                case 6:
                    {
                        foreach (StressCase sc in model.StressCases)
                        {
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(sc.Number + StateIdentifierWorker.HiddenString(976) + sc.Title);
                        }

                        break;
                    }
                // THF events show their Name in place of a number.
                case 10:
                    {
                        foreach (THFEvent tf in model.THFEvents)
                        {
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(tf.Name + StateIdentifierWorker.HiddenString(976) + tf.Title);
                        }

                        break;
                    }

                case 2:
                    {
                        foreach (RPrimCase rpc in model.RPrimCases)
                        {
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(rpc.Number + StateIdentifierWorker.HiddenString(976) + rpc.Title);
                        }

                        break;
                    }
                case 3:
                    {
                        foreach (RSecCase rsc in model.RSecCases)
                        {
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(rsc.Number + StateIdentifierWorker.HiddenString(976) + rsc.Title);
                        }

                        break;
                    }
                case 1:
                    {
                        foreach (RSpectrum rs in model.RSpectra)
                        {
                            // Response spectra show their Event value in the number position.
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(rs.Event + StateIdentifierWorker.HiddenString(976) + rs.Title);
                        }

                        break;
                    }
                case 4:
                    {
                        foreach (THFCase thc in model.THFCases)
                        {
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(thc.Number + StateIdentifierWorker.HiddenString(976) + thc.Title);
                        }

                        break;
                    }
                case 5:
                    {
                        foreach (CombiCase cc in model.CombiCases)
                        {
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(cc.Number + StateIdentifierWorker.HiddenString(976) + cc.Title);
                        }

                        break;
                    }
                case 7:
                    {
                        foreach (ThermalCase tc in model.ThermalCases)
                        {
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(tc.Number + StateIdentifierWorker.HiddenString(976) + tc.Title);
                        }

                        break;
                    }

                case 8:
                    {
                        foreach (LoadSet ls in model.LoadSets)
                        {
                            // Load sets show only their title, with no number or joining string.
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(ls.Title);
                        }

                        break;
                    }

                case 9:
                    {
                        foreach (ExternalCase ec in model.ExternalCases)
                        {
                            _LoadcaseRibbonPage.cbLoadcases.Items.Add(ec.Number + StateIdentifierWorker.HiddenString(976) + ec.Title);
                        }

                        break;
                    }

            }

            // When the chosen category has cases, the first one is selected; with an empty
            // category the selection stays at -1.
            if (_LoadcaseRibbonPage.cbLoadcases.Items.Count > 0)
            {
                //jetzt den ersten Lastfall anzeigen
                _LoadcaseRibbonPage.cbLoadcases.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Lastfallauswahlliste beim Lastfallhinzufügen anpassen, Index kann von außen gesetzt werden
        /// </summary>
        public void SetLoadCaseByIndex(int aIndex)
        {
            // Sets the combo box's selected index directly; passing -1 clears the selection.
            _LoadcaseRibbonPage.cbLoadcases.SelectedIndex = aIndex;
        }

        /// <summary>
        /// Called after a command has run, to bring the combo box or the open detail page up to
        /// date for the current category. The loading tree page is refreshed at the end in every
        /// case.
        /// </summary>
        public void UpdateViewAfterCommand(BaseCommand aCommand)
        {

            // Only static (0), transient events (10) and thermal (7) check the command type; the
            // other categories rebuild the list for any command.
            switch (currentCategory)
            {
                #region STATIC
                case 0:
                    {
                        // These three branches make the same call; RefillLoadcaseSelector itself decides
                        // the selection from the command type.
                        if (aCommand is NewLoadcaseCommand<StaticCase>)
                        {
                            RefillLoadcaseSelector(aCommand, model.StaticCases);
                        }
                        else if (aCommand is EditLoadcaseCommand<StaticCase>)
                        {
                            RefillLoadcaseSelector(aCommand, model.StaticCases);
                        }
                        else if (aCommand is DeleteLoadcaseCommand<StaticCase>)
                        {
                            RefillLoadcaseSelector(aCommand, model.StaticCases);
                        }
                        else if (currentLoadComponent != -1)
                        {
                            // A command that is not a static New, Edit or Delete leaves the list
                            // as it is; instead selection and colouring are cleared and the open
                            // detail page is redrawn.
                            UnselectList();
                            _DrawController.UncolorList();

                            // Detail page codes for static cases run from 0 to 7; any other value
                            // redraws no page, but the scene is still invalidated below.
                            switch (currentLoadComponent)
                            {
                                case 0:
                                    UpdateLoadingPageOper();
                                    break;
                                case 1:
                                    UpdateLoadingPageForce();
                                    break;
                                case 2:
                                    UpdateLoadingPageDensity();
                                    break;
                                case 3:
                                    UpdateLoadingPageMovement();
                                    break;
                                case 4:
                                    UpdateLoadingPageDistributed();
                                    break;
                                case 5:
                                    UpdateLoadingPageStratification();
                                    break;
                                case 6:
                                    UpdateLoadingPageColdspring();
                                    break;
                                case 7:
                                    UpdateLoadingPageAcceleration();
                                    break;
                            }

                            // The scene is invalidated only in this static branch; the transient
                            // and thermal refreshes below do not call it.
                            _DrawController.InvalidateScene(false);
                        }

                        break;
                    }
                #endregion
                #region STRESS
                // Because RefillLoadcaseSelector clears the selection for anything but New or
                // Edit, any other command in this category leaves no case selected.
                case 6:
                    {
                        RefillLoadcaseSelector(aCommand, model.StressCases);
                        break;
                    }
                #endregion
                #region TRANSIENT
                case 10:
                    {
                        if (aCommand is NewLoadcaseCommand<THFEvent>)
                        {
                            RefillLoadcaseSelector(aCommand, model.THFEvents);
                        }
                        else if (aCommand is EditLoadcaseCommand<THFEvent>)
                        {
                            RefillLoadcaseSelector(aCommand, model.THFEvents);
                        }
                        else if (aCommand is DeleteLoadcaseCommand<THFEvent>)
                        {
                            RefillLoadcaseSelector(aCommand, model.THFEvents);
                        }
                        else if (currentLoadComponent != -1)
                        {
                            UnselectList();
                            _DrawController.UncolorList();
                            // Transient events have a single detail page, so any open component
                            // refreshes the dynamic force page.
                            UpdateLoadingPageDynForce();
                        }

                        break;
                    }
                #endregion
                #region RPRIM
                case 2:
                    {
                        RefillLoadcaseSelector(aCommand, model.RPrimCases);
                        break;
                    }
                #endregion
                #region RSEC
                case 3:
                    {
                        RefillLoadcaseSelector(aCommand, model.RSecCases);
                        break;
                    }
                #endregion
                #region RSPECT
                case 1:
                    {
                        RefillLoadcaseSelector(aCommand, model.RSpectra);
                        break;
                    }
                #endregion
                #region THF
                case 4:
                    {
                        RefillLoadcaseSelector(aCommand, model.THFCases);
                        break;
                    }
                #endregion
                #region COMBI
                case 5:
                    {
                        RefillLoadcaseSelector(aCommand, model.CombiCases);
                        break;
                    }
                #endregion
                #region THERM
                case 7:
                    {
                        if (aCommand is NewLoadcaseCommand<ThermalCase>)
                        {
                            RefillLoadcaseSelector(aCommand, model.ThermalCases);
                        }
                        else if (aCommand is EditLoadcaseCommand<ThermalCase>)
                        {
                            RefillLoadcaseSelector(aCommand, model.ThermalCases);
                        }
                        else if (aCommand is DeleteLoadcaseCommand<ThermalCase>)
                        {
                            RefillLoadcaseSelector(aCommand, model.ThermalCases);
                        }
                        else if (currentLoadComponent != -1)
                        {
                            UnselectList();
                            _DrawController.UncolorList();

                            // For thermal cases, component 8 is the transient page and every other
                            // open component shows the gross discontinuity page.
                            if (currentLoadComponent == 8)
                                UpdateLoadingPageTransient();
                            else
                                UpdateLoadingPageGrossDisc();
                        }

                        break;
                    }
                #endregion
                #region LOADSET
                case 8:
                    {
                        RefillLoadcaseSelector(aCommand, model.LoadSets);
                        break;
                    }
                #endregion
                #region EXTERNAL
                case 9:
                    {
                        RefillLoadcaseSelector(aCommand, model.ExternalCases);
                        break;
                    }
                #endregion
            }

            m_LoadingTreePage.Refresh(true);
        }

        /// <summary>
        /// Gibt die Lastfall-Bezeichner (Nummer: Title) zurück
        /// </summary>
        /// <param name="aObject">Lastfallinstanz</param>
        public string GetLoadCaseNumberAndTitleString(object aObject)
        {
            // The type checks run in this order, and the first match sets the text: LoadCase and
            // ThermalCase give number and title, LoadSet only the title, RSpectrum the Event and
            // THFEvent the Name.
            LoadCase lc = aObject as LoadCase;
            if (lc != null)
                return lc.Number + StateIdentifierWorker.HiddenString(976) + lc.Title;

            ThermalCase tc = aObject as ThermalCase;
            if (tc != null)
                return tc.Number + StateIdentifierWorker.HiddenString(976) + tc.Title;

            LoadSet ls = aObject as LoadSet;
            if (ls != null)
                return ls.Title;

            RSpectrum rs = aObject as RSpectrum;
            if (rs != null)
                return rs.Event + StateIdentifierWorker.HiddenString(976) + rs.Title;

            THFEvent te = aObject as THFEvent;
            if (te != null)
                return te.Name + StateIdentifierWorker.HiddenString(976) + te.Title;

            // A null argument, or an object of none of these types, gets the text from
            // HiddenString(980).
            return StateIdentifierWorker.HiddenString(980);
        }

        /// <summary>
        /// Rebuilds the combo box from aCases and picks the selection from the command: Edit keeps
        /// the previous index, New selects the last entry, and any other command leaves nothing
        /// selected.
        /// </summary>
        private void RefillLoadcaseSelector<T>(BaseCommand aCommand, List<T> aCases) where T : IDuplicatable
        {
            // currentCase is read before the combo box is cleared, and the saved index is what the
            // Edit branch restores.
            int index = currentCase;
            _LoadcaseRibbonPage.cbLoadcases.SelectedIndex = -1;
            _LoadcaseRibbonPage.cbLoadcases.Items.Clear();

            foreach (T item in aCases)
            {
                _LoadcaseRibbonPage.cbLoadcases.Items.Add(GetLoadCaseNumberAndTitleString(item));
            }

            // After an edit the same position is selected again, for example index 2 stays index 2
            // when the edited case is relisted at its old place.
            if (aCommand is EditLoadcaseCommand<T>)
            {
                _LoadcaseRibbonPage.cbLoadcases.SelectedIndex = index;
                return;
            }

            if (aCommand is NewLoadcaseCommand<T>)
            {
                // After New the last entry is selected, for example index 4 when the list holds 5
                // cases; with an empty list this gives -1, meaning no selection.
                _LoadcaseRibbonPage.cbLoadcases.SelectedIndex = aCases.Count - 1;
                return;
            }

            // Delete and every other command leave no entry selected, since the previous index may
            // no longer point at the same case.
            _LoadcaseRibbonPage.cbLoadcases.SelectedIndex = -1;
        }
        #endregion
    }
}
