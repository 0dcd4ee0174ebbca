/*
 * Keeps a name and two groups of three components for a node, Xx/Xy/Xz and Zx/Zy/Zz, next to the
 * node reference inherited from NodeBased.
 */
namespace Obdanix.MetaPiping.Revision
{
    /// <summary>
    /// Node's Local Coordinates Class
    /// </summary>
    public class NodeLocalCoordinates : NodeBased
    {
        string m_Name;
        /// <summary>
        /// Each component starts at 0 and is stored exactly as assigned; nothing here normalizes a
        /// group or relates the X group to the Z group.
        /// </summary>
        double m_Xx;
        double m_Xy;
        double m_Xz;
        double m_Zx;
        double m_Zy;
        double m_Zz;

        public string Name
        {
            get => m_Name;
            set => m_Name = value;
        }
        public double Xx
        {
            get => m_Xx;
            set => m_Xx = value;
        }
        public double Xy
        {
            get => m_Xy;
            set => m_Xy = value;
        }
        public double Xz
        {
            get => m_Xz;
            set => m_Xz = value;
        }
        public double Zx
        {
            get => m_Zx;
            set => m_Zx = value;
        }
        public double Zy
        {
            get => m_Zy;
            set => m_Zy = value;
        }
        public double Zz
        {
            get => m_Zz;
            set => m_Zz = value;
        }
    }
}
