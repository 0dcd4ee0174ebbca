using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Draw
{
    /// <summary>
    /// A node drawn as a coloured square of the given pixel size over the scene.
    /// </summary>
    public class ColoredNode
    {
        public Node node;
        public System.Drawing.Color color;
        public float pixelSize;

        public ColoredNode(Node aNode, System.Drawing.Color aColor, float aPixelSize)
        {
            node = aNode;
            color = aColor;
            pixelSize = aPixelSize;
        }
    }
}
