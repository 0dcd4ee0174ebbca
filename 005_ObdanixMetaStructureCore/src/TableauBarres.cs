/*
 * XML model for the bar table: a declared bar count plus the list of Barre records that appear
 * under the table element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Tableau_barres")]
    public class TableauBarres
    {
        [XmlElement(ElementName = "Nombre_barres")]
        public int NombreBarres { get; set; }

        /// <summary>
        /// Each Barre child sits directly under Tableau_barres with no wrapper element;
        /// NombreBarres is read separately and nothing here ties it to the list's count.
        /// </summary>
        [XmlElement(ElementName = "Barre")]
        public List<Barre> Barre { get; set; }

        public TableauBarres()
        {
        }
    }
}
