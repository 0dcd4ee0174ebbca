using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Obdanix.Wrappers;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Defines the properties of a Spectrum Library. Clone, Save and Load
    /// methods are also defined.
    /// </summary>
    public class SpectrumLibraryModel
    {
        public SpectrumLibraryModel()
        {
            Dampings = new List<SpectrumDamping>();
        }

        /// <summary>
        /// Version number of document type
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// Name of the library
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Units as used in Cadmatic
        /// </summary>
        public UNITSYSTEM Units { get; set; }
        /// <summary>
        /// Length of area to be occupied
        /// </summary>
        public double DX { get; set; }
        /// <summary>
        /// Width of area to be occupied
        /// </summary>
        public double DY { get; set; }
        /// <summary>
        /// Height of area to be occupied
        /// </summary>
        public double DZ { get; set; }

        /// <summary>
        /// Backing field so that setting Type can also push the value into every damping set.
        /// </summary>
        private SpectrumType _Type;
        /// <summary>
        /// How to attach three spectrum curve to piping
        /// </summary>
        public SpectrumType Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
                // Dampings must be assigned before Type is set, or this loop throws on a null
                // list; Clone and JSON loading depend on that order.
                foreach (SpectrumDamping lDamping in Dampings)
                {
                    lDamping.SetSpectrumType(value);
                }
            }
        }

        /// <summary>
        /// List of curves
        /// </summary>
        public List<SpectrumDamping> Dampings { get; set; }

        /// <summary>
        /// Copy function. Copies all data from aSource
        /// </summary>
        /// <param name="aSource">Source for the copy</param>
        public void Clone(SpectrumLibraryModel aSource)
		{
            Version = aSource.Version;
            Name = aSource.Name;
            Units = aSource.Units;
            DX = aSource.DX;
            DY = aSource.DY;
            DZ = aSource.DZ;
            // The list is shared rather than copied, so later edits to its dampings also show up
            // in aSource.
            Dampings = aSource.Dampings;
            // Type is assigned after Dampings so the setter passes the type to the damping sets
            // just copied.
            Type = aSource.Type;
		}

        /// <summary>
        /// Loads data from file, clone to self
        /// </summary>
        /// <param name="aFilename">Name of file on disk</param>
        /// <returns>True when succeeded</returns>
        public bool LoadFromFile(string aFilename)
        {
            if (System.IO.File.Exists(aFilename))
            {
                try
                {
                    // A file holding only "null" deserializes to null; Clone then throws and false
                    // is returned.
                    SpectrumLibraryModel lModel = JsonConvert.DeserializeObject<SpectrumLibraryModel>(System.IO.File.ReadAllText(aFilename));
                    Clone(lModel);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // A missing file is created from the current state, yet false is still returned
            // because nothing was loaded.
            SaveToFile(aFilename);
            return false;
        }

        /// <summary>
        /// Saves self to file
        /// </summary>
        /// <param name="aFilename">Name of file on disk</param>
        public void SaveToFile(string aFilename)
        {
            // The format version is stamped on every save, whatever value was loaded before.
            Version = 1;
            try
            {
                string lString = JsonConvert.SerializeObject(this);
                System.IO.File.WriteAllText(aFilename, lString);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Returns a suitable name for the type of curve in aType
        /// </summary>
        /// <param name="aType">Type of curve</param>
        public string SpectrumTypeToString(SpectrumType aType)
        {
            switch (aType)
            {
                case SpectrumType.X_Y_Z:
                    return AnnotationInterpreter.HiddenString(6920);
                case SpectrumType.X_YZ:
                    return AnnotationInterpreter.HiddenString(6924);
                case SpectrumType.Y_XZ:
                    return AnnotationInterpreter.HiddenString(6928);
                case SpectrumType.Z_XY:
                    return AnnotationInterpreter.HiddenString(6932);
                case SpectrumType.XYZ:
                    return AnnotationInterpreter.HiddenString(6936);
                default:
                    // Unknown values give an empty display name rather than an exception.
                    return "";
            }
        }
    }
}
