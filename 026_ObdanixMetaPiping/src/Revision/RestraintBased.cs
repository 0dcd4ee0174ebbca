/*
 * Carries restraint data: a Restraint reference, a node name rather than a Node reference, a class
 * name, level and label, a position as three doubles, six values named KX to KRZ, plus stiffness
 * and force. Unlike the node classes, it does not derive from NodeBased, so its only link to a
 * node is the NodeName text. Every property is a plain get/set pair.
 */
using Obdanix.MetaPiping.Core;

namespace Obdanix.MetaPiping.Revision
{
    public class RestraintBased
    {
        Restraint m_Restraint;
        string m_NodeName;
        string m_ClassName;
        string m_Level;
        /// <summary>
        /// Position values default to 0 when never set.
        /// </summary>
        double m_X;
        double m_Y;
        double m_Z;
        string m_Label;
        /// <summary>
        /// These six, along with Stiffness and Force, are held as strings rather than numbers, so
        /// no parsing or range check happens here and the text is kept as assigned.
        /// </summary>
        string m_KX;
        string m_KY;
        string m_KZ;
        string m_KRX;
        string m_KRY;
        string m_KRZ;
        string m_Stiffness;
        string m_Force;

        public Restraint restraint
        {
            get => m_Restraint;
            set => m_Restraint = value;
        }
        public string NodeName
        {
            get => m_NodeName;
            set => m_NodeName = value;
        }
        public string ClassName
        {
            get => m_ClassName;
            set => m_ClassName = value;
        }
        public string Level
        {
            get => m_Level;
            set => m_Level = value;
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
        public string Label
        {
            get => m_Label;
            set => m_Label = value;
        }
        public string KX
        {
            get => m_KX;
            set => m_KX = value;
        }
        public string KY
        {
            get => m_KY;
            set => m_KY = value;
        }
        public string KZ
        {
            get => m_KZ;
            set => m_KZ = value;
        }
        public string KRX
        {
            get => m_KRX;
            set => m_KRX = value;
        }
        public string KRY
        {
            get => m_KRY;
            set => m_KRY = value;
        }
        public string KRZ
        {
            get => m_KRZ;
            set => m_KRZ = value;
        }
        public string Stiffness
        {
            get => m_Stiffness;
            set => m_Stiffness = value;
        }
        public string Force
        {
            get => m_Force;
            set => m_Force = value;
        }
    }
}
