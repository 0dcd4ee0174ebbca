// Stands in for the devDept Eyeshot label and node namespaces that the program imports: a label is a text the viewport shows at a model point; nothing is drawn here.
using devDept.Geometry;

namespace devDept.Eyeshot.Labels
{
    public class ViewportLabel
    {
        public Point3D AnchorPoint { get; set; }
        public string Text { get; set; }

        public ViewportLabel(Point3D anchorPoint, string text)
        {
            AnchorPoint = anchorPoint;
            Text = text;
        }
    }
}

namespace devDept.Eyeshot.Nodes
{
    /// <summary>A node of the scene tree: an entity and the nodes under it.</summary>
    public class SceneNode
    {
        public devDept.Eyeshot.Entities.Entity Entity { get; set; }
        public System.Collections.Generic.List<SceneNode> Children { get; } = new System.Collections.Generic.List<SceneNode>();
    }
}
