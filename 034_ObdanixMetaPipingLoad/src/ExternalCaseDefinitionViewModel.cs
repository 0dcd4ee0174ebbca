/*
 * Fills and reads the controls of the external case dialog on behalf of one ExternalCase object.
 * SetExternalCase lists the linked studies, selects the stored study and case, and loads the
 * number, title, level, equation and fastener flag. SelectStudyID rebuilds the case list for one
 * study. Save validates the input and writes it back into the same ExternalCase only when every
 * check passes. The view holds the controls, and the model supplies the equation IDs and checks
 * whether a case number is used.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    public class ExternalCaseDefinitionViewModel
    {
        public ExternalCaseDefinitionViewModel(ExternalCaseDefinition aView, Model aModel)
        {
            m_View = aView;
            model = aModel;
            _Equations = new List<string>();
        }

        #region Internal Variables

        private ExternalCaseDefinition m_View;
        private Model model;
        private ExternalCase _ExternalCase;
        private List<string> _Equations;

        #endregion





        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectStudyID(int aStudyID)
        {
            // Clearing first means a study with no linked model, or with no load cases, leaves an
            // empty case list.
            m_View.cbCase.Items.Clear();
            Model linkedModelByStudyId = ModelHelper.getLinkedModelByStudyID(aStudyID);
            if (linkedModelByStudyId != null)
            {
                using (List<LoadCase>.Enumerator enumerator = linkedModelByStudyId.GetAllLoadCases().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        LoadCase current = enumerator.Current;
                        ComboBoxItem comboBoxItem = new ComboBoxItem();
                        comboBoxItem.Tag = current.Number;
                        comboBoxItem.Content = current.Number.ToString() + StateIdentifierWorker.HiddenString(336) + current.Title;
                        m_View.cbCase.Items.Add(comboBoxItem);
                    }
                }
            }
            if (m_View.cbCase.Items.Count > 0)
            {
                m_View.cbCase.SelectedIndex = 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectCase(string aCaseTitle, int aCaseNumber)
        {
            m_View.txtTitle.Text = aCaseTitle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetExternalCase(ExternalCase aExternalCase)
        {
            int idx = 0;
            this._ExternalCase = aExternalCase;
            foreach (StudyData loadedLinkedModel in ModelHelper.linkedModels.datas)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = loadedLinkedModel.study.StudyName;
                comboBoxItem.Tag = loadedLinkedModel.study.Id;
                this.m_View.cbStudy.Items.Add(comboBoxItem);
            }
            foreach (object studyItem in this.m_View.cbStudy.Items)
            {
                ComboBoxItem selectedItem = studyItem as ComboBoxItem;
                if (selectedItem == null)
                    continue;
                if ((int)selectedItem.Tag == this._ExternalCase.StudyID)
                    this.m_View.cbStudy.SelectedItem = selectedItem;
            }
            // The case combo is filled only by SelectStudyID, so this search finds items only
            // after selecting the study above has rebuilt the case list.
            if (this.m_View.cbStudy.SelectedIndex != -1)
            {
                foreach (object caseItem in this.m_View.cbCase.Items)
                {
                    ComboBoxItem current = caseItem as ComboBoxItem;
                    if (current == null)
                        continue;
                    if ((int)current.Tag == this._ExternalCase.CaseID)
                        this.m_View.cbCase.SelectedItem = current;
                }
            }
            // The equation list is loaded before index 0 is selected, and that index is only a
            // default that the lookup below may replace.
            this._Equations = this.model.CalculationCode.GetEquationIDList();
            this.m_View.cbEquations.ItemsSource = this._Equations;
            this.m_View.cbEquations.SelectedIndex = 0;
            this.m_View.txtNumber.Text = this._ExternalCase.Number.ToString();
            // Runs after the combos so a stored non-empty title wins over any text already in the
            // title box, while an empty stored title keeps the current text.
            this.m_View.txtTitle.Text = this._ExternalCase.Title != "" ? this._ExternalCase.Title : this.m_View.txtTitle.Text;
            this.m_View.cbLevel.Text = this._ExternalCase.Level.ToString();
            // Matches on the first character only: with a stored equation '2' and IDs "1A" and
            // "2B" the index is 1, and with no match the character is written as free text.
            idx = this._Equations.FindIndex(new Predicate<string>(this.IsCurrentEquation));
            if (idx == -1)
                this.m_View.cbEquations.Text = this._ExternalCase.Equation.ToString();
            else
                this.m_View.cbEquations.SelectedIndex = idx;
            this.m_View.chkFastener.IsChecked = this._ExternalCase.CheckFasteners;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Save()
        {
            bool flag = false;
            int result;
            // The number must parse, be above zero and be either the case's own number or one the
            // model does not use: with Number 5, typing 5 passes, while typing 0 or unparsable
            // text fails.
            if (int.TryParse(this.m_View.txtNumber.Text, out result) && result > 0
                && (result == this._ExternalCase.Number || !this.model.IsCaseNumberUsed(result))
                && this.m_View.cbStudy.SelectedItem != null && this.m_View.cbCase.SelectedItem != null)
            {
                this._ExternalCase.Number = result;
                this._ExternalCase.Title = this.m_View.txtTitle.Text;
                // Both casts assume a selected item, which the condition above ensures.
                this._ExternalCase.StudyID = (int)((ComboBoxItem)this.m_View.cbStudy.SelectedItem).Tag;
                this._ExternalCase.CaseID = (int)((ComboBoxItem)this.m_View.cbCase.SelectedItem).Tag;
                // Only the first character of the level and equation is kept; with no selection
                // they fall back to a space and, for an empty equation combo, '1'.
                this._ExternalCase.Level = this.m_View.cbLevel.SelectedIndex != -1 ? this.m_View.cbLevel.Text[0] : ' ';
                this._ExternalCase.Equation = this.m_View.cbEquations.SelectedIndex != -1 || !string.IsNullOrEmpty(this.m_View.cbEquations.Text) ? this.m_View.cbEquations.Text[0] : '1';
                this._ExternalCase.CheckFasteners = this.m_View.chkFastener.IsChecked.Value;
                flag = true;
            }
            else
            {
                // Nothing in the case is changed on this path, and the caller sees false and keeps
                // the dialog open.
                MessageBox.Show(this.m_View.GetTranslated(StateIdentifierWorker.HiddenString(48)));
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsCurrentEquation(string equation)
        {
            // Compares only the first character, so when several IDs share a first character,
            // FindIndex returns the first of them in list order.
            return equation[0] == this._ExternalCase.Equation;
        }
    }
}
