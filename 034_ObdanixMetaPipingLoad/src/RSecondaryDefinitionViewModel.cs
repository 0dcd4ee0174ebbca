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
        public RSecondaryDefinitionViewModel(RSecondaryDefinition aView, Core.Model aModel)
        {
            m_WrapperParameter = aView;
            singletonParameter = aModel;
            identifierParameter = new List<string>();
        }

        // Instance variables
        #region fields
        private RSecondaryDefinition m_WrapperParameter;
        private Core.Model singletonParameter;   // global model

        private Core.RSecCase m_StubParameter;    // R-secondary load case

        private List<string> identifierParameter;
        #endregion

        #region methods

        /// <summary>
        /// Read r-secondary and place in GUI.
        /// </summary>
        /// <param name="rsec">R-secondary to define</param>
        public void SetRSecondary(Core.RSecCase rsec)
        {
            // When DefineInterpreter(276) is true the form is left as it is and no case is stored.
            if (StateIdentifierWorker.DefineInterpreter(276))
                return;

            if (rsec is null)
                return;

            m_StubParameter = rsec;

            m_WrapperParameter.txtCaseNumber.Text = ((Core.LoadCase)rsec).Number.ToString();
            m_WrapperParameter.txtTitle.Text = ((Core.LoadCase)rsec).Title;
            m_WrapperParameter.cbEvent.SelectedIndex =
                singletonParameter.RSpectra.FindIndex(ev => ev.Event == rsec.Event);

            // Index 0 of cbModal is reserved for an entry before the model's modal sets, so a set
            // at list position n is shown at n + 1; with no match or no sets it stays on 0.
            m_WrapperParameter.cbModal.SelectedIndex = 0;
            if (singletonParameter.ModalSets.Count != 0)
            {
                int foundIndex = singletonParameter.ModalSets.FindIndex(ms => ms.Name == ((Core.DynamicCase)rsec).ModalSet);
                if (foundIndex != -1)
                    m_WrapperParameter.cbModal.SelectedIndex = foundIndex + 1;
            }

            m_WrapperParameter.cbLevel.Text =
                ((Core.LoadCase)rsec).Level.ToString();

            // Equations are matched on their first character only; an equation not in the list is
            // shown as typed text instead of a selection.
            int equationIndex = identifierParameter.FindIndex(eq => eq[0] == ((Core.LoadCase)rsec).Equation);
            if (equationIndex != -1)
                m_WrapperParameter.cbEquations.SelectedIndex = equationIndex;
            else
                m_WrapperParameter.cbEquations.Text =
                    ((Core.LoadCase)rsec).Equation.ToString();

            // The combination enums map one-to-one onto the combo box positions, so their order
            // must match the list items.
            m_WrapperParameter.cbInterlevel.SelectedIndex = (int)rsec.SecondaryCombination;
            m_WrapperParameter.cbInterspatial.SelectedIndex = (int)rsec.SpatialCombination;
            m_WrapperParameter.chkPrimary.IsChecked = !rsec.IsSecondary;
            m_WrapperParameter.txtXMult.Text = rsec.FX.ToString();
            m_WrapperParameter.txtYMult.Text = rsec.FY.ToString();
            m_WrapperParameter.txtZMult.Text = rsec.FZ.ToString();
            m_WrapperParameter.chkFastener.IsChecked = ((Core.LoadCase)rsec).CheckFasteners;
        }

        /// <summary>
        /// Convert GUI to r-secondary and place in singleton.
        /// </summary>
        /// <returns>true on success</returns>
        public bool Save()
        {
            int number;
            double magnitude = 0;

            if (!StateIdentifierWorker.DefineInterpreter(280))
            {
                // Case numbers must parse and be positive; a failure leaves the case unchanged.
                if (!int.TryParse(m_WrapperParameter.txtCaseNumber.Text, out number) || number <= 0)
                {
                    System.Windows.MessageBox.Show(StateIdentifierWorker.RunInterpreter(48));
                    return false;
                }

                // Only a changed number is checked against the model, so keeping the case's own
                // number is not rejected as a duplicate.
                if (number != ((Core.LoadCase)m_StubParameter).Number && singletonParameter.IsCaseNumberUsed(number))
                {
                    System.Windows.MessageBox.Show(StateIdentifierWorker.RunInterpreter(48));
                    return false;
                }

                ((Core.LoadCase)m_StubParameter).Number = number;

                ((Core.LoadCase)m_StubParameter).Title = m_WrapperParameter.txtTitle.Text;

                // With no spectrum selected the event becomes 0; this only warns and does not stop
                // the save.
                m_StubParameter.Event = m_WrapperParameter.cbEvent.SelectedIndex != -1 ?
                    singletonParameter.RSpectra[m_WrapperParameter.cbEvent.SelectedIndex].Event : 0;
                if (m_StubParameter.Event == 0)
                    System.Windows.MessageBox.Show(StateIdentifierWorker.RunInterpreter(728));

                ((Core.DynamicCase)m_StubParameter).ModalSet =
                        m_WrapperParameter.cbModal.Text;

                ((Core.LoadCase)m_StubParameter).Level = m_WrapperParameter.cbLevel.SelectedIndex != -1 ?
                   m_WrapperParameter.cbLevel.Text[0] : ' ';

                ((Core.LoadCase)m_StubParameter).Equation = m_WrapperParameter.cbEquations.SelectedIndex != -1 || !string.IsNullOrEmpty(m_WrapperParameter.cbEquations.Text) ?
                    m_WrapperParameter.cbEquations.Text[0] : '1';

                m_StubParameter.SecondaryCombination = (Core.SecondaryCombination)
                    (m_WrapperParameter.cbInterlevel.SelectedIndex != -1 ?
                    m_WrapperParameter.cbInterlevel.SelectedIndex : 0);

                m_StubParameter.SpatialCombination = (Core.SpatialCombination)
                    (m_WrapperParameter.cbInterspatial.SelectedIndex != -1 ?
                    m_WrapperParameter.cbInterspatial.SelectedIndex : 0);

                m_StubParameter.IsSecondary =
                    !(bool)m_WrapperParameter.chkPrimary.IsChecked;

                double.TryParse(m_WrapperParameter.txtXMult.Text, out magnitude);
            }

            // If DefineInterpreter(280) is true the whole block is skipped and FX gets the initial
            // 0, not the X field.
            m_StubParameter.FX = magnitude;

            // TryParse sets magnitude to 0 when the text does not parse, so each factor reads 0 on
            // bad input rather than keeping the previous one.
            double.TryParse(m_WrapperParameter.txtYMult.Text, out magnitude);
            m_StubParameter.FY = magnitude;

            double.TryParse(m_WrapperParameter.txtZMult.Text, out magnitude);
            m_StubParameter.FZ = magnitude;

            // At least one direction factor must be non-zero; all three zero fails the save after
            // FX, FY and FZ, and possibly the fields above, have already been written to the case.
            if (m_StubParameter.FX == 0d && m_StubParameter.FY == 0d && m_StubParameter.FZ == 0d)
            {
                System.Windows.MessageBox.Show(StateIdentifierWorker.RunInterpreter(732));
                return false;
            }

            ((Core.LoadCase)m_StubParameter).CheckFasteners =
                (bool)m_WrapperParameter.chkFastener.IsChecked;

            return true;
        }

        internal static bool CompareIssuer()
        {
            return true;
        }

        internal static bool ConcatIssuer()
        {
            return false;
        }

        #endregion
    }
}
