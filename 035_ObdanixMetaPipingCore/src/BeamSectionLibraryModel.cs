/*
 * Holds a library of beam sections, with a version and a unit system, and stores it as JSON.
 * LoadFromFile reads the file into a temporary instance and copies that into this one through
 * Clone, which fills Sections with the copies made by DeepClone. When the file is absent,
 * LoadFromFile writes the current state out instead. SaveToFile stamps Version with 1 before
 * serializing, so every saved file carries that value. The remaining methods scan Sections in list
 * order to propose a numeric name, list descriptions, find a section by description or test for a
 * near-equal section.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    public class BeamSectionLibraryModel
    {
        public BeamSectionLibraryModel()
        {
            // The list starts empty, so Clone and the lookup methods can run on a new instance
            // before anything is loaded.
            m_Sections = new List<BeamSection>();
        }

        private int m_Version;
        private UNITSYSTEM m_UserUnits;
        private List<BeamSection> m_Sections;

        public int Version
        {
            get
            {
                return m_Version;
            }
            set
            {
                m_Version = value;
            }
        }
        public UNITSYSTEM userUnits
        {
            get
            {
                return m_UserUnits;
            }
            set
            {
                m_UserUnits = value;
            }
        }
        public List<BeamSection> Sections
        {
            get
            {
                return m_Sections;
            }
            set
            {
                m_Sections = value;
            }
        }

        public bool LoadFromFile(string aFilename)
        {
            if (File.Exists(aFilename))
            {
                try
                {
                    // Any failure (malformed JSON, read error, an empty file) returns false.
                    BeamSectionLibraryModel lData = JsonConvert.DeserializeObject<BeamSectionLibraryModel>(File.ReadAllText(aFilename));
                    // Clone copies into this instance rather than replacing it, so references to
                    // it held elsewhere see the loaded library.
                    Clone(lData);
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            else
            {
                // A missing file is created from the current state, with Version set to 1 by
                // SaveToFile, and false is still returned, because nothing was read.
                SaveToFile(aFilename);
            }
            return false;
        }
        public void SaveToFile(string aFilename)
        {
            int nbVersion = 1;
            Version = nbVersion;
            // Any failure while writing is shown in a message; an existing file is kept until the new
            // content is fully written.
            try
            {
                string lData = JsonConvert.SerializeObject(this);
                // The content goes first to a sibling file named after the target with ".tmp"
                // appended.
                string lTempFilename = aFilename + ".tmp";
                File.WriteAllText(lTempFilename, lData);
                if (File.Exists(aFilename))
                {
                    // File.Replace puts the temporary file in place of the existing one; the null
                    // argument means no backup copy is kept.
                    File.Replace(lTempFilename, aFilename, null);
                }
                else
                {
                    // With no existing target, the temporary file is simply renamed into place.
                    File.Move(lTempFilename, aFilename);
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        public void Clone(BeamSectionLibraryModel source)
        {
            Version = source.Version;
            userUnits = source.userUnits;
            // Sections is cleared and refilled rather than reassigned, so this instance keeps the
            // same list object; if source is this instance, Clear empties the list before the loop
            // and the library ends up with no sections.
            Sections.Clear();
            foreach (BeamSection section in source.Sections)
            {
                BeamSection newSectionBeamSection = section.DeepClone();
                Sections.Add(newSectionBeamSection);
            }
        }

        public string CreateNewSectionName()
        {
            // Only names that parse as integers count, and the result is one past the largest of
            // them: names "3", "abc" and "10" give "11". An empty list, or one with no numeric
            // names, gives "1".
            int nbLastNumber = 0;
            foreach (BeamSection section in Sections)
            {
                int value;
                if (Int32.TryParse(section.Name, out value))
                {
                    if (value > nbLastNumber)
                    {
                        nbLastNumber = value;
                    }
                }
            }
            int newNumber = nbLastNumber + 1;
            return newNumber.ToString();
        }

        public List<string> GetAllSectionDescriptions()
        {
            List<string> sectionDescriptions = new List<string>();
            foreach (BeamSection section in Sections)
            {
                sectionDescriptions.Add(section.Description);
            }
            return sectionDescriptions;
        }

        public BeamSection GetSectionByDescription(string aDescription)
        {
            BeamSection recordBeamSection = null;
            foreach (BeamSection section in Sections)
            {
                // The first section with an equal description is returned, and null when none
                // matches; for duplicates, later entries are never reached.
                if (section.Description == aDescription)
                {
                    recordBeamSection = section;
                    break;
                }
            }
            return recordBeamSection;
        }

        public bool SectionExists(BeamSection aSection)
        {
            foreach (BeamSection lSection in Sections)
            {
                // Sections are compared through Equal with this tolerance, and the scan stops at
                // the first match.
                if (lSection.Equal(aSection, 0.000000001))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
