/*
 * XML model for the combination table, holding only two integer counts: the number of combinations
 * and the number of combination columns.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Tableau_combinaisons")]
    public class TableauCombinaisons
    {
        [XmlElement(ElementName = "Nombre_combinaisons")]
        public int NombreCombinaisons { get; set; }

        /// <summary>
        /// Read independently of NombreCombinaisons; a missing element leaves it at 0.
        /// </summary>
        [XmlElement(ElementName = "Nombre_colonnes_combinaisons")]
        public int NombreColonnesCombinaisons { get; set; }

        public TableauCombinaisons()
        {
        }
    }
}
