/*
 * XML model for the load table; it reads only the declared load count, and any other child
 * elements are left unmapped.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Tableau_chargements")]
    public class TableauChargements
    {
        [XmlElement(ElementName = "Nombre_chargements")]
        public int NombreChargements { get; set; }

        public TableauChargements()
        {
        }
    }
}
