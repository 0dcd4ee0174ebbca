/*
 * Reads Tableau_noeuds: repeated Noeud children fill the list with no wrapper element, while
 * Nombre_noeuds is stored separately and never checked against the list count.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Tableau_noeuds")]
    public class TableauNoeuds
    {
        [XmlElement(ElementName = "Nombre_noeuds")]
        public int NombreNoeuds { get; set; }

        [XmlElement(ElementName = "Noeud")]
        public List<Noeud> Noeud { get; set; }
    }
}
