/*
 * Moves an R-secondary load case between a Core.Model and the controls of an RSecondaryDefinition
 * dialog. SetRSecondary fills the controls from a case and keeps that case in m_Case. Save later
 * writes the controls back into that same object, so SetRSecondary must have stored a case first.
 * Both methods use lists held by the model, response spectra and modal sets, to translate between
 * stored values and combo-box positions. Save reports input problems in message boxes and returns
 * false.
 */
using System;
using System.Collections.Generic;
using Obdanix.MetaPiping.Load.Workers;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// View model for the R-secondary definition dialog.
    /// </summary>
    public class RSecondaryDefinitionViewModel
    {
        /// <summary>
        /// Keeps the dialog and model for later calls; the equation list starts empty.
        /// </summary>
        public RSecondaryDefinitionViewModel(RSecondaryDefinition aView, Core.Model aModel)
        {
            m_View = aView;
            model = aModel;
            equations = new List<string>();
        }

        // Instance variables
        #region fields
        private RSecondaryDefinition m_View;
        private Core.Model model;   // global model

        private Core.RSecCase m_Case;    // R-secondary load case

        private List<string> equations;
        #endregion

        #region methods

        /// <summary>
        /// Read r-secondary and place in GUI.
        /// </summary>
        /// <param name="rsec">R-secondary to define</param>
        public void SetRSecondary(Core.RSecCase rsec)
        {
            // When this check returns true, the controls are left untouched and m_Case is not set.
            if (StateIdentifierWorker.DefineInterpreter(276))
                return;

            if (rsec is null)
                return;

            m_Case = rsec;

            m_View.txtCaseNumber.Text = ((Core.LoadCase)rsec).Number.ToString();
            m_View.txtTitle.Text = ((Core.LoadCase)rsec).Title;
            // Selects the spectrum whose Event matches; FindIndex gives -1 when none does, which
            // clears the selection.
            m_View.cbEvent.SelectedIndex =
                model.RSpectra.FindIndex(ev => ev.Event == rsec.Event);

            // The modal combo has one leading entry before the model's modal sets, so a set found
            // at list position 2 is shown at index 3; with no match, index 0 stays selected.
            m_View.cbModal.SelectedIndex = 0;
            if (model.ModalSets.Count != 0)
            {
                int foundIndex = model.ModalSets.FindIndex(ms => ms.Name == ((Core.DynamicCase)rsec).ModalSet);
                if (foundIndex != -1)
                    m_View.cbModal.SelectedIndex = foundIndex + 1;
            }

            m_View.cbLevel.Text =
                ((Core.LoadCase)rsec).Level.ToString();

            // Compares the first character of each known equation entry with the stored Equation
            // character; with no match, the character itself is typed into the editable combo.
            int equationIndex = equations.FindIndex(eq => eq[0] == ((Core.LoadCase)rsec).Equation);
            if (equationIndex != -1)
                m_View.cbEquations.SelectedIndex = equationIndex;
            else
                m_View.cbEquations.Text =
                    ((Core.LoadCase)rsec).Equation.ToString();

            // Enum values are used directly as combo positions, so the item order must follow the
            // enum order.
            m_View.cbInterlevel.SelectedIndex = (int)rsec.SecondaryCombination;
            m_View.cbInterspatial.SelectedIndex = (int)rsec.SpatialCombination;
            m_View.chkPrimary.IsChecked = !rsec.IsSecondary;
            m_View.txtXMult.Text = rsec.FX.ToString();
            m_View.txtYMult.Text = rsec.FY.ToString();
            m_View.txtZMult.Text = rsec.FZ.ToString();
            m_View.chkFastener.IsChecked = ((Core.LoadCase)rsec).CheckFasteners;
        }

        /// <summary>
        /// Convert GUI to r-secondary and place in singleton.
        /// </summary>
        /// <returns>true on success</returns>
        public bool Save()
        {
            int number;
            double magnitude = 0;

            // When this check returns true, every field up to FX is skipped and magnitude stays 0,
            // so FX is written as 0.
            if (!StateIdentifierWorker.DefineInterpreter(280))
            {
                if (!int.TryParse(m_View.txtCaseNumber.Text, out number) || number <= 0)
                {
                    System.Windows.MessageBox.Show(StateIdentifierWorker.HiddenString(48));
                    return false;
                }

                // Keeping the case's own number is allowed; only a changed number is checked
                // against the other cases in the model.
                if (number != ((Core.LoadCase)m_Case).Number && model.IsCaseNumberUsed(number))
                {
                    System.Windows.MessageBox.Show(StateIdentifierWorker.HiddenString(48));
                    return false;
                }

                ((Core.LoadCase)m_Case).Number = number;

                ((Core.LoadCase)m_Case).Title = m_View.txtTitle.Text;

                m_Case.Event = m_View.cbEvent.SelectedIndex != -1 ?
                    model.RSpectra[m_View.cbEvent.SelectedIndex].Event : 0;
                // A missing event only shows a warning; saving continues with Event 0.
                if (m_Case.Event == 0)
                    System.Windows.MessageBox.Show(StateIdentifierWorker.HiddenString(728));

                ((Core.DynamicCase)m_Case).ModalSet =
                        m_View.cbModal.Text;

                ((Core.LoadCase)m_Case).Level = m_View.cbLevel.SelectedIndex != -1 ?
                   m_View.cbLevel.Text[0] : ' ';

                ((Core.LoadCase)m_Case).Equation = m_View.cbEquations.SelectedIndex != -1 || !string.IsNullOrEmpty(m_View.cbEquations.Text) ?
                    m_View.cbEquations.Text[0] : '1';

                // An unselected combo falls back to the first enum value, 0.
                m_Case.SecondaryCombination = (Core.SecondaryCombination)
                    (m_View.cbInterlevel.SelectedIndex != -1 ?
                    m_View.cbInterlevel.SelectedIndex : 0);

                m_Case.SpatialCombination = (Core.SpatialCombination)
                    (m_View.cbInterspatial.SelectedIndex != -1 ?
                    m_View.cbInterspatial.SelectedIndex : 0);

                m_Case.IsSecondary =
                    !(bool)m_View.chkPrimary.IsChecked;

                // A failed parse leaves magnitude at 0, so blank or unreadable text counts as
                // zero.
                double.TryParse(m_View.txtXMult.Text, out magnitude);
            }

            m_Case.FX = magnitude;

            double.TryParse(m_View.txtYMult.Text, out magnitude);
            m_Case.FY = magnitude;

            double.TryParse(m_View.txtZMult.Text, out magnitude);
            m_Case.FZ = magnitude;

            // At least one multiplier must be non-zero; for example, 0, 0, 0.5 passes. The fields
            // set above are already written, so a false return does not undo them.
            if (m_Case.FX == 0d && m_Case.FY == 0d && m_Case.FZ == 0d)
            {
                System.Windows.MessageBox.Show(StateIdentifierWorker.HiddenString(732));
                return false;
            }

            ((Core.LoadCase)m_Case).CheckFasteners =
                (bool)m_View.chkFastener.IsChecked;

            return true;
        }

        /// <summary>
        /// Returns a fixed true and reads no state.
        /// </summary>
        internal static bool CompareIssuer()
        {
            return true;
        }

        /// <summary>
        /// Returns a fixed false and reads no state.
        /// </summary>
        internal static bool ConcatIssuer()
        {
            return false;
        }

        #endregion
    }
}
