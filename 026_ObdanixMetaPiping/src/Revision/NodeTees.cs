/*
 * Holds tee data for a node: a name, a type given as free text, and seven numeric values, all set
 * and read through plain properties with no validation and no derived results.
 */
using System;

namespace Obdanix.MetaPiping.Revision
{
    /// <summary>
    /// Node's Tees Class
    /// </summary>
    public class NodeTees : NodeBased
    {
        string m_Name;
        /// <summary>
        /// Type is an unchecked string, so any text, or null, can be stored.
        /// </summary>
        string m_Type;
        double m_TN;
        double m_RP;
        double m_PD;
        double m_R2;
        double m_RX;
        /// <summary>
        /// No unit is applied or converted here; Angle is kept exactly as assigned.
        /// </summary>
        double m_Angle;
        double m_L1;

        public string Name
        {
            get => m_Name;
            set => m_Name = value;
        }
        public string Type
        {
            get => m_Type;
            set => m_Type = value;
        }
        public double TN
        {
            get => m_TN;
            set => m_TN = value;
        }
        public double RP
        {
            get => m_RP;
            set => m_RP = value;
        }
        public double PD
        {
            get => m_PD;
            set => m_PD = value;
        }
        public double R2
        {
            get => m_R2;
            set => m_R2 = value;
        }
        public double RX
        {
            get => m_RX;
            set => m_RX = value;
        }
        public double Angle
        {
            get => m_Angle;
            set => m_Angle = value;
        }
        public double L1
        {
            get => m_L1;
            set => m_L1 = value;
        }
    }
}
