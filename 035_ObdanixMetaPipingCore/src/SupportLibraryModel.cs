using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Defines the properties of a Support Library. Clone, Save and Load
    /// methods are also defined.
    /// </summary>
    public class SupportLibraryModel
    {
        public SupportLibraryModel()
        {
            RotationalRestraints = new List<RotationalRestraintModel>();
            TranslationalRestraints = new List<TranslationalRestraintModel>();
            Snubbers = new List<SnubberModel>();
            VariableSpringHangerSeries = new List<VariableSpringHangerSerieModel>();
            ConstantSpringHangerSeries = new List<ConstantSpringHangerSerieModel>();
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
        /// List of rotational restraints
        /// </summary>
        public List<RotationalRestraintModel> RotationalRestraints { get; set; }
        /// <summary>
        /// List of translational restraints
        /// </summary>
        public List<TranslationalRestraintModel> TranslationalRestraints { get; set; }
        /// <summary>
        /// List of snubbers
        /// </summary>
        public List<SnubberModel> Snubbers { get; set; }
        /// <summary>
        /// List of Variable springhanger series
        /// </summary>
        public List<VariableSpringHangerSerieModel> VariableSpringHangerSeries { get; set; }
        /// <summary>
        /// List of Constant springhanger series
        /// </summary>
        public List<ConstantSpringHangerSerieModel> ConstantSpringHangerSeries { get; set; }

        /// <summary>
        /// Copy function. Copies all data from aSource
        /// </summary>
        /// <param name="aSource">Source for the copy</param>
        public void Clone(SupportLibraryModel aSource)
		{
            // Copies are shallow: the five support lists are shared with aSource, so changing an
            // item or a list affects both models.
            Version = aSource.Version;
            Name = aSource.Name;
            Units = aSource.Units;
            RotationalRestraints = aSource.RotationalRestraints;
            TranslationalRestraints = aSource.TranslationalRestraints;
            Snubbers = aSource.Snubbers;
            VariableSpringHangerSeries = aSource.VariableSpringHangerSeries;
            ConstantSpringHangerSeries = aSource.ConstantSpringHangerSeries;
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
                    // Newtonsoft.Json fills only the properties present in the file; lists missing
                    // from the JSON stay null, and Contains then throws when it reads them.
                    SupportLibraryModel lModel = JsonConvert.DeserializeObject<SupportLibraryModel>(System.IO.File.ReadAllText(aFilename));
                    Clone(lModel);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // When the file does not exist it is written from the current contents as a default,
            // and false still reports that no load took place.
            SaveToFile(aFilename);
            return false;
        }

        /// <summary>
        /// Saves self to file
        /// </summary>
        /// <param name="aFilename">Name of file on disk</param>
        public void SaveToFile(string aFilename)
        {
            // Saving always writes version 1 into the file, overwriting the value in memory as
            // well.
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
        /// Returns true when list with type aType contains objects
        /// </summary>
        /// <param name="aType">Type of list</param>
        public bool Contains(SupportType aType)
        {
            // Each list must be non-null here; a null list throws NullReferenceException rather
            // than counting as empty.
            switch(aType)
            {
                case SupportType.RotationalRestraint:
                {
                    return (RotationalRestraints.Count > 0);
                }
                case SupportType.Restraint:
                {
                    return (TranslationalRestraints.Count > 0);
                }
                case SupportType.Snubber:
                {
                    return (Snubbers.Count > 0);
                }
                case SupportType.VariableSupportSpringHanger:
                {
                    return (VariableSpringHangerSeries.Count > 0);
                }
                case SupportType.ConstantSupportHanger:
                {
                    return (ConstantSpringHangerSeries.Count > 0);
                }
            }
            // Support types without a case are reported as having no entries.
            return false;
        }
    }
}
