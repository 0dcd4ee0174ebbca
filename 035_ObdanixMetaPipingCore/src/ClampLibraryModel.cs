/*
 * Models a clamp library stored as JSON. ClampLibraryModel holds a version, a name, a pipe-library
 * name, a unit system, four level factors and a list of ClampSizeModel entries, each pairing a DN
 * label and a pipe diameter with its clamps. The second constructor builds a library with one size
 * and one clamp from an MKS clamp. It converts the clamp through its ConvertFromMKS and the pipe
 * diameter through Units, and it copies the level factors onto both the library and the clamp.
 * LoadFromFile and SaveToFile follow the pattern of the other library models: read into a
 * temporary instance and Clone it in, or create a missing file, with Version fixed at 1 on save.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// One pipe size in a clamp library: a DN label, an outside diameter and the clamps that fit
    /// that size.
    /// </summary>
    public class ClampSizeModel
    {
        public ClampSizeModel()
        {
            // The list starts empty so callers, such as the library constructor below, can add
            // clamps to it straight away.
            m_Clamps = new List<Clamp>();
        }

        private string m_DN;
        private double m_Diameter;
        private List<Clamp> m_Clamps;

        public string DN
        {
            get
            {
                return m_DN;
            }
            set
            {
                m_DN = value;
            }
        }
        public double Diameter
        {
            get
            {
                return m_Diameter;
            }
            set
            {
                m_Diameter = value;
            }
        }
        public List<Clamp> Clamps
        {
            get
            {
                return m_Clamps;
            }
            set
            {
                m_Clamps = value;
            }
        }
    }

    public class ClampLibraryModel
    {
        public ClampLibraryModel()
        {
            m_ClampSizes = new List<ClampSizeModel>();
        }

        /// <summary>
        /// A library of the one given clamp (held in MKS) on a pipe of the given outside diameter,
        /// in the user's unit system, with the clamp's level factors.
        /// </summary>
        public ClampLibraryModel(Clamp aMKSClamp, UNITSYSTEM aUserUnits, double aPipeMKSDiameter)
            : this()
        {
            // Units records the user's system, because the clamp values and the diameter below are
            // converted into it.
            Units = aUserUnits;
            // The level factors are copied unconverted, here on the library and again on the clamp
            // below.
            LevelBFactor = aMKSClamp.LevelBFactor;
            LevelCFactor = aMKSClamp.LevelCFactor;
            LevelDFactor = aMKSClamp.LevelDFactor;
            LevelTFactor = aMKSClamp.LevelTFactor;
            var clamp = new Clamp
            {
                Name = aMKSClamp.Name, Fa = aMKSClamp.Fa, Fam = aMKSClamp.Fam, Fbm = aMKSClamp.Fbm, Fb = aMKSClamp.Fb,
                LevelBFactor = aMKSClamp.LevelBFactor, LevelCFactor = aMKSClamp.LevelCFactor,
                LevelDFactor = aMKSClamp.LevelDFactor, LevelTFactor = aMKSClamp.LevelTFactor
            };
            // The name, Fa, Fam, Fbm, Fb and the level factors are set from the MKS clamp first,
            // then ConvertFromMKS is called with the user's unit system.
            clamp.ConvertFromMKS(aUserUnits);
            // A Units object for the user's system converts the MKS pipe diameter as a Diameter
            // quantity; DN is not set, so this size keeps a null DN.
            var size = new ClampSizeModel { Diameter = new Units(aUserUnits).ConvertFromMKS(UNIT.Diameter, aPipeMKSDiameter) };
            size.Clamps.Add(clamp);
            ClampSizes.Add(size);
        }

        private int m_Version;
        private string m_Name;
        private string m_PipeLibrary;
        private UNITSYSTEM m_Units;
        private List<ClampSizeModel> m_ClampSizes;
        private double m_LevelBFactor;
        private double m_LevelCFactor;
        private double m_LevelDFactor;
        private double m_LevelTFactor;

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
        public string PipeLibrary
        {
            get
            {
                return m_PipeLibrary;
            }
            set
            {
                m_PipeLibrary = value;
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
        public List<ClampSizeModel> ClampSizes
        {
            get
            {
                return m_ClampSizes;
            }
            set
            {
                m_ClampSizes = value;
            }
        }
        public double LevelBFactor
        {
            get
            {
                return m_LevelBFactor;
            }
            set
            {
                m_LevelBFactor = value;
            }
        }
        public double LevelCFactor
        {
            get
            {
                return m_LevelCFactor;
            }
            set
            {
                m_LevelCFactor = value;
            }
        }
        public double LevelDFactor
        {
            get
            {
                return m_LevelDFactor;
            }
            set
            {
                m_LevelDFactor = value;
            }
        }
        public double LevelTFactor
        {
            get
            {
                return m_LevelTFactor;
            }
            set
            {
                m_LevelTFactor = value;
            }
        }

        public void Clone(ClampLibraryModel aSource)
        {
            Version = aSource.Version;
            Name = aSource.Name;
            PipeLibrary = aSource.PipeLibrary;
            Units = aSource.Units;
            // ClampSizes is shared by reference with aSource, not copied, so edits to the sizes
            // through either instance show in both.
            ClampSizes = aSource.ClampSizes;
            LevelBFactor = aSource.LevelBFactor;
            LevelCFactor = aSource.LevelCFactor;
            LevelDFactor = aSource.LevelDFactor;
            LevelTFactor = aSource.LevelTFactor;
        }

        public bool LoadFromFile(string aFilename)
        {
            if (File.Exists(aFilename))
            {
                try
                {
                    ClampLibraryModel lData = JsonConvert.DeserializeObject<ClampLibraryModel>(File.ReadAllText(aFilename));
                    // Clone on a null result, as from an empty file or the JSON literal null,
                    // throws, and the catch below turns that into false.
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
                // A missing file is created from the current state, and false is returned, because
                // nothing was read.
                SaveToFile(aFilename);
            }
            return false;
        }

        public void SaveToFile(string aFilename)
        {
            int nbVersion = 1;
            Version = nbVersion;
            // Any write failure is shown in a message, so the user knows that nothing was saved.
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

        /// <summary>
        /// DN values are compared with ordinal, case-sensitive string equality; a null aDN matches
        /// a size whose DN is null, such as the one made by the constructor above.
        /// </summary>
        private bool ClampSizeExists(string aDN)
        {
            foreach (ClampSizeModel size in this.ClampSizes)
            {
                if (size.DN == aDN)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
