/*
 * Holds a rating-curve library, with its version, name, unit system and material groups, and reads
 * or writes it as JSON with Json.NET. LoadFromFile deserializes into a temporary instance and
 * copies its values in through Clone, while a missing file is instead created from the current
 * values.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    public class RatingCurveLibraryModel
    {
        private int _version;
        private string _name;
        private UNITSYSTEM _units;
        private List<MaterialGroup> _materials;

        /// <summary>
        /// Starts with an empty material list, so a new library, or a file without a Materials
        /// entry, has no null list.
        /// </summary>
        public RatingCurveLibraryModel()
        {
            _materials = new List<MaterialGroup>();
        }

        public int Version
        {
            get => _version;
            set => _version = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public UNITSYSTEM Units
        {
            get => _units;
            set => _units = value;
        }

        public List<MaterialGroup> Materials
        {
            get => _materials;
            set => _materials = value;
        }

        /// <summary>
        /// Copies the four properties by assignment, so the Materials list is shared with the
        /// source rather than copied, and edits to either show in both.
        /// </summary>
        public void Clone(RatingCurveLibraryModel aSource)
        {
            Version = aSource.Version;
            Name = aSource.Name;
            Units = aSource.Units;
            Materials = aSource.Materials;
        }

        public bool LoadFromFile(string aFilename)
        {
            if (File.Exists(aFilename))
            {
                try
                {
                    var loadedData =
            JsonConvert.DeserializeObject<RatingCurveLibraryModel>(File.ReadAllText(aFilename));
                    // Json.NET yields null for an empty file; Clone then throws and false is
                    // returned.
                    this.Clone(loadedData);
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            else
            {
                // A missing file is created from the current values, yet false still tells the
                // caller nothing was loaded.
                SaveToFile(aFilename);
                return false;
            }

        } //LoadFromFile

        public void SaveToFile(string aFilename)
        {
            // Every save stamps version 1, both in the file and on this instance.
            Version = 1;

            // Serialization and write errors are shown in a message, so the user knows the file
            // was not written.
            try
            {
                string text = JsonConvert.SerializeObject(this);
                File.WriteAllText(aFilename, text);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        } //SaveToFile
    }
}
