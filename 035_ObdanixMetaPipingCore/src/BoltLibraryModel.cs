/*
 * Holds a named bolt library, with a version and a unit system, that is read from and written to a
 * JSON file. The second constructor builds a one-bolt library by copying a bolt's name, diameter,
 * pitch and resistant area and converting them from MKS to the user's units. LoadFromFile
 * deserializes into a temporary instance and copies it over this one with Clone. When the file is
 * missing, LoadFromFile writes the current state out instead. SaveToFile sets Version to 1 and
 * writes straight to the target path.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    public class BoltLibraryModel
    {
        public BoltLibraryModel()
        {
            m_Bolts = new List<BoltModel>();
        }

        /// <summary>
        /// A library of the one given bolt (held in MKS), in the user's unit system.
        /// </summary>
        public BoltLibraryModel(Bolt aMKSBolt, UNITSYSTEM aUserUnits)
            : this()
        {
            Units = aUserUnits;
            // The four fields are copied as MKS values and then handed to ConvertFromMKS with the
            // same unit system that Units records above.
            var bolt = new BoltModel { Name = aMKSBolt.Name, Diameter = aMKSBolt.Diameter, Pitch = aMKSBolt.Pitch, ResistantArea = aMKSBolt.ResistantArea };
            bolt.ConvertFromMKS(aUserUnits);
            Bolts.Add(bolt);
        }

        private int m_Version;
        private string m_Name;
        private UNITSYSTEM m_Units;
        private List<BoltModel> m_Bolts;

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
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        public UNITSYSTEM Units
        {
            get
            {
                return m_Units;
            }
            set
            {
                m_Units = value;
            }
        }
        public List<BoltModel> Bolts
        {
            get
            {
                return m_Bolts;
            }
            set
            {
                m_Bolts = value;
            }
        }

        public void Clone(BoltLibraryModel aSource)
        {
            Version = aSource.Version;
            Name = aSource.Name;
            Units = aSource.Units;
            // The list itself is assigned, not copied, so this instance and aSource share one
            // Bolts list afterwards; a change made through either one shows in both.
            Bolts = aSource.Bolts;
        }

        /// <summary>
        /// True only when an existing file was read; a missing file is created from the current
        /// state and false is returned.
        /// </summary>
        public bool LoadFromFile(string aFilename)
        {
            if (File.Exists(aFilename))
            {
                try
                {
                    BoltLibraryModel lData = JsonConvert.DeserializeObject<BoltLibraryModel>(File.ReadAllText(aFilename));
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
                SaveToFile(aFilename);
            }
            return false;
        }

        public void SaveToFile(string aFilename)
        {
            int nbVersion = 1;
            // Every save stamps Version as 1, whatever value was loaded.
            Version = nbVersion;
            // Write errors are shown in a message, so a file missing afterwards does not go unnoticed.
            try
            {
                string lData = JsonConvert.SerializeObject(this);
                // The JSON is written directly to the target path, with no temporary file in
                // between.
                File.WriteAllText(aFilename, lData);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }
    }
}
