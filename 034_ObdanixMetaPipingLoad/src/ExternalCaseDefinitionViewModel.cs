using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Reads from and writes to the dialog's controls directly; the external case passed to
    /// SetExternalCase is changed only by Save.
    /// </summary>
    public class ExternalCaseDefinitionViewModel
    {
        public ExternalCaseDefinitionViewModel(ExternalCaseDefinition aView, Model aModel)
        {
            m_Comparator = aView;
            writer = aModel;
            _Product = new List<string>();
        }

        #region Internal Variables

        private ExternalCaseDefinition m_Comparator;
        private Model writer;
        private ExternalCase _Tokenizer;
        private List<string> _Product;

        #endregion





        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectStudyID(int aStudyID)
        {
            // Selecting the first case below raises the case combo's SelectionChanged, which
            // overwrites the title text.
            m_Comparator.cbCase.Items.Clear();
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
                        comboBoxItem.Content = current.Number.ToString() + StateIdentifierWorker.RunInterpreter(336) + current.Title;
                        m_Comparator.cbCase.Items.Add(comboBoxItem);
                    }
                }
            }
            if (m_Comparator.cbCase.Items.Count > 0)
            {
                // Leaves the case list unselected when the linked model is missing or has no load
                // cases.
                m_Comparator.cbCase.SelectedIndex = 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectCase(string aCaseTitle, int aCaseNumber)
        {
            m_Comparator.txtTitle.Text = aCaseTitle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetExternalCase(ExternalCase aExternalCase)
        {
            int idx = 0;
            this._Tokenizer = aExternalCase;
            foreach (StudyData loadedLinkedModel in ModelHelper.linkedModels.datas)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = loadedLinkedModel.study.StudyName;
                comboBoxItem.Tag = loadedLinkedModel.study.Id;
                this.m_Comparator.cbStudy.Items.Add(comboBoxItem);
            }
            // Setting the study selection fills the case combo through the study handler, so the
            // case loop below sees the new list.
            foreach (object studyItem in this.m_Comparator.cbStudy.Items)
            {
                ComboBoxItem selectedItem = studyItem as ComboBoxItem;
                if (selectedItem == null)
                    continue;
                if ((int)selectedItem.Tag == this._Tokenizer.StudyID)
                    this.m_Comparator.cbStudy.SelectedItem = selectedItem;
            }
            // With no matching study the case list stays empty and CaseID cannot be restored.
            if (this.m_Comparator.cbStudy.SelectedIndex != -1)
            {
                foreach (object caseItem in this.m_Comparator.cbCase.Items)
                {
                    ComboBoxItem current = caseItem as ComboBoxItem;
                    if (current == null)
                        continue;
                    if ((int)current.Tag == this._Tokenizer.CaseID)
                        this.m_Comparator.cbCase.SelectedItem = current;
                }
            }
            this._Product = this.writer.CalculationCode.GetEquationIDList();
            this.m_Comparator.cbEquations.ItemsSource = this._Product;
            this.m_Comparator.cbEquations.SelectedIndex = 0;
            this.m_Comparator.txtNumber.Text = this._Tokenizer.Number.ToString();
            // An empty stored title keeps the one just copied from the selected case.
            this.m_Comparator.txtTitle.Text = this._Tokenizer.Title != "" ? this._Tokenizer.Title : this.m_Comparator.txtTitle.Text;
            this.m_Comparator.cbLevel.Text = this._Tokenizer.Level.ToString();
            // Equations are matched on their first character only, the same character Save stores.
            idx = this._Product.FindIndex(new Predicate<string>(this.PublishConfig));
            if (idx == -1)
                this.m_Comparator.cbEquations.Text = this._Tokenizer.Equation.ToString();
            else
                this.m_Comparator.cbEquations.SelectedIndex = idx;
            this.m_Comparator.chkFastener.IsChecked = this._Tokenizer.CheckFasteners;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Save()
        {
            bool flag = false;
            int result;
            // A number passes if it is positive and either unchanged or not used by another case.
            if (int.TryParse(this.m_Comparator.txtNumber.Text, out result) && result > 0
                && (result == this._Tokenizer.Number || !this.writer.IsCaseNumberUsed(result))
                && this.m_Comparator.cbStudy.SelectedItem != null && this.m_Comparator.cbCase.SelectedItem != null)
            {
                this._Tokenizer.Number = result;
                this._Tokenizer.Title = this.m_Comparator.txtTitle.Text;
                // Both casts assume a selected item, which the condition above ensures.
                this._Tokenizer.StudyID = (int)((ComboBoxItem)this.m_Comparator.cbStudy.SelectedItem).Tag;
                this._Tokenizer.CaseID = (int)((ComboBoxItem)this.m_Comparator.cbCase.SelectedItem).Tag;
                // Only the first character of the level and equation is kept; with no selection
                // they fall back to a space and, for an empty equation combo, '1'.
                this._Tokenizer.Level = this.m_Comparator.cbLevel.SelectedIndex != -1 ? this.m_Comparator.cbLevel.Text[0] : ' ';
                this._Tokenizer.Equation = this.m_Comparator.cbEquations.SelectedIndex != -1 || !string.IsNullOrEmpty(this.m_Comparator.cbEquations.Text) ? this.m_Comparator.cbEquations.Text[0] : '1';
                this._Tokenizer.CheckFasteners = this.m_Comparator.chkFastener.IsChecked.Value;
                flag = true;
            }
            else
            {
                MessageBox.Show(this.m_Comparator.GetTranslated(StateIdentifierWorker.RunInterpreter(48)));
            }
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PublishConfig(string a)
        {
            return a[0] == this._Tokenizer.Equation;
        }
    }
}
