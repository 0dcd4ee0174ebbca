/*
 * Keeps per-name directory overrides for three kinds of library (specification, piping and
 * material) and stores them as JSON in specPreferences.json in the controller's current working
 * directory. LoadFromFile reads that file, or creates and writes an empty one when it is absent.
 * The controller is attached after loading because it is not part of the JSON. Add, Replace and
 * Clear change only memory, so SaveToFile must be called to keep changes. GetDirectory looks up
 * stored names first and otherwise falls back to the controller's default directory for that type.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Specification
{
    public partial class SpecificationPreferences
    {
        /// <summary>
        /// Supplies the working directory and the default library directories. Being private, it is
        /// not written to or read from the JSON, so it comes from the constructor or LoadFromFile.
        /// </summary>
        private SpecController _AttributeInstance;

        public Dictionary<string, string> specificationDirectories { get; set; }

        public Dictionary<string, string> pipingDatabaseDirectories { get; set; }

        public Dictionary<string, string> materialDatabaseDirectories { get; set; }

        /// <summary>
        /// Json.NET uses this constructor, so a dictionary missing from the file stays empty rather
        /// than null.
        /// </summary>
        public SpecificationPreferences()
        {
            specificationDirectories = new Dictionary<string, string>();
            pipingDatabaseDirectories = new Dictionary<string, string>();
            materialDatabaseDirectories = new Dictionary<string, string>();
        }

        public SpecificationPreferences(SpecController aSpecController) : this()
        {
            _AttributeInstance = aSpecController;
        }

        public static SpecificationPreferences LoadFromFile(SpecController aSpecController)
        {
            string _FileToLoad = System.IO.Path.Combine(aSpecController.currentWorkingDirectory, "specPreferences.json");

            if (File.Exists(_FileToLoad))
            {
                try
                {
                    string _FileContents = File.ReadAllText(_FileToLoad);

                    SpecificationPreferences _SpecController = JsonConvert.DeserializeObject<SpecificationPreferences>(_FileContents);

                    // Set after deserializing because the JSON never holds the controller; without
                    // it, SaveToFile and the GetDirectory fallbacks have no controller to use.
                    _SpecController._AttributeInstance = aSpecController;

                    // The shallow copy shares the same three dictionaries as the deserialized
                    // object.
                    return (SpecificationPreferences)_SpecController.MemberwiseClone();
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                var _SpecController = new SpecificationPreferences(aSpecController);
                _SpecController.SaveToFile();
                return _SpecController;
            }
        }

        public void SaveToFile()
        {
            // The path is built outside the try block, so a controller is required; an instance
            // made with the parameterless constructor has none.
            string _FileToSave = System.IO.Path.Combine(_AttributeInstance.currentWorkingDirectory, "specPreferences.json");

            try
            {
                // Only the three public dictionary properties are written; write errors are
                // swallowed, so the caller is never told that a save failed.
                string _FileContents = JsonConvert.SerializeObject(this);

                System.IO.File.WriteAllText(_FileToSave, _FileContents);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Empties all three maps in memory only; call SaveToFile to persist the change.
        /// </summary>
        public void Clear()
        {
            specificationDirectories.Clear();

            pipingDatabaseDirectories.Clear();

            materialDatabaseDirectories.Clear();
        }

        /// <summary>
        /// A name already present for that type makes Dictionary.Add throw; use Replace to
        /// overwrite. Types other than the three listed are ignored.
        /// </summary>
        public void Add(string aName, DatabaseType aType, string aDirectory)
        {
            switch (aType)
            {
                case DatabaseType.Specification:
                    specificationDirectories.Add(aName, aDirectory);
                    break;
                case DatabaseType.Piping:
                    pipingDatabaseDirectories.Add(aName, aDirectory);
                    break;
                case DatabaseType.Material:
                    materialDatabaseDirectories.Add(aName, aDirectory);
                    break;
            }
        }

        /// <summary>
        /// For example, with only "Steel" stored under Material, GetDirectory("Carbon", Material)
        /// returns the controller's GetMaterialLibrariesDirectory(). Types outside the three return
        /// an empty string.
        /// </summary>
        public string GetDirectory(string aName, DatabaseType aType)
        {
            switch (aType)
            {
                case DatabaseType.Specification:
                    if (specificationDirectories.ContainsKey(aName))
                    {
                        return specificationDirectories[aName];
                    }
                    else
                    {
                        return _AttributeInstance.GetSpecificationLibrariesDirectory();
                    }
                case DatabaseType.Piping:
                    if (pipingDatabaseDirectories.ContainsKey(aName))
                    {
                        return pipingDatabaseDirectories[aName];
                    }
                    else
                    {
                        return _AttributeInstance.GetPipingLibrariesDirectory();
                    }
                case DatabaseType.Material:
                    if (materialDatabaseDirectories.ContainsKey(aName))
                    {
                        return materialDatabaseDirectories[aName];
                    }
                    else
                    {
                        return _AttributeInstance.GetMaterialLibrariesDirectory();
                    }
                default:
                    return "";
            }
        }

        /// <summary>
        /// Checks only the map for the given type, so the same name can be stored under several
        /// types independently.
        /// </summary>
        public bool Exists(string aName, DatabaseType aType)
        {
            bool _Exists = false;

            switch (aType)
            {
                case DatabaseType.Specification:
                    _Exists = specificationDirectories.ContainsKey(aName);
                    break;
                case DatabaseType.Piping:
                    _Exists = pipingDatabaseDirectories.ContainsKey(aName);
                    break;
                case DatabaseType.Material:
                    _Exists = materialDatabaseDirectories.ContainsKey(aName);
                    break;
                default:
                    _Exists = false;
                    break;
            }

            return _Exists;
        }

        /// <summary>
        /// Overwrites an existing name and adds a missing one, so unlike Add it never fails on a
        /// duplicate; unmatched types change nothing.
        /// </summary>
        public void Replace(string aName, DatabaseType aType, string aDirectory)
        {
            switch (aType)
            {
                case DatabaseType.Specification:
                    if (Exists(aName, aType))
                    {
                        specificationDirectories[aName] = aDirectory;
                    }
                    else
                    {
                        specificationDirectories.Add(aName, aDirectory);
                    }

                    break;
                case DatabaseType.Piping:
                    if (Exists(aName, aType))
                    {
                        pipingDatabaseDirectories[aName] = aDirectory;
                    }
                    else
                    {
                        pipingDatabaseDirectories.Add(aName, aDirectory);
                    }

                    break;
                case DatabaseType.Material:
                    if (Exists(aName, aType))
                    {
                        materialDatabaseDirectories[aName] = aDirectory;
                    }
                    else
                    {
                        materialDatabaseDirectories.Add(aName, aDirectory);
                    }

                    break;
            }
        }   
    }
}
