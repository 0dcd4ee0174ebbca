/*
 * Lists, draws and edits the distributed loads of the current static case, and fills the
 * stratification page for the current selection. UpdateLoadingPageDistributed rebuilds the grid
 * from scratch and sets _MaxDistributedLoad. It groups elements whose loads compare equal into one
 * row, and shows values in display units. DrawDistributedLoads reads the same per-element loads
 * through kase.GetDistributedLoad and draws arrows in the view. ShowSelectedStratification writes
 * m_SharedLoad and _SharedLoadLine, which CreateDistributed also reads, so whichever selection
 * query ran last decides what CreateDistributed compares against and which line it assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Update loading page display when distributed mode is selected
        /// </summary>
        public void UpdateLoadingPageDistributed()
        {
            // Reset here so the maximum reflects only the rows built in this refresh, not loads
            // from an earlier case or type.
            _MaxDistributedLoad = 0;

            // Both unit labels are wrapped in parentheses so they can be appended directly to
            // column headers such as "Load X (label)".
            string unitString_Linear = " (" + model.Units.GetUnitLabel(UNIT.LinearForce) + ")";
            string unitString_Uniform = " (" + model.Units.GetUnitLabel(UNIT.SurficialForce) + ")";

            _LoadingPage.ClearDataGrid();
            _LoadingPage.AddColumn("Name", "Name", 50, "");

            //display element of the selected layer
            StaticCase kase = model.StaticCases[currentCase];
            DistributedLoadType type = kase.DistributedLoadType;

            // WIND gets a magnitude column plus three direction columns, SNOW gets only the
            // magnitude, and FDIS gets three component columns in surficial units. Any other type
            // leaves only the Name column.
            switch (type)
            {
                case DistributedLoadType.WIND:
                    _LoadingPage.AddColumn("Load" + unitString_Linear, "F1", 50, "");
                    _LoadingPage.AddColumn("Load X", "F2", 50, "");
                    _LoadingPage.AddColumn("Load Y", "F3", 50, "");
                    _LoadingPage.AddColumn("Load Z", "F4", 50, "");
                    break;
                case DistributedLoadType.SNOW:
                    _LoadingPage.AddColumn("Load" + unitString_Linear, "F1", 50, "");
                    break;
                case DistributedLoadType.FDIS:
                    _LoadingPage.AddColumn("Load X" + unitString_Uniform, "F1", 50, "");
                    _LoadingPage.AddColumn("Load Y" + unitString_Uniform, "F2", 50, "");
                    _LoadingPage.AddColumn("Load Z" + unitString_Uniform, "F3", 50, "");
                    break;
            }

            List<LoadRow<Element, DistributedLoad>> distributedLoads = new List<LoadRow<Element, DistributedLoad>>();

            // The defaults row goes in first, so an element whose load compares equal to the
            // default load joins this row and does not get a row of its own.
            if (kase.DefaultDistributedLoad != null)
            {
                LoadRow<Element, DistributedLoad> defaultDistributed = new LoadRow<Element, DistributedLoad>();
                defaultDistributed.Name = "Defaults";
                defaultDistributed.m_Value = kase.DefaultDistributedLoad;
                distributedLoads.Add(defaultDistributed);
            }

            foreach (Element e in model.Elements)
            {
                DistributedLoad d = kase.GetDistributedLoad(e);

                if (d == null)
                    continue;

                // Elements are grouped by load: the first row whose load compares equal with ==
                // collects the element. For example, three elements with equal loads and one with
                // a different load give two rows.
                LoadRow<Element, DistributedLoad> test = distributedLoads.Find(aa => aa.m_Value.Load == d.Load);

                if (test == null)
                {
                    test = new LoadRow<Element, DistributedLoad>();
                    distributedLoads.Add(test);
                    test.m_Value = d;
                }

                test.m_Objects.Add(e);
            }

            double factor;

            // Dividing by the unit multiplier converts stored values to display units. With a
            // multiplier of 1000, a stored length of 2500 shows as 2.5.
            if (kase.DistributedLoadType == DistributedLoadType.FDIS)
            {
                factor = 1 / model.Units.GetUnitMultiplier(UNIT.SurficialForce);
            }
            else
            {
                factor = 1 / model.Units.GetUnitMultiplier(UNIT.LinearForce);
            }

            foreach (LoadRow<Element, DistributedLoad> distributed in distributedLoads)
            {
                // Every non-default row was created when an element was added to it, so m_Objects
                // holds at least one entry here. The name uses only the first and last elements in
                // model.Elements order.
                if (distributed.Name != "Defaults")
                {
                    Element first_element = distributed.m_Objects[0];
                    Element last_element = distributed.m_Objects.Last();

                    distributed.Name = first_element.Node1.Name + " to " + last_element.Node2.Name;
                }

                type = kase.DistributedLoadType;

                if (type == DistributedLoadType.WIND || type == DistributedLoadType.SNOW)
                {
                    // For WIND and SNOW, F1 is the magnitude of the load vector in display units.
                    double length = distributed.m_Value.Load.Length;
                    distributed.F1 = length * factor;

                    if (kase.DistributedLoadType == DistributedLoadType.WIND)
                    {
                        // These are the components of the unit direction vector, so they carry no
                        // unit. A zero-length load shows 0 in all three columns instead of
                        // dividing by zero.
                        distributed.F2 = length != 0 ? distributed.m_Value.Load.X / length : 0;
                        distributed.F3 = length != 0 ? distributed.m_Value.Load.Y / length : 0;
                        distributed.F4 = length != 0 ? distributed.m_Value.Load.Z / length : 0;
                    }
                }
                else if (type == DistributedLoadType.FDIS)
                {
                    // FDIS shows each component scaled separately, not the magnitude.
                    distributed.F1 = distributed.m_Value.Load.X * factor;
                    distributed.F2 = distributed.m_Value.Load.Y * factor;
                    distributed.F3 = distributed.m_Value.Load.Z * factor;
                }

                // Rows are added in list order, so the Defaults row, when present, appears first.
                _LoadingPage.dataGrid.Items.Add(distributed);

                // The maximum covers every row, Defaults included, and uses the vector length in
                // display units for all types.
                _MaxDistributedLoad = Math.Max(_MaxDistributedLoad, distributed.m_Value.Load.Length * factor);
            }
        }

        public void CreateDistributed(DistributedLoad aDistributed)
        {
            // Nothing is queued when the new load is equivalent to the distributed load found for
            // the current selection by ShowSelectedDistributed. This keeps a no-op command off the
            // undo stack.
            if (m_SharedLoad != null && aDistributed.IsEquivalent(m_SharedLoad))
                return;

            // The line value comes from the last ShowSelectedDistributed query, so
            // ShowSelectedDistributed must run for the current selection before this method.
            aDistributed.Line = _SharedLoadLine;
            // The selection is cast to Element, so a selected object of any other type makes Cast
            // throw when ToList enumerates it.
            commandController.AddCommand(new GenericLoadCommand<Element, DistributedLoad>(model, _SelectionController.selectedList.Cast<Element>().ToList(), model.StaticCases[currentCase].DistributedLoads, aDistributed));
        }

        public void RemoveDistributed()
        {
            // Passes null in place of a load. Unlike CreateDistributed, it does not compare
            // against m_SharedLoad and sets no line.
            commandController.AddCommand(new GenericLoadCommand<Element, DistributedLoad>(model, _SelectionController.selectedList.Cast<Element>().ToList(), model.StaticCases[currentCase].DistributedLoads, null));
        }

        /// <summary>
        /// Draw distributed loads of the current case
        /// </summary>
        private void DrawDistributedLoads()
        {
            StaticCase kase = model.StaticCases[currentCase];

            // Arrow length is the load in display units times m_DistributedScale. Arrow tails sit
            // at each node offset by the scaled load vector and point back to the node, and a line
            // joins the two tails.
            double f = m_DistributedScale / (kase.DistributedLoadType == DistributedLoadType.FDIS ? model.Units.GetUnitMultiplier(UNIT.SurficialForce) : model.Units.GetUnitMultiplier(UNIT.LinearForce));
            string unitLabel = kase.DistributedLoadType == DistributedLoadType.FDIS ? model.Units.GetUnitLabel(UNIT.SurficialForce) : model.Units.GetUnitLabel(UNIT.LinearForce);

            foreach (Element e in model.Elements)
            {
                var d = kase.GetDistributedLoad(e);

                if (d == null)
                    continue;

                Node node1 = e.Node1;
                Node node2 = e.Node2;

                // An arrow is drawn at each node even when the load is zero, in which case tail
                // and head coincide.
                _DrawController.DrawArrowOverlay(node1.Coor.X + d.Load.X * f,
                    node1.Coor.Y + d.Load.Y * f,
                    node1.Coor.Z + d.Load.Z * f,

                    node1.Coor.X,
                    node1.Coor.Y,
                    node1.Coor.Z,

                    System.Drawing.Color.Chocolate, 3f, 0.25);

                _DrawController.DrawArrowOverlay(node2.Coor.X + d.Load.X * f,
                    node2.Coor.Y + d.Load.Y * f,
                    node2.Coor.Z + d.Load.Z * f,

                    node2.Coor.X, node2.Coor.Y, node2.Coor.Z,
                    System.Drawing.Color.Chocolate, 3f, 0.25);

                _DrawController.DrawMonoColorLineOverlay(node1.Coor.X + d.Load.X * f,
                    node1.Coor.Y + d.Load.Y * f,
                    node1.Coor.Z + d.Load.Z * f,

                    node2.Coor.X + d.Load.X * f,
                    node2.Coor.Y + d.Load.Y * f,
                    node2.Coor.Z + d.Load.Z * f,

                    System.Drawing.Color.Chocolate, 3f);

                // The label is skipped when the squared length is not positive; the negated
                // comparison also skips NaN lengths.
                if (!(d.Load.LengthSquared > 0))
                    continue;

                // The label sits at the element midpoint, shifted by the same scaled load offset
                // as the line. It shows the magnitude in display units rounded to three decimals,
                // followed directly by the unit label. For example, 1500 stored with a multiplier
                // of 1000 gives "1.5" and then the label.
                _DrawController.DrawTextOverlay(0.5 * (node1.Coor.X + node2.Coor.X) + d.Load.X * f,
                    0.5 * (node1.Coor.Y + node2.Coor.Y) + d.Load.Y * f,
                    0.5 * (node1.Coor.Z + node2.Coor.Z) + d.Load.Z * f,
                    Math.Round(d.Load.Length / (kase.DistributedLoadType == DistributedLoadType.FDIS ? model.Units.GetUnitMultiplier(UNIT.SurficialForce) : model.Units.GetUnitMultiplier(UNIT.LinearForce)), 3).ToString() + unitLabel, 10f, System.Drawing.Color.Chocolate, 10f, 10f);
            }
        }

        private void ShowSelectedStratification()
        {
            // The title text is a format string that receives the number of selected objects.
            m_StratificationPage.SetTitleDescription(string.Format(Obdanix.MetaPiping.Load.Workers.StateIdentifierWorker.HiddenString(1060), _SelectionController.selectedList.Count));

            // This stores the found value and its line for use by CreateStratification.
            m_SharedLoad = FindSharedLoad<Element, Stratification>(_SelectionController.selectedList.Cast<Element>().ToList(), model.StaticCases[currentCase].Stratifications, out _SharedLoadLine, null);

            // m_SharedLoad is also read by CreateDistributed, so after this call it holds a
            // stratification, not a distributed load.
            m_StratificationPage.SetStratification((Stratification)m_SharedLoad);
        }
    }
}
