/*
 * Links a ThermalCase to the definition window by writing straight to the window's named controls.
 * SetThermalCase must run first: it stores the case and fills the fields, and DefaultClick and
 * Save both read that stored case. Save validates the input and writes values back to the case
 * only after every check passes.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using System.Collections.Generic;
using System.Windows;

namespace Obdanix.MetaPiping.Load
{
    public class ThermalCaseDefinitionViewModel
    {
        public ThermalCaseDefinitionViewModel(ThermalCaseDefinition aWindow, Model aModel, TransientPage aTransientPage)
        {
            _window = aWindow;
            _model = aModel;
            _transientPage = aTransientPage;
        }

        private TransientPage _transientPage;

        private ThermalCase _thermalCase;

        private ThermalCaseDefinition _window;

        private Model _model;
        /// <summary>
        /// When aChecked is true, this reads _thermalCase, so it relies on SetThermalCase having
        /// stored a case.
        /// </summary>
        public void DefaultClick(bool aChecked)
        {
            // Checking shows the case's default transient or an empty one; unchecking only hides
            // the tab, and the case itself changes on Save.
            if (aChecked)
            {
                this._window.DefaultTab.Visibility = Visibility.Visible;
                Transient transient = this._thermalCase.DefaultTransient;
                if (transient == null)
                {
                    transient = new Transient();
                }
                this._transientPage.SetTransient(transient);
            }
            else
            {
                this._window.DefaultTab.Visibility = Visibility.Hidden;
            }
        }

        public void SetThermalCase(ThermalCase aThermalCase)
        {
            this._thermalCase = aThermalCase;
            this._window.txtNumber.Text = this._thermalCase.Number.ToString();
            this._window.txtTitle.Text = this._thermalCase.Title;
            this._window.chkDefault.IsChecked = new bool?(aThermalCase.DefaultTransient != null);
            // Setting IsChecked from code does not raise the Click event, so DefaultClick is
            // called directly to match the tab and page to the box.
            this.DefaultClick(this._window.chkDefault.IsChecked.Value);
            this._window.chkGrossDisc.IsChecked = new bool?(aThermalCase.GrossDiscs != null);
        }

        public bool Save()
        {
            int number;
            // Text such as "12" passes, while "0", "-3" or "abc" shows the message and keeps the
            // dialog open.
            if (!int.TryParse(this._window.txtNumber.Text, out number) || number <= 0)
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(48));
                return false;
            }

            // A case may keep its own number, and only a changed number is checked against the
            // model. For example, renumbering case 1 to 2 fails when another case already uses 2.
            if (number != this._thermalCase.Number && this._model.IsCaseNumberUsed(number))
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(48));
                return false;
            }

            // The transient's time steps are checked only when the default box is ticked.
            Transient transient = this._window.chkDefault.IsChecked.Value ? this._transientPage.GetTransient() : null;
            if (transient != null && !TransientUtils.TransientHasAscendantTimeStep(transient))
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(848));
                return false;
            }

            // Nothing is written before this point, so a rejected Save leaves the case unchanged.
            this._thermalCase.Number = number;
            this._thermalCase.Title = this._window.txtTitle.Text;
            this._thermalCase.DefaultTransient = this._window.chkDefault.IsChecked.Value ? this._transientPage.GetTransient() : null;

            // Unticking the box drops any gross discs. Ticking it keeps an existing dictionary, or
            // creates an empty one if there was none.
            if (!this._window.chkGrossDisc.IsChecked.Value)
            {
                this._thermalCase.GrossDiscs = null;
            }
            else if (this._thermalCase.GrossDiscs == null)
            {
                this._thermalCase.GrossDiscs = new Dictionary<Node, GrossDisc>();
            }

            return true;
        }
    }
}
