/*
 * Attaches a named mass value and a free-text description to a node through the inherited node
 * property.
 */
namespace Obdanix.MetaPiping.Revision
{
    /// <summary>
    /// Node's Lumped Mass Class
    /// </summary>
    public class NodeLumpedMass : NodeBased
    {
        string m_Name;
        /// <summary>
        /// Defaults to 0 and accepts any value, including negatives, since the setter does no
        /// checking.
        /// </summary>
        double m_Mass;
        string m_Description;

        public string Name
        {
            get => m_Name;
            set => m_Name = value;
        }
        public double Mass
        {
            get => m_Mass;
            set => m_Mass = value;
        }
        public string Description
        {
            get => m_Description;
            set => m_Description = value;
        }
    }
}
