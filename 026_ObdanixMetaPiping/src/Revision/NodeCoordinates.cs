/*
 * Stores a name and three coordinate values for a node, and takes the node reference from
 * NodeBased; each property is a plain get/set pair with no checks.
 */
namespace Obdanix.MetaPiping.Revision
{
    /// <summary>
    /// Node's Coordinates Class
    /// </summary>
    public class NodeCoordinates : NodeBased
    {
        string m_Name;
        /// <summary>
        /// Doubles start at 0, so a coordinate that was never set reads as 0, not as missing.
        /// </summary>
        double m_X;
        double m_Y;
        double m_Z;

        public string Name
        {
            get => m_Name;
            set => m_Name = value;
        }
        public double X
        {
            get => m_X;
            set => m_X = value;
        }
        public double Y
        {
            get => m_Y;
            set => m_Y = value;
        }
        public double Z
        {
            get => m_Z;
            set => m_Z = value;
        }
    }
}
