/*
 * Moves an RPrimCase's values between the model and the controls of its RPrimaryDefinition window.
 * SetRPrimary must run first, because it stores the case and maps each field to a control, often
 * by position in the model's RSpectra or ModalSets lists or by an enum value. Save reads the
 * controls back into the same case object and returns false when the case number or the
 * multipliers are rejected.
 */
using Obdanix.MetaPiping.Core;
using System.Collections.Generic;
using System.Windows;

namespace Obdanix.MetaPiping.Load
{
    /// <summary>
    /// Main ViewModel 
    /// </summary>
    public class RPrimaryDefinitionViewModel
    {
        public RPrimaryDefinitionViewModel(RPrimaryDefinition aView, Model aModel)
        {
            _view = aView;
            _model = aModel;
        }

        private RPrimaryDefinition _view;

        private Model _model;

        private RPrimCase _rprim;

        /// <summary>
        /// SetRPrimary matches each entry's first character against the case's equation. When no
        /// entry matches, the equation is typed into the combo box text instead.
        /// </summary>
        private List<string> _equations = new List<string>();

        public void SetRPrimary(RPrimCase rprim)
        {
            // A null case leaves the controls untouched and keeps any case stored earlier.
            if (rprim == null)
            {
                return;
            }

            _rprim = rprim;

            _view.txtCaseNumber.Text = ((LoadCase)rprim).Number.ToString();
            _view.txtTitle.Text = ((LoadCase)rprim).Title;

            // Event items line up with RSpectra, so the list position of the first spectrum with
            // this event becomes the selection. No match gives -1, which is an empty selection.
            _view.cbEvent.SelectedIndex = _model.RSpectra.FindIndex(ev => ev.Event == rprim.Event);

            // Item 0 comes before the modal sets, so a set found at list position 2 becomes item
            // 3. With no sets, or no name match, item 0 stays selected.
            _view.cbModal.SelectedIndex = 0;

            if (_model.ModalSets.Count != 0)
            {
                int index = _model.ModalSets.FindIndex(ms => ms.Name == ((DynamicCase)rprim).ModalSet);

                if (index != -1)
                {
                    _view.cbModal.SelectedIndex = index + 1;
                }
            }

            _view.cbLevel.Text = ((LoadCase)rprim).Level.ToString();

            int equationIndex = _equations.FindIndex(eq => eq[0] == ((LoadCase)rprim).Equation);

            if (equationIndex != -1)
            {
                _view.cbEquations.SelectedIndex = equationIndex;
            }
            else
            {
                _view.cbEquations.Text = ((LoadCase)rprim).Equation.ToString();
            }

            // Intermodal items start at enum value 1, so a ModalCombination of 2 selects item 1
            // and Save adds the 1 back. The other four combos use the enum value directly as the
            // index.
            _view.cbIntermodal.SelectedIndex = (int)rprim.ModalCombination - 1;
            _view.cbInterlevel.SelectedIndex = (int)rprim.LevelCombination;
            _view.cbInterspatial.SelectedIndex = (int)rprim.SpatialCombination;
            _view.cbOrder.SelectedIndex = (int)rprim.CombinationOrder;
            _view.cbRigid.SelectedIndex = (int)rprim.RigidCorrection;

            _view.txtXMult.Text = rprim.FX.ToString();
            _view.txtYMult.Text = rprim.FY.ToString();
            _view.txtZMult.Text = rprim.FZ.ToString();

            _view.chkFastener.IsChecked = ((LoadCase)rprim).CheckFasteners;
        }

        public bool Save()
        {
            int caseNo;
            double d;

            // The number must parse and be positive. Keeping the case's current number passes, but
            // a different number already used in the model is refused.
            if (!int.TryParse(_view.txtCaseNumber.Text, out caseNo)
                || caseNo <= 0
                || (caseNo != ((LoadCase)_rprim).Number && _model.IsCaseNumberUsed(caseNo)))
            {
                MessageBox.Show(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(48));
                return false;
            }

            ((LoadCase)_rprim).Number = caseNo;

            // Without modal analysis only a message is shown, and saving continues.
            if (!_model.ModalAnalysis)
            {
                MessageBox.Show(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(724));
            }

            ((LoadCase)_rprim).Title = _view.txtTitle.Text;

            // With no event selected, 0 is stored; that only triggers a warning, not a rejection.
            _rprim.Event = (_view.cbEvent.SelectedIndex != -1 ? _model.RSpectra[_view.cbEvent.SelectedIndex].Event : 0);

            if (_rprim.Event == 0)
            {
                MessageBox.Show(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(728));
            }

            ((DynamicCase)_rprim).ModalSet = _view.cbModal.Text;

            ((LoadCase)_rprim).Level = ((_view.cbLevel.SelectedIndex != -1) ? _view.cbLevel.Text[0] : ' ');
            ((LoadCase)_rprim).Equation = ((_view.cbEquations.SelectedIndex != -1 || !string.IsNullOrEmpty(_view.cbEquations.Text)) ? _view.cbEquations.Text[0] : '1');
            // Empty selections fall back to fixed values: ModalCombination 0, SpatialCombination
            // 1, and 0 for the other three.
            _rprim.ModalCombination = (ModalCombination)((_view.cbIntermodal.SelectedIndex != -1) ? _view.cbIntermodal.SelectedIndex + 1 : 0);
            _rprim.LevelCombination = (LevelCombination)((_view.cbInterlevel.SelectedIndex != -1) ? _view.cbInterlevel.SelectedIndex : 0);
            _rprim.SpatialCombination = (SpatialCombination)((_view.cbInterspatial.SelectedIndex != -1) ? _view.cbInterspatial.SelectedIndex : 1);
            _rprim.CombinationOrder = (CombinationOrder)((_view.cbOrder.SelectedIndex != -1) ? _view.cbOrder.SelectedIndex : 0);
            _rprim.RigidCorrection = (RigidCorrection)((_view.cbRigid.SelectedIndex != -1) ? _view.cbRigid.SelectedIndex : 0);

            // A failed parse leaves d at 0, so unreadable text counts as a zero multiplier.
            double.TryParse(_view.txtXMult.Text, out d);
            _rprim.FX = d;

            double.TryParse(_view.txtYMult.Text, out d);
            _rprim.FY = d;

            double.TryParse(_view.txtZMult.Text, out d);
            _rprim.FZ = d;

            // When all three multipliers are zero the save is refused. By then the number, title,
            // event, level, equation and combination fields set above are already written into the
            // case.
            if (_rprim.FX == 0 && _rprim.FY == 0 && _rprim.FZ == 0)
            {
                MessageBox.Show(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(732));
                return false;
            }

            ((LoadCase)_rprim).CheckFasteners = _view.chkFastener.IsChecked.Value;

            // Only this path returns true, which lets the window close.
            return true;
        }
    }
}
