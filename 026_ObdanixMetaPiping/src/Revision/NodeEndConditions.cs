/*
 * Records end-condition data per node: a display brush, a name, a joint type as free text, and
 * three numeric values, with the node itself held by the inherited NodeBased property.
 */
using Obdanix.Helper;
using System.Windows.Media;

namespace Obdanix.MetaPiping.Revision
{
    public class NodeEndConditions : NodeBased
    {
        /// <summary>
        /// Keeps the reference it is given, so later changes to that brush object show through
        /// here.
        /// </summary>
        SolidColorBrush m_Brush;
        string m_Name;
        string m_JointType;
        double m_Mismatch;
        double m_FilletLength;
        double m_TMax;

        public SolidColorBrush Brush
        {
            get => m_Brush;
            set => m_Brush = value;
        }
        public string Name
        {
            get => m_Name;
            set => m_Name = value;
        }
        public string JointType
        {
            get => m_JointType;
            set => m_JointType = value;
        }
        public double Mismatch
        {
            get => m_Mismatch;
            set => m_Mismatch = value;
        }
        public double FilletLength
        {
            get => m_FilletLength;
            set => m_FilletLength = value;
        }
        public double TMax
        {
            get => m_TMax;
            set => m_TMax = value;
        }
    }
}
