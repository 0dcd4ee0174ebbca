/*
 * Manages cold spring, static acceleration and transient loads for the selected elements of the
 * current case. The Show methods call FindSharedLoad on the selection, storing the result in
 * m_SharedLoad and its line in _SharedLoadLine. The Create methods compare a new value against
 * m_SharedLoad and stamp it with that line before queuing a GenericLoadCommand on
 * commandController, so a Show call should come before a Create call for the same selection.
 * UpdateLoadingPageAcceleration fills the loading grid with one row per distinct acceleration, and
 * DrawAccelerations draws each element's acceleration as overlay arrows.
 */
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Draw;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.MetaPiping.Layers;
using Obdanix.MetaPiping.Project;
using Obdanix.MetaPiping.Specification;
using Obdanix.MetaPiping.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        public void CreateColdspring(ColdSpring aColdspring)
        {
            if (!StateIdentifierWorker.DefineInterpreter(544)) return;
            // No command is queued when the new cold spring is equivalent to the load the
            // selection already shares, so an unchanged value leaves the command history
            // untouched.
            if (m_SharedLoad != null && aColdspring.IsEquivalent(m_SharedLoad)) return;
            // If any selected item satisfies ValidateInterpreter, a message is shown and nothing
            // is applied to the selection.
            if (_SelectionController.selectedList.Any(PropertyIndexerCandidate.Instance.ValidateInterpreter))
            {
                MessageBox.Show(StateIdentifierWorker.HiddenString(1180));
                return;
            }
            ((PSObject)aColdspring).Line = _SharedLoadLine;
            // The explicit PSObject cast above throws if the load is not a PSObject. ToList takes
            // a snapshot of the selection, so later selection changes do not alter the queued
            // command.
            commandController.AddCommand(new GenericLoadCommand<Element, ColdSpring>(model,
                _SelectionController.selectedList.Cast<Element>().ToList(),
                model.StaticCases[currentCase].ColdSprings, aColdspring));
        }

        public void RemoveColdspring()
        {
            // Queues the same kind of command as CreateColdspring but with null as the load value.
            commandController.AddCommand(new GenericLoadCommand<Element, ColdSpring>(model,
                _SelectionController.selectedList.Cast<Element>().ToList(),
                model.StaticCases[currentCase].ColdSprings, null));
        }
        private void ShowSelectedAcceleration()
        {
            accelerationPage.SetTitleDescription(string.Format(StateIdentifierWorker.HiddenString(1060), _SelectionController.selectedList.Count));
            // currentCase indexes StaticCases here, and ThermalCases in ShowSelectedTransient.
            // Unlike the transient page, this method does not check for an empty selection.
            m_SharedLoad = FindSharedLoad(_SelectionController.selectedList.Cast<Element>().ToList(),
                model.StaticCases[currentCase].StaticAccelerations, out _SharedLoadLine, model.StaticCases[currentCase].DefaultStaticAcceleration);
            accelerationPage.SetAcceleration((StaticAcceleration)m_SharedLoad);
        }

        public void UpdateLoadingPageAcceleration()
        {
            string label;
            List<LoadRow<Element, StaticAcceleration>> scaleList;
            StaticCase scase;
            double scale;
            LoadRow<Element, StaticAcceleration> scaleGroupByAcc;

            if (!StateIdentifierWorker.DefineInterpreter(548)) return;

            // _MaxAcceleration is reset on every refresh and ends as the largest magnitude shown
            // in display units.
            _MaxAcceleration = 0;

            label = StateIdentifierWorker.HiddenString(488) + model.Units.GetUnitLabel(UNIT.Acceleration) + StateIdentifierWorker.HiddenString(492);
            _LoadingPage.ClearDataGrid();
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1068), StateIdentifierWorker.HiddenString(992), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1184) + label, StateIdentifierWorker.HiddenString(1000), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1188) + label, StateIdentifierWorker.HiddenString(1008), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1192) + label, StateIdentifierWorker.HiddenString(1016), 50, "");

            scaleList = new List<LoadRow<Element, StaticAcceleration>>();
            scase = model.StaticCases[currentCase];
            // When a default acceleration exists, its row goes first in the list. Any element
            // whose acceleration equals it joins this row, because Find returns the first match.
            if (scase.DefaultStaticAcceleration != null)
            {
                scaleGroupByAcc = new LoadRow<Element, StaticAcceleration>();
                scaleGroupByAcc.Name = StateIdentifierWorker.HiddenString(1080);
                scaleGroupByAcc.m_Value = scase.DefaultStaticAcceleration;
                scaleList.Add(scaleGroupByAcc);
            }

            foreach (Element element in model.Elements)
            {
                StaticAcceleration acceleration = scase.GetStaticAcceleration(element);
                if (acceleration == null) continue;
                // Elements are grouped by their acceleration value using the == operator. Two
                // elements share a row only when their values compare equal, not when they are
                // merely close.
                LoadRow<Element, StaticAcceleration> scalegroup = scaleList.Find(x => x.m_Value.Acceleration == acceleration.Acceleration);
                if (scalegroup == null)
                {
                    scalegroup = new LoadRow<Element, StaticAcceleration>();
                    scaleList.Add(scalegroup);
                    scalegroup.m_Value = acceleration;
                }
                scalegroup.m_Objects.Add(element);
            }

            // Internal values are divided by the unit multiplier for display. For example, with a
            // multiplier of 2, an internal Z of 10 appears as 5.
            scale = 1 / model.Units.GetUnitMultiplier(UNIT.Acceleration);
            foreach (LoadRow<Element, StaticAcceleration> item in scaleList)
            {
                // The default row keeps its fixed name and may have no elements. Other rows always
                // hold at least one element and are named from the first element's Node1 to the
                // last element's Node2.
                if(item.Name != StateIdentifierWorker.HiddenString(1080))
                    item.Name = item.m_Objects[0].Node1.Name + StateIdentifierWorker.HiddenString(1052) + item.m_Objects.Last().Node2.Name;
                item.F1 = item.m_Value.Acceleration.X * scale;
                item.F2 = item.m_Value.Acceleration.Y * scale;
                item.F3 = item.m_Value.Acceleration.Z * scale;
                _LoadingPage.dataGrid.Items.Add(item);
                _MaxAcceleration = Math.Max(_MaxAcceleration, item.m_Value.Acceleration.Length * scale);
            }
        }

        public void CreateAcceleration(StaticAcceleration aAcceleration)
        {
            // Unlike CreateColdspring, this method has no DefineInterpreter guard and no selection
            // check before queuing the command.
            if (m_SharedLoad != null && aAcceleration.IsEquivalent(m_SharedLoad)) return;
            ((PSObject)aAcceleration).Line = _SharedLoadLine;
            commandController.AddCommand(new GenericLoadCommand<Element, StaticAcceleration>(model,
                _SelectionController.selectedList.Cast<Element>().ToList(),
                model.StaticCases[currentCase].StaticAccelerations, aAcceleration));
        }

        public void RemoveAcceleration()
        {
            commandController.AddCommand(new GenericLoadCommand<Element, StaticAcceleration>(model,
                _SelectionController.selectedList.Cast<Element>().ToList(),
                model.StaticCases[currentCase].StaticAccelerations, null));
        }

        private void DrawAccelerations()
        {
            double scale;
            if(!StateIdentifierWorker.DefineInterpreter(552)) return;
            // m_AccelerationScale turns display magnitude into model length. For example, a
            // display magnitude of 2 with a scale of 0.5 offsets the arrows by 1.
            scale = m_AccelerationScale / model.Units.GetUnitMultiplier(UNIT.Acceleration);
            foreach (Element element in model.Elements)
            {
                StaticAcceleration acceleration = model.StaticCases[currentCase].GetStaticAcceleration(element);
                if (acceleration == null) continue;

                Node node1 = element.Node1;
                Node node2 = element.Node2;

                // Each arrow starts at the node shifted by the scaled acceleration and ends at the
                // node, so the arrowhead sits on the pipe.
                _DrawController.DrawArrowOverlay(node1.Coor.X + acceleration.Acceleration.X * scale, node1.Coor.Y + acceleration.Acceleration.Y * scale, node1.Coor.Z + acceleration.Acceleration.Z * scale,
                    node1.Coor.X, node1.Coor.Y, node1.Coor.Z, System.Drawing.Color.Chocolate, 3, 0.25);
                _DrawController.DrawArrowOverlay(node2.Coor.X + acceleration.Acceleration.X * scale, node2.Coor.Y + acceleration.Acceleration.Y * scale, node2.Coor.Z + acceleration.Acceleration.Z * scale,
                    node2.Coor.X, node2.Coor.Y, node2.Coor.Z, System.Drawing.Color.Chocolate, 3, 0.25);
                // Joins the two arrow tails so each element shows one band parallel to the
                // element.
                _DrawController.DrawMonoColorLineOverlay(node1.Coor.X + acceleration.Acceleration.X * scale, node1.Coor.Y + acceleration.Acceleration.Y * scale, node1.Coor.Z + acceleration.Acceleration.Z * scale,
                    node2.Coor.X + acceleration.Acceleration.X * scale, node2.Coor.Y + acceleration.Acceleration.Y * scale, node2.Coor.Z + acceleration.Acceleration.Z * scale, System.Drawing.Color.Chocolate, 3);

                // The label sits at the shifted element midpoint and shows the magnitude in
                // display units, rounded to three decimals. Zero accelerations get arrows but no
                // label.
                if (acceleration.Acceleration.LengthSquared > 0)
                    _DrawController.DrawTextOverlay((node1.Coor.X + node2.Coor.X) / 2 + acceleration.Acceleration.X * scale, (node1.Coor.Y + node2.Coor.Y) / 2 + acceleration.Acceleration.Y * scale, (node1.Coor.Z + node2.Coor.Z) / 2 + acceleration.Acceleration.Z * scale,
                        Math.Round(acceleration.Acceleration.Length / model.Units.GetUnitMultiplier(UNIT.Acceleration), 3) + model.Units.GetUnitLabel(UNIT.Acceleration), 10, System.Drawing.Color.Chocolate, 10, 10);
            }
        }

        private void ShowSelectedTransient()
        {
            if(StateIdentifierWorker.DefineInterpreter(556)) return;
            if (_SelectionController.selectedList.Count > 0)
            {
                _TransientLeftPage.SetTitleDescription(string.Format(StateIdentifierWorker.HiddenString(1060), _SelectionController.selectedList.Count));
                m_SharedLoad = FindSharedLoad(_SelectionController.selectedList.Cast<Element>().ToList(),
                    model.ThermalCases[currentCase].Transients, out _SharedLoadLine, model.ThermalCases[currentCase].DefaultTransient);
                _TransientLeftPage.SetTransient((Transient)m_SharedLoad);
            }
            else
            {
                // With nothing selected, the frame is hidden, and m_SharedLoad and _SharedLoadLine
                // keep their previous values.
                leftUpFrame.Visibility = Visibility.Hidden;
            }
        }
    }
}
