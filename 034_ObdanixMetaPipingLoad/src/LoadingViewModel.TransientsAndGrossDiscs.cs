/*
 * Fills the loading page grid with transient or gross-disc rows for the current thermal case, and
 * sends load edits on the current selection to commandController as GenericLoadCommand objects.
 * Rows are built by grouping model items whose loads match through a row finder's HoldsSameLoad,
 * so each LoadRow holds one load and the elements or nodes that carry it. ShowSelectedGrossDisc
 * writes m_SharedLoad and _SharedLoadLine, and the create methods compare against and copy from
 * those fields, so they act on whatever the last query left there.
 */
using Obdanix.Helper;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.MetaPiping.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Builds one grid row per distinct transient, with the case's default transient first when
        /// it exists, and colours each row and its elements from the same map position.
        /// </summary>
        public void UpdateLoadingPageTransient()
        {
            double curr = 0;
            double mult;

            // The grid is rebuilt only when DefineInterpreter(560) returns true; otherwise the
            // page is left as it was.
            if (StateIdentifierWorker.DefineInterpreter(560))
            {
                _LoadingPage.ClearDataGrid();
                _LoadingPage.AddColoredColumn("", StateIdentifierWorker.HiddenString(1064), 50);
                _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1068), StateIdentifierWorker.HiddenString(992), 50, "");
                _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(992), StateIdentifierWorker.HiddenString(1048), 100, "");

                List<LoadRow<Element, Transient>> transParam = new List<LoadRow<Element, Transient>>();

                // The default row gets its fixed name here, and the rename loop below skips rows
                // with that name, which keeps it from reading m_Objects[0] on a row that may hold
                // no elements.
                if (model.ThermalCases[currentCase].DefaultTransient != null)
                {
                    var modelParameterTransient = new LoadRow<Element, Transient>();
                    modelParameterTransient.Name = StateIdentifierWorker.HiddenString(1080);

                    modelParameterTransient.m_Value = model.ThermalCases[currentCase].DefaultTransient;

                    transParam.Add(modelParameterTransient);
                }

                foreach (var element in model.Elements)
                {
                    TransientRowFinder finder = new TransientRowFinder();
                    finder.trans = model.ThermalCases[currentCase].GetTransient(element);
                    if (finder.trans == null)
                        continue;

                    // An element whose transient matches a row already listed, the default row
                    // included, joins that row instead of starting a new one.
                    LoadRow<Element, Transient> v = transParam.Find(finder.HoldsSameLoad);
                    if (v == null)
                    {
                        v = new LoadRow<Element, Transient>();
                        transParam.Add(v);
                        v.m_Value = finder.trans;
                    }

                    v.m_Objects.Add(element);
                }

                // Spreads colours evenly over the map: with four rows curr takes 0, 0.25, 0.5 and
                // 0.75. With no rows this is infinity, but the loop below then never runs.
                mult = 1d / transParam.Count;

                foreach (LoadRow<Element, Transient> parameter in transParam)
                {
                    // Other rows are named from the first element's Node1 to the last element's
                    // Node2, in the order the elements were met in model.Elements.
                    if (parameter.Name != StateIdentifierWorker.HiddenString(1080))
                        parameter.Name = parameter.m_Objects[0].Node1.Name + StateIdentifierWorker.HiddenString(1052) + parameter.m_Objects.Last().Node2.Name;

                    _LoadingPage.dataGrid.Items.Add(parameter);

                    parameter.Brush = new System.Windows.Media.SolidColorBrush(
                        Obdanix.Helper.WPFUtils._GetMapColor(curr));

                    // The same curr feeds both the grid brush and the draw colour list, so a row
                    // and its drawn elements share one colour.
                    System.Drawing.Color color = Obdanix.Helper.WPFUtils.GetMapColor(
                        curr);

                    foreach (Element element in parameter.m_Objects)
                    {

                        _DrawController.AddElementToColorList(element, color);
                    }

                    curr += mult;
                    parameter.Text = parameter.m_Value.Label;
                }

            }
        }

        /// <summary>
        /// Returns without adding a command when the new transient matches m_SharedLoad, so an
        /// unchanged edit records nothing.
        /// </summary>
        public void CreateTransient(Transient aTransient)
        {
            if (m_SharedLoad != null && aTransient.IsEquivalent(m_SharedLoad))
                return;

            // The line set by the last ShowSelectedTransient query is stamped onto the new load
            // before the command records it.
            aTransient.Line = _SharedLoadLine;
            commandController.AddCommand(new GenericLoadCommand<Element, Transient>(
                                model, _SelectionController.selectedList.Cast<Element>().ToList(),
                                model.ThermalCases[currentCase].Transients, aTransient));
        }

        /// <summary>
        /// Builds the same command as CreateTransient for every selected element, but with null in
        /// place of a load.
        /// </summary>
        public void RemoveTransient()
        {
            commandController.AddCommand(new GenericLoadCommand<Element, Transient>(
                                model, _SelectionController.selectedList.Cast<Element>().ToList(),
                                model.ThermalCases[currentCase].Transients, null));
        }

        /// <summary>
        /// The selection is cast to Node, so it must hold only nodes here.
        /// </summary>
        void ShowSelectedGrossDisc()
        {
            m_GrossDiscPage.SetTitleDescription(string.Format(StateIdentifierWorker.HiddenString(984), _SelectionController.selectedList.Count));

            // The result is kept in m_SharedLoad for CreateGrossDisc's equality check, and the out
            // line goes to _SharedLoadLine, which CreateGrossDisc stamps on new loads.
            m_SharedLoad = FindSharedLoad(
                _SelectionController.selectedList.Cast<Node>().ToList(),
                model.ThermalCases[currentCase].GrossDiscs, out _SharedLoadLine, null);

            m_GrossDiscPage.SetGrossDisc((GrossDisc)m_SharedLoad);
        }

        /// <summary>
        /// Lists gross discs grouped by equal load, with the stress shown in the model's pressure
        /// unit; the grid is rebuilt only when DefineInterpreter(564) returns true.
        /// </summary>
        public void UpdateLoadingPageGrossDisc()
        {
            string unit;
            double unitConvert;

            List<LoadRow<Node, GrossDisc>> cases = new List<LoadRow<Node, GrossDisc>>();

            if (StateIdentifierWorker.DefineInterpreter(564))
            {
                unit = StateIdentifierWorker.HiddenString(488) +
                        model.Units.GetUnitLabel(UNIT.Pressure) + StateIdentifierWorker.HiddenString(492);

                _LoadingPage.ClearDataGrid();
                _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(988), StateIdentifierWorker.HiddenString(992),
                                   50);

                _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1196) + unit, StateIdentifierWorker.HiddenString(1000), 50);

                // Each dictionary entry pairs a node with its gross disc; nodes with equal discs
                // share a row, in dictionary enumeration order.
                foreach (var stressPair in model.ThermalCases[currentCase].GrossDiscs)
                {
                    GrossDiscRowFinder finder = new GrossDiscRowFinder();
                    finder.grossDisc = stressPair.Value;

                    LoadRow<Node, GrossDisc> currCaseTransient = cases.Find(finder.HoldsSameLoad);
                    if (currCaseTransient == null)
                    {
                        currCaseTransient = new LoadRow<Node, GrossDisc>();
                        cases.Add(currCaseTransient);
                        currCaseTransient.m_Value = finder.grossDisc;
                    }

                    currCaseTransient.m_Objects.Add(stressPair.Key);
                }

                // Stored stress is divided by the pressure unit multiplier: with a multiplier of
                // 1000, a stress of 5000 shows as 5.
                unitConvert = 1d / model.Units.GetUnitMultiplier(
                                                    UNIT.Pressure);

                foreach (LoadRow<Node, GrossDisc> parameter in cases)
                {
                    parameter.Name = parameter.m_Objects[0].Name;

                    // A single-node row shows one name; a longer row shows its first and last node
                    // joined by the separator.
                    if (parameter.m_Objects.Count > 1)
                        parameter.Name += StateIdentifierWorker.HiddenString(1052) + parameter.m_Objects.Last().Name;

                    parameter.F1 = parameter.m_Value.Stress * unitConvert;

                    _LoadingPage.dataGrid.Items.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Same guard and line stamping as CreateTransient, but the command targets the selected
        /// nodes and the case's GrossDiscs.
        /// </summary>
        public void CreateGrossDisc(GrossDisc aGrossDisc)
        {
            if (m_SharedLoad != null)
            {
                if (aGrossDisc.IsEquivalent(m_SharedLoad))
                    return;
            }

            aGrossDisc.Line = _SharedLoadLine;

            commandController.AddCommand(new GenericLoadCommand<Node, GrossDisc>(
                                   model, _SelectionController.selectedList.Cast<Node>().ToList(),
                                      model.ThermalCases[currentCase].GrossDiscs, aGrossDisc));
        }

        public void RemoveGrossDisc()
        {
            commandController.AddCommand(new GenericLoadCommand<Node, GrossDisc>(
                                   model, _SelectionController.selectedList.Cast<Node>().ToList(),
                                   model.ThermalCases[currentCase].GrossDiscs, null));
        }

        /// <summary>
        /// Marks every node that has a gross disc in the current case with a red square of size 5
        /// at its coordinates.
        /// </summary>
        void DrawGrossDiscs()
        {
            foreach (var pair in model.ThermalCases[currentCase].GrossDiscs)
            {
                Node node = pair.Key;

                _DrawController.DrawSquareOverlay(node.Coor.X, node.Coor.Y, node.Coor.Z, 5d, System.Drawing.Color.Red, 1);
            }
        }
    }
}
