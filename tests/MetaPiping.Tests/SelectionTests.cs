using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.MetaPiping.Selection;
using Xunit;
using EyeshotLine = devDept.Eyeshot.Entities.Line;

namespace MetaPiping.Tests
{
    // The pick list of the selection plug-in, through the SelectionController it creates, before
    // the 3D view hands it a scene.
    public class SelectionTests
    {
        private static Node At(string name, double x) => new Node(name) { Coor = new Point3D(x, 0, 0) };

        private static T Join<T>(T element, Node node1, Node node2) where T : Element
        {
            element.Node1 = node1;
            element.Node2 = node2;
            element.DL = node2.Coor - node1.Coor;
            return element;
        }

        [Fact]
        public void PickedElementIsListedOnceAndHighlightedUntilRemoved()
        {
            SelectionController selection = new SelectionController();
            Rigid rigid = Join(new Rigid(), At("10", 0), At("20", 1));
            EyeshotLine entity = new EyeshotLine(0, 0, 0, 1, 0, 0) { EntityData = rigid };
            ModelHelper.AddObjectsToEntityMap(rigid, entity);

            selection.AddElementToSelection(rigid);
            selection.AddElementToSelection(rigid);
            Assert.Single(selection.selectedList);
            Assert.True(entity.Selected);

            selection.RemoveElementFromSelection(rigid);
            Assert.Empty(selection.selectedList);
            Assert.False(entity.Selected);

            selection.AddElementToSelection(rigid);
            selection.UnselectList();
            Assert.Empty(selection.selectedList);
            Assert.False(entity.Selected);
        }

        [Fact]
        public void ChangingTheSelectionModeClearsTheList()
        {
            SelectionController selection = new SelectionController();
            Node node = At("10", 0);
            selection.AddNodeToSelection(node);
            selection.SetSelectionType(SelectionType.Point);
            Assert.Empty(selection.selectedList);
            Assert.Equal(SelectionType.Point, selection.GetSelectionType());

            // The same mode again keeps what is picked.
            selection.AddNodeToSelection(node);
            selection.RefreshSelectionType();
            Assert.Single(selection.selectedList);
        }

        [Fact]
        public void SelectionIsDescribedByItsCommonKind()
        {
            SelectionController selection = new SelectionController();
            Assert.Equal("", selection.GetSelectedObjectsClassType());
            Assert.False(selection.SelectedAreAllNode());
            Assert.False(selection.SelectedAreAllElement());

            Node node1 = At("10", 0), node2 = At("20", 1), node3 = At("30", 2);
            Beam beam = Join(new Beam(), node1, node2);
            selection.AddElementToSelection(beam);
            Assert.Equal("Beam", selection.GetSelectedObjectsClassType());
            Assert.True(selection.SelectedAreAllBeam());
            Assert.True(selection.SelectedAreAllElement());
            Assert.False(selection.SelectedAreAllPiping());

            selection.AddElementToSelection(Join(new Rigid(), node2, node3));
            Assert.Equal("", selection.GetSelectedObjectsClassType());
            Assert.False(selection.SelectedAreAllBeam());
            Assert.True(selection.SelectedAreAllElement());

            selection.AddNodeToSelection(node3);
            Assert.False(selection.SelectedAreAllElement());
            selection.RemoveElementFromSelection(beam);
            selection.RemoveNodesFromSelection(new System.Collections.Generic.List<Node> { node3 });
            Assert.Equal("Rigid", selection.GetSelectedObjectsClassType());
        }
    }
}
