using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Conception;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Xunit;
using WorkplaneController = Obdanix.MetaPiping.Conception.DrawController;

namespace MetaPiping.Tests
{
    // The design part (021) under its screens: the workplane aid that starts a pipe at a node, and
    // the SIF and restraint commands its pages issue, on the history and selection that the start
    // creates.
    public class ConceptionTests : ConceptionHost
    {
        [Fact]
        public void WorkplaneLiesThroughTheStartPointAndFollowsThePipe()
        {
            model.ZVertical = true;
            WorkplaneController workplane = new WorkplaneController();
            workplane.SetModel(model);
            workplane.Initialize(!model.ZVertical);

            workplane.SetCurrentWorkplane(1, 2, 3, PlaneDirection.Horizontal);
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { workplane.workPlane.Origin.X, workplane.workPlane.Origin.Y, workplane.workPlane.Origin.Z });
            Assert.Equal(1, Math.Abs(workplane.workPlane.AxisZ.Z), 9);
            Assert.Equal(1, Math.Abs(workplane.verticalPlane.AxisZ.Y), 9);

            // With a pipe running along Y the vertical plane turns to hold it.
            workplane.currentPipingValues.PipeDirection = new devDept.Geometry.Vector3D(0, 1, 0);
            workplane.SetCurrentWorkplane(1, 2, 3, PlaneDirection.Horizontal);
            Assert.Equal(1, Math.Abs(workplane.verticalPlane.AxisZ.X), 9);
        }

        [Fact]
        public void WorkplaneStaysWhereItWasUntilInitialized()
        {
            WorkplaneController workplane = new WorkplaneController();
            workplane.SetModel(model);
            workplane.SetCurrentWorkplane(1, 2, 3, PlaneDirection.Horizontal);
            Assert.Equal(0, workplane.workPlane.Origin.X);
            Assert.Equal(PlaneDirection.NoPlane, workplane.currentWorkplaneDirection);
        }

        // Starting a pipe at a node also tells the plug-ins of the new pick, through the
        // application the selection gets with its dialog (a window): here only the start away
        // from every node runs.
        [Fact]
        public void PipeStartedAwayFromNodesPicksNothingAndHasNoDirection()
        {
            PipeFrom10To20();
            WorkplaneController workplane = new WorkplaneController();
            workplane.SetModel(model);
            workplane.SetSelectionController(selection);
            selection.AddNodeToSelection(model.Nodes[1]);

            workplane.SetStartPoint(5, 5, 0);
            Assert.Equal(5, workplane.startPoint.X);
            Assert.Equal(5, workplane.startPoint.Y);
            Assert.Empty(selection.selectedList);
            Assert.Null(workplane.currentPipingValues.PipeDirection);
        }

        [Fact]
        public void SifPageAppliesNewAndChangedSifsAsOneStep()
        {
            Pipe pipe = PipeFrom10To20();
            UserSIF existing = new UserSIF { NodeAt = pipe.Node1, IsBodySIF = false, SIFs = new Dictionary<string, double> { { "I", 1.5 } } };
            model.UserSIFs.Add(existing);
            UserSIF added = new UserSIF { NodeAt = pipe.Node1, NodeAf = pipe.Node2, IsBodySIF = true, SIFs = new Dictionary<string, double> { { "I", 2.0 } } };

            commands.AddCommand(new ApplySifsCommand(model, new List<SifParameters>
            {
                new SifParameters(existing, new Dictionary<string, double> { { "I", 3.0 } }),
                new SifParameters(added, null),
            }));
            Assert.Equal(3.0, existing.SIFs["I"]);
            Assert.Contains(added, model.UserSIFs);

            commands.UndoLastCommand();
            Assert.Equal(1.5, existing.SIFs["I"]);
            Assert.Equal(new[] { existing }, model.UserSIFs);
        }

        [Fact]
        public void RestraintPageTurnsARestraintNonLinearOnItsNode()
        {
            LinearRestraint restraint = new LinearRestraint { Node = model.Nodes[0], Type = LinearRestraintType.Translational };
            model.Restraints.Add(restraint);

            commands.AddCommand(new ModifyRestraintToNonLinearRestraintCommand(model, new List<Restraint> { restraint },
                CoordinateSystem.Global, null, "", 0, 0, 1, 1e6, 0.001, 1e6, 0, 0, 0.002, 2e6, 0, 0, 0.3, model.Layers[0], "NL"));
            NonLinearRestraint nonLinear = Assert.IsType<NonLinearRestraint>(Assert.Single(model.Restraints));
            Assert.Same(model.Nodes[0], nonLinear.Node);
            Assert.Equal(0.002, nonLinear.Gapp);
            Assert.Equal(new Vector3D(0, 0, 1), nonLinear.Direction);

            commands.UndoLastCommand();
            Assert.Same(restraint, Assert.Single(model.Restraints));
        }

        // The design tab's view-button refresh is gated by a hidden flag whose table is not in the
        // project: it reads false, so the refresh stops there instead of throwing.
        [Fact]
        public void DesignTabRefreshStopsAtItsHiddenFlag()
        {
            ViewViewModel view = new ViewViewModel();
            view.UpdateToggleButtons();
        }
    }
}
