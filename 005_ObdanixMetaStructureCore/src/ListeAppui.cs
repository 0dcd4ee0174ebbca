/*
 * Describes one support as XmlSerializer reads it: a name, six Blocage flags and six Raideur
 * values, one for each axis code from DX to RZ. Each flag is read as raw text into a public string
 * property bound to its XML element. The bool property beside it reports whether that text equals
 * States.IdentifierValueState.BlockSymbol. The bool properties have only getters, so XmlSerializer
 * ignores them and writes back only the strings.
 */
using System.Xml.Serialization;

namespace Obdanix.MetaStructure.Core.XmlModel
{
    [XmlRoot(ElementName = "Liste_Appui")]
    public class ListeAppui
    {
        [XmlElement(ElementName = "Nom_appui")]
        public string NomAppui { get; set; }

        /// <summary>
        /// The flag is true only on an exact, case-sensitive ordinal match with BlockSymbol, so
        /// text with extra spaces or a different case reads as not blocked. A missing element
        /// leaves the string null.
        /// </summary>
        [XmlElement(ElementName = "BlocageDX")]
        public string _BlocageDX { get; set; }
        public bool BlocageDX
        {
            get
            {
                // The flag is recomputed on every read, so a later change to _BlocageDX shows up
                // at once in BlocageDX.
                return (_BlocageDX == States.IdentifierValueState.BlockSymbol);
            }
        }

        [XmlElement(ElementName = "BlocageDY")]
        public string _BlocageDY { get; set; }

        public bool BlocageDY
        {
            get
            {
                return (_BlocageDY == States.IdentifierValueState.BlockSymbol);
            }
        }

        [XmlElement(ElementName = "BlocageDZ")]
        public string _BlocageDZ { get; set; }

        public bool BlocageDZ
        {
            get
            {
                return (_BlocageDZ == States.IdentifierValueState.BlockSymbol);
            }
        }

        [XmlElement(ElementName = "BlocageRX")]
        public string _BlocageRX { get; set; }

        public bool BlocageRX
        {
            get
            {
                return (_BlocageRX == States.IdentifierValueState.BlockSymbol);
            }
        }

        [XmlElement(ElementName = "BlocageRY")]
        public string _BlocageRY { get; set; }

        public bool BlocageRY
        {
            get
            {
                return (_BlocageRY == States.IdentifierValueState.BlockSymbol);
            }
        }

        [XmlElement(ElementName = "BlocageRZ")]
        public string _BlocageRZ { get; set; }

        public bool BlocageRZ
        {
            get
            {
                return (_BlocageRZ == States.IdentifierValueState.BlockSymbol);
            }
        }

        /// <summary>
        /// Each Raideur value is stored as read, and nothing links it to the matching Blocage flag.
        /// A missing element leaves 0, and text is parsed with XmlConvert, so it needs a decimal
        /// point.
        /// </summary>
        [XmlElement(ElementName = "RaideurDX")]
        public double RaideurDX { get; set; }

        [XmlElement(ElementName = "RaideurDY")]
        public double RaideurDY { get; set; }

        [XmlElement(ElementName = "RaideurDZ")]
        public double RaideurDZ { get; set; }

        [XmlElement(ElementName = "RaideurRX")]
        public double RaideurRX { get; set; }

        [XmlElement(ElementName = "RaideurRY")]
        public double RaideurRY { get; set; }

        [XmlElement(ElementName = "RaideurRZ")]
        public double RaideurRZ { get; set; }

    }
}
