/*
 * Moves a time-history force case between the model and the dialog's controls. SetTFHistory copies
 * the case into the controls and keeps a reference to it. Save writes the control values back into
 * that same object, so a non-null case must be set first. The event and modal set combos are
 * matched by name against the model's lists.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.SDK;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    public class THForceDefinitionViewModel
    {
        public THForceDefinitionViewModel(THForceDefinition aView, Model aModel)
        {
            m_THForceWindow = aView;
            m_Model = aModel;
        }

        THForceDefinition m_THForceWindow;
        Model m_Model;

        THFCase m_thist;
        /// <summary>
        /// Searched by first character to select an equation entry. While the list holds no
        /// entries, every lookup misses and the equation is written as combo text instead.
        /// </summary>
        List<string> m_EqList = new List<string>();

        public void SetTFHistory(THFCase thist)
        {
            if (thist == null)
                return;

            m_thist = thist;

            m_THForceWindow.txtTitle.Text = thist.Title;

            int index;
            index = m_Model.THFEvents.FindIndex(x => x.Name == thist.Event);
            // The combo's items sit one place after the model's events, so event 2 selects item 3.
            // A missing event gives -1, which selects item 0.
            m_THForceWindow.cbEVent.SelectedIndex = index + 1;

            m_THForceWindow.txtCaseNumber.Text = thist.Number.ToString();


            m_THForceWindow.txtDamping.Text = thist.Damping.ToString();

            m_THForceWindow.chkRigid.IsChecked = thist.RigidCorrection;

            m_THForceWindow.txtArchive.Text = thist.ArchiveRate.ToString();

            m_THForceWindow.chkFastener.IsChecked = thist.CheckFasteners;
            m_THForceWindow.chkResultant.IsChecked = thist.ResultantMoment;

            // Item 0 stays selected when there are no modal sets or when the case's set is not
            // found by name.
            m_THForceWindow.cbModal.SelectedIndex = 0;
            if (m_Model.ModalSets.Count > 0)
            {

                index = m_Model.ModalSets.FindIndex(ms => ms.Name == thist.ModalSet);

                if (index != -1)
                {
                    m_THForceWindow.cbModal.SelectedIndex = index + 1;
                }
            }

            m_THForceWindow.cbLevel.Text = thist.Level.ToString();
            index = m_EqList.FindIndex(eq => eq[0] == thist.Equation);
            if (index != -1)
            {
                m_THForceWindow.cbEquations.SelectedIndex = index;
            }
            else
            {
                m_THForceWindow.cbEquations.Text = thist.Equation.ToString();
            }

            m_THForceWindow.chkExplicit.IsChecked = thist.ExplicitScheme;
            m_THForceWindow.txtStep.Text = thist.TimeStep.ToString();
        }

        public bool Save()
        {
            int iCaseNumber;
            // Text that does not parse as an integer skips this check and leaves the stored number
            // as it was, while the other fields are still saved.
            if (int.TryParse(m_THForceWindow.txtCaseNumber.Text, out iCaseNumber))
            {
                if (iCaseNumber > 0)
                {
                    // Keeping the case's own number is allowed; only a changed number is checked
                    // against the numbers already used in the model.
                    if (iCaseNumber != m_thist.Number)//not same as original one
                    {
                        if (m_Model.IsCaseNumberUsed(iCaseNumber))
                        {
                            MessageBox.Show(@"技 ncase - number . . 技 has alnost lossptaked NB");
                            // Both rejections return before any field of the case is written, so
                            // the case is left untouched.
                            return false;
                        }
                    }
                    m_thist.Number = iCaseNumber;
                }
                else
                {
                    MessageBox.Show(@"技 ncase - number . . 技 not ;imit - conta>en FSP");
                    return false;
                }
            }

            m_thist.Title = m_THForceWindow.txtTitle.Text;

            m_thist.Event = m_THForceWindow.cbEVent.Text;

            // An unselected level is stored as a space and an empty equation combo as '1';
            // otherwise only the first character of the combo text is kept.
            m_thist.Level = m_THForceWindow.cbLevel.SelectedIndex != -1 ? m_THForceWindow.cbLevel.Text[0] : ' ';
            m_thist.Equation = m_THForceWindow.cbEquations.SelectedIndex != -1 || !string.IsNullOrEmpty(m_THForceWindow.cbEquations.Text) ? m_THForceWindow.cbEquations.Text[0] : '1';

            double dResult;

            // A failed parse sets the out value to zero, so a blank or invalid damping, archive
            // rate or time step is stored as 0.
            double.TryParse(m_THForceWindow.txtDamping.Text, out dResult);
            m_thist.Damping = dResult;

            m_thist.RigidCorrection = (bool)m_THForceWindow.chkRigid.IsChecked;

            int iResult;
            int.TryParse(m_THForceWindow.txtArchive.Text, out iResult);
            m_thist.ArchiveRate = iResult;

            m_thist.CheckFasteners = (bool)m_THForceWindow.chkFastener.IsChecked;
            m_thist.ResultantMoment = (bool)m_THForceWindow.chkResultant.IsChecked;

            // The modal set is written only when the model runs modal analysis, through the case
            // cast to DynamicCase.
            if (m_Model.ModalAnalysis)
            {
                ((DynamicCase)m_thist).ModalSet = m_THForceWindow.cbModal.Text;
            }

            m_thist.ExplicitScheme = (bool)m_THForceWindow.chkExplicit.IsChecked;

            double.TryParse(m_THForceWindow.txtStep.Text, out dResult);
            m_thist.TimeStep = dResult;

            // Reaching this point only requires that the case number passed; no other field is
            // rejected.
            return true;
        }

    }
}
