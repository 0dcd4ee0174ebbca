/*
 * Fills the loading page's data grid with the dynamic node loads of the current case and draws
 * those loads in the 3D view. UpdateLoadingPageDynForce walks the case's NodeLoads and groups
 * nodes into rows whose load matches under a row-finder predicate. It converts each row's stored
 * values into display units and records the largest magnitude in maxDynForce. CreateDynForce and
 * RemoveDynForce do not edit NodeLoads themselves; they queue a GenericLoadCommand for the current
 * node selection. DrawDynForces reads the same NodeLoads and turns each force and moment into a
 * scaled arrow with a magnitude label.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Media.Media3D;

using System.Linq;
using System.Drawing;

using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Load.Workers;
using Obdanix.MetaPiping.Selection;

namespace Obdanix.MetaPiping.Load
{
    public partial class LoadingViewModel
    {
        /// <summary>
        /// Rebuilds the grid from nothing on each call: it clears the grid, adds seven columns,
        /// groups the loads into rows and then adds the rows. Calling it again gives a fresh grid,
        /// not extra rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateLoadingPageDynForce()
        {
            // When this check is true, the method returns before the reset below. The grid and
            // maxDynForce then keep whatever the previous call left.
            if (StateIdentifierWorker.DefineInterpreter(576))
            {
                return;
            }

            // maxDynForce holds the largest force or moment magnitude in user units. It is
            // reset here because the loop below only ever raises it.
            maxDynForce = 0;

            // Each unit label is wrapped once between the same two strings and reused for three
            // headers. Units are read on each call, so a unit change shows up on the next rebuild.
            string forceUnit = StateIdentifierWorker.HiddenString(488) + model.Units.GetUnitLabel(UNIT.Force) + StateIdentifierWorker.HiddenString(492);
            string momentUnit = StateIdentifierWorker.HiddenString(488) + model.Units.GetUnitLabel(UNIT.Moment) + StateIdentifierWorker.HiddenString(492);

            _LoadingPage.ClearDataGrid();

            // The first column is the row name. Then three headers carry the force unit and three
            // the moment unit, which matches F1–F3 being forces and F4–F6 being moments below.
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(988), StateIdentifierWorker.HiddenString(992), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(996) + forceUnit, StateIdentifierWorker.HiddenString(1000), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1004) + forceUnit, StateIdentifierWorker.HiddenString(1008), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1012) + forceUnit, StateIdentifierWorker.HiddenString(1016), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1020) + momentUnit, StateIdentifierWorker.HiddenString(1024), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1028) + momentUnit, StateIdentifierWorker.HiddenString(1032), 50, "");
            _LoadingPage.AddColumn(StateIdentifierWorker.HiddenString(1036) + momentUnit, StateIdentifierWorker.HiddenString(1040), 50, "");

            // Each entry is one grid row that gathers all nodes whose loads match under
            // HoldsSameLoad. Rows keep the order in which their first node is enumerated.
            List<LoadRow<Node, DynamicNodeLoad>> rows = new List<LoadRow<Node, DynamicNodeLoad>>();

            // Rows are built only from the current case's loads. A node with no entry in NodeLoads
            // gets no row.
            foreach (var pair in this.model.THFEvents[this.currentCase].NodeLoads)
            {
                // A new finder is made for each pair, and its field holds the load being looked
                // up. List.Find calls HoldsSameLoad on each row in order and returns the first
                // match, or null when none matches.
                DynForceRowFinder finder = new DynForceRowFinder();
                Node node = pair.Key;
                finder.force = pair.Value;

                LoadRow<Node, DynamicNodeLoad> item = rows.Find(finder.HoldsSameLoad);

                // A row takes the load of the node that created it, and m_Value is never replaced.
                // Later nodes only join the row if the finder says their load matches.
                if (item == null)
                {
                    item = new LoadRow<Node, DynamicNodeLoad>();
                    rows.Add(item);
                    item.m_Value = finder.force;
                }

                // Every row gets at least its first node here, so m_Objects[0] below is
                // never out of range.
                item.m_Objects.Add(node);
            }

            // Stored values are divided by the unit multiplier for display. For example, a
            // multiplier of 1000 gives a factor of 0.001, so a stored force of 2500 shows as 2.5.
            double forceFactor = 1.0 / model.Units.GetUnitMultiplier(UNIT.Force);
            double torqueFactor = 1.0 / model.Units.GetUnitMultiplier(UNIT.Moment);

            foreach (LoadRow<Node, DynamicNodeLoad> item in rows)
            {
                // A row is named after its first node. When it holds several nodes, the name is
                // the first and last names joined by a separator. Nodes A, B and C give "A",
                // separator, "C", and B is not named.
                item.Name = item.m_Objects[0].Name;

                if (item.m_Objects.Count > 1)
                    item.Name = item.Name + StateIdentifierWorker.HiddenString(1052) + item.m_Objects.Last().Name;

                // Each component is converted on its own with the factor for its quantity. Force
                // components use forceFactor and moment components use torqueFactor, so mixed
                // units stay correct.
                item.F1 = item.m_Value.Force.X * forceFactor;
                item.F2 = item.m_Value.Force.Y * forceFactor;
                item.F3 = item.m_Value.Force.Z * forceFactor;
                item.F4 = item.m_Value.Moment.X * torqueFactor;
                item.F5 = item.m_Value.Moment.Y * torqueFactor;
                item.F6 = item.m_Value.Moment.Z * torqueFactor;

                // Rows reach the grid in the order they were created, which is the order in which
                // each group's first node was enumerated.
                _LoadingPage.dataGrid.Items.Add(item);

                // Force and moment magnitudes, both in display units, feed one shared maximum. For
                // example, a force of (3,4,0) with factor 1 and a moment of length 2 give 5. With
                // no loads, the maximum stays 0.
                maxDynForce = Math.Max(maxDynForce, item.m_Value.Force.Length * forceFactor);
                maxDynForce = Math.Max(maxDynForce, item.m_Value.Moment.Length * torqueFactor);
            }
        }
        
        /// <summary>
        /// Applies aForce to every selected node by queuing a command. The selection must contain
        /// only Node objects, or Cast throws while ToList enumerates it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateDynForce(DynamicNodeLoad aForce)
        {
            // A load equivalent to m_SharedLoad is ignored, so no command is queued.
            if (m_SharedLoad != null && aForce.IsEquivalent(m_SharedLoad))
            {
                return;
            }
            
            // The caller's load object is changed: its Line is set to _SharedLoadLine before it is
            // handed to the command.
            aForce.Line = _SharedLoadLine;
            
            // ToList copies the selection at this moment, so changing the selection afterwards
            // does not change which nodes the queued command targets.
            this.commandController.AddCommand(new GenericLoadCommand<Node, DynamicNodeLoad>(this.model, _SelectionController.selectedList.Cast<Core.Node>().ToList(), this.model.THFEvents[currentCase].NodeLoads, aForce));
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveDynForce()
        {
            // Removal uses the same command type as creation, with null passed in place of a load,
            // for the same selected nodes and the same case.
            this.commandController.AddCommand(new GenericLoadCommand<Node, DynamicNodeLoad>(this.model, _SelectionController.selectedList.Cast<Core.Node>().ToList(), this.model.THFEvents[currentCase].NodeLoads, null));
        }
        
        /// <summary>
        /// Draws, for each loaded node, a single arrow for the force and a double arrow for the
        /// moment. Each is drawn between a scaled tip and the node position, with a label at the
        /// tip.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawDynForces()
        {
            // Returns with nothing drawn when this check is true.
            if (StateIdentifierWorker.DefineInterpreter(580))
            {
                return;
            }

            // These are drawing scales, not the running maximum. Dividing by the unit multiplier
            // makes arrow length follow the displayed value rather than the stored one.
            double forceScale = this.m_ForceScale / this.model.Units.GetUnitMultiplier(UNIT.Force);
            double momentScale = this.m_ForceScale / this.model.Units.GetUnitMultiplier(UNIT.Moment);
            // These start as zero vectors and are overwritten on each pass through the loop.
            Vector3D force = new Vector3D();
            Vector3D moment = new Vector3D();
            Point3D nodePosition;
            
            foreach (KeyValuePair<Core.Node, DynamicNodeLoad> pair in this.model.THFEvents[this.currentCase].NodeLoads)
            {
                nodePosition = pair.Key.Coor;
                force = pair.Value.Force;
                moment = pair.Value.Moment;

                // The tip is the node position plus the vector times the scale. For example, a
                // node at (0,0,0) with force (0,0,-100), m_ForceScale 0.01 and multiplier 1 gives
                // a tip at (0,0,-1). A zero force puts the tip on the node.
                this._DrawController.DrawArrowOverlay(nodePosition.X + force.X * forceScale, nodePosition.Y + force.Y * forceScale, nodePosition.Z + force.Z * forceScale, nodePosition.X, nodePosition.Y, nodePosition.Z, System.Drawing.Color.Chocolate, 3f, 0.25);
                this._DrawController.DrawDoubleArrowOverlay(nodePosition.X + moment.X * momentScale, nodePosition.Y + moment.Y * momentScale, nodePosition.Z + moment.Z * momentScale, nodePosition.X, nodePosition.Y, nodePosition.Z, System.Drawing.Color.Chocolate, 3f, 0.25);

                // Labels are drawn only for non-zero vectors. The arrows above are drawn either
                // way.
                if (force.LengthSquared > 0)
                {
                    // The label is the magnitude in display units rounded to three decimals, so
                    // 1234.56789 shows as 1234.568. The unit label follows directly with no space,
                    // and ToString uses the current culture.
                    double labelValue = Math.Round(pair.Value.Force.Length / model.Units.GetUnitMultiplier(UNIT.Force), 3);
                    this._DrawController.DrawTextOverlay(nodePosition.X + force.X * forceScale, nodePosition.Y + force.Y * forceScale, nodePosition.Z + force.Z * forceScale, labelValue.ToString() + this.model.Units.GetUnitLabel(UNIT.Force), 10f, System.Drawing.Color.Chocolate, 10f, 10f);
                }

                if (moment.LengthSquared > 0)
                {
                    // Same as the force label, but uses the moment multiplier and moment unit
                    // label.
                    double labelValue = Math.Round(pair.Value.Moment.Length / model.Units.GetUnitMultiplier(UNIT.Moment), 3);
                    this._DrawController.DrawTextOverlay(nodePosition.X + moment.X * momentScale, nodePosition.Y + moment.Y * momentScale, nodePosition.Z + moment.Z * momentScale, labelValue.ToString() + this.model.Units.GetUnitLabel(UNIT.Moment), 10f, System.Drawing.Color.Chocolate, 10f, 10f);
                }
            }
        }
        
        /// <summary>
        /// Always returns true; it takes no input and reads no state.
        /// </summary>
        internal static bool CancelWrapper() {
            return true;
        }
        
        /// <summary>
        /// Always returns false; it takes no input and reads no state.
        /// </summary>
        internal static bool ViewWrapper() {
            return false;
        }
        
        /// <summary>
        /// One grid row: the objects in m_Objects share the single value m_Value. F1–F6 hold that
        /// value's numbers in display units, and Name holds the row label. T is limited to PSObject
        /// types.
        /// </summary>
        private class LoadRow<T, U> where T : PSObject
        {
            private string m_Name;

            private double m_F1;
            private double m_F2;
            private double m_F3;
            private double m_F4;
            private double m_F5;
            private double m_F6;

            private string m_Text;

            private SolidColorBrush m_Brush;

            /// <summary>
            /// Created empty with each row, so Add works at once. Objects keep the order in which
            /// they were added, and the naming step relies on that for first and last.
            /// </summary>
            public List<T> m_Objects = new List<T>();
            public U m_Value;

            /// <summary>
            /// Plain get/set pairs with no side effects. UpdateLoadingPageDynForce sets them all
            /// before the row is added to the grid.
            /// </summary>
            public string Name
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_Name; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { this.m_Name = value; }
            }
            public double F1
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_F1; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { m_F1 = value; }
            }
            public double F2
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_F2; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { m_F2 = value; }
            }
            public double F3
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_F3; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { m_F3 = value; }
            }
            public double F4
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_F4; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { m_F4 = value; }
            }
            public double F5
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_F5; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { m_F5 = value; }
            }
            public double F6
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_F6; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { m_F6 = value; }
            }

            /// <summary>
            /// Text and Brush are plain stored values like the others. Nothing in the dynamic-force
            /// path sets them, so they stay null there.
            /// </summary>
            public string Text
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_Text; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { this.m_Text = value; }
            }
            public SolidColorBrush Brush
            {
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return this.m_Brush; }
                [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set { m_Brush = value; }
            }
            
            /// <summary>
            /// Always returns true.
            /// </summary>
            internal static bool ResolveWrapper() {
                return true;
            }
            
            /// <summary>
            /// Always returns false.
            /// </summary>
            internal static bool FlushWrapper() {
                return false;
            }
        }
        
        /// <summary>
        /// Holds a shared instance whose methods sort rows by F1 or F2 and test whether an object
        /// is a pipe. The static delegate fields have no initializer, so they are null until
        /// assigned.
        /// </summary>
        [Serializable()]
        private sealed class PropertyIndexerCandidate
        {
            public static readonly PropertyIndexerCandidate Instance = new PropertyIndexerCandidate();
            public static Comparison<LoadRow<Core.Element, Core.OperatingCondition>> CompareByF1;
            public static Comparison<LoadRow<Core.Element, Core.OperatingCondition>> CompareByF2;
            public static Comparison<LoadRow<Core.Element, Core.ContentDensity>> CompareDensityByF1;
            public static Func<object, bool> IsNotPipe;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public PropertyIndexerCandidate()
            {
            }
            /// <summary>
            /// Ascending order by F1, using double.CompareTo. That method places NaN before every
            /// number, so rows with a NaN F1 sort first.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal int CalculateInterpreter(LoadRow<Core.Element, Core.OperatingCondition> a, LoadRow<Core.Element, Core.OperatingCondition> b)
            {
                return a.F1.CompareTo(b.F1);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal int AssetInterpreter(LoadRow<Core.Element, Core.OperatingCondition> a, LoadRow<Core.Element, Core.OperatingCondition> b)
            {
                // Same as the F1 comparison, but keyed on F2.
                return a.F2.CompareTo(b.F2);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal int InsertInterpreter(LoadRow<Core.Element, Core.ContentDensity> a, LoadRow<Core.Element, Core.ContentDensity> b)
            {
                // Same F1 ordering as above, for rows that hold ContentDensity values.
                return a.F1.CompareTo(b.F1);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal bool ValidateInterpreter(object e)
            {
                // Returns true for anything that is not a Core.Pipe, including null, since a null
                // value never matches the is test.
                return (e is Core.Pipe) ? false : true;
            }
            
            internal static bool RunWrapper() {
                return true;
            }
            
            internal static bool PostWrapper() {
                return false;
            }
        }
        
        /// <summary>
        /// Match predicate for grouping distributed loads into rows. A row matches when its m_Value
        /// equals force under the == operator, so which loads share a row depends on how
        /// DistributedLoad defines that operator.
        /// </summary>
        private sealed class DistributedRowFinder
        {
            
            /// <summary>
            /// Must be set before HoldsSameLoad is passed to List.Find, because the predicate reads
            /// it on every call.
            /// </summary>
            public DistributedLoad force;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public DistributedRowFinder()
            {
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal bool HoldsSameLoad(LoadRow<Element, DistributedLoad> x)
            {
                return x.m_Value == this.force;
            }
            
            /// <summary>
            /// Always returns true.
            /// </summary>
            internal static bool DestroyWrapper() {
                return true;
            }
            
            /// <summary>
            /// Always returns false.
            /// </summary>
            internal static bool CallWrapper() {
                return false;
            }
        }
        
        /// <summary>
        /// Match predicate for grouping stratification values into rows, on the same pattern as
        /// DistributedRowFinder.
        /// </summary>
        private sealed class StratificationRowFinder
        {
            
            /// <summary>
            /// The value being searched for; it is compared with each row's m_Value.
            /// </summary>
            public Core.Stratification stratification;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public StratificationRowFinder()
            {
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal bool HoldsSameLoad(LoadRow<Element, Stratification> x)
            {
                // Matching follows the == operator of Stratification, as with
                // DistributedRowFinder.
                return x.m_Value == this.stratification;
            }
            
            /// <summary>
            /// Always returns true.
            /// </summary>
            internal static bool CollectWrapper() {
                return true;
            }
            
            /// <summary>
            /// Always returns false.
            /// </summary>
            internal static bool RevertWrapper() {
                return false;
            }
        }
    }
}
