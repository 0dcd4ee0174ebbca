/*
 * Holds catalog data for variable spring hangers. Each VariableSpringHangerModel extends
 * SupportBaseModel with a description, stiffness, hanger size, can size and mass, and
 * VariableSpringHangerSerieModel groups such hangers in a list under a minimum and maximum force.
 * Every member is a plain get/set over a field, with no validation or unit handling.
 */
using System.Collections.Generic;

namespace Obdanix.MetaPiping.Core
{
    public class VariableSpringHangerModel : SupportBaseModel
    {
        private string m_Description = "";
        private double m_Stiffness = 0;
        private double m_HangerSize = 0;
        private double m_CanSize = 0;
        private double m_Mass = 0;

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        } 

        public double Stiffness
        {
            get { return m_Stiffness; }
            set { m_Stiffness = value; }
        }

        public double HangerSize
        {
            get { return m_HangerSize; }
            set { m_HangerSize = value; }
        }

        public double CanSize
        {
            get { return m_CanSize; }
            set { m_CanSize = value; }
        }

        public double Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }
    }

    public class VariableSpringHangerSerieModel
    {
        /// <summary>
        /// Nothing here checks that MinForce stays below MaxForce or that the items fall inside
        /// this force range.
        /// </summary>
        private double m_MaxForce = 0;
        private double m_MinForce = 0;
        /// <summary>
        /// Starts as an empty list, but the Items setter can replace it with any list, including
        /// null.
        /// </summary>
        private List<VariableSpringHangerModel> m_Items = new List<VariableSpringHangerModel>();

        public double MaxForce
        {
            get { return m_MaxForce; }
            set { m_MaxForce = value; }
        }

        public double MinForce
        {
            get { return m_MinForce; }
            set { m_MinForce = value; }
        }

        public List<VariableSpringHangerModel> Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }
    }
}
