using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Model holding general material properties and a list of MaterialModel objects, which are Materials. This object
    /// will be read from or written to a JSON material file.
    /// </summary>
    public class MaterialLibraryModel
    {
        [JsonConstructor]
        public MaterialLibraryModel(string aStandard)
        {
            Standard = aStandard;
            Materials = new List<MaterialModel>();
        }

        /// <summary>
        /// A library holding one material, shown in the given units.
        /// </summary>
        public MaterialLibraryModel(MaterialModel aMaterial, UNITSYSTEM aUserUnits) : this(string.Empty)
        {
            Units = aUserUnits;
            RefTemperature = aMaterial.RefTemp;
            ThermalExpansionOption = aMaterial.ThermalExpansionOption;
            MaterialModel newModel = new MaterialModel("");
            newModel.Clone(aMaterial);
            Materials.Add(newModel);
        }

        /// <summary>
        /// A library holding one model material (stored in MKS), converted to the given units.
        /// </summary>
        public MaterialLibraryModel(Material aMaterial, UNITSYSTEM aUserUnits) : this(string.Empty)
        {
            Units = aUserUnits;
            Model unitModel = new Model();
            unitModel.Units = new Units(aUserUnits);
            MaterialModel newModel = new MaterialModel("");
            newModel.Clone(unitModel, aMaterial);
            RefTemperature = newModel.RefTemp;
            ThermalExpansionOption = newModel.ThermalExpansionOption;
            Materials.Add(newModel);
        }

        private string _FileName;

        /// <summary>
        /// Simple property, no need to write setter/getter functions and fields separately.
        /// </summary>
        public int Version { get; set; }
        public string Standard { get; set; }
        public MaterialLibraryType Target { get; set; }
        public UNITSYSTEM Units { get; set; }
        public double RefTemperature { get; set; }
        public int ThermalExpansionOption { get; set; }
        public List<MaterialModel> Materials { get; set; }

        /// <summary>
        /// @summary Load materials from a JSON material file.
        /// @param aFilename
        /// </summary>
        public bool LoadFromFile(String aFilename)
        {
            // A missing file is created from the current in-memory state and false is returned, so
            // the caller keeps its current materials and the next load finds a file.
            if (!File.Exists(aFilename))
            {
                SaveToFile(aFilename);
                return false;
            }
            // The name is recorded before parsing, so a later Save() writes to this file even when
            // the load fails.
            _FileName = aFilename;
            try
            {
                // Clone copies every field and rebuilds Materials from the file's list. If the
                // file holds no "Materials" key or is the JSON null literal, source or its list is
                // null and false is returned without changing the current materials.
                MaterialLibraryModel source = JsonConvert.DeserializeObject<MaterialLibraryModel>(File.ReadAllText(aFilename));
                if (source == null || source.Materials == null)
                    return false;
                Clone(source);
            }
            catch (Exception)
            {
                // If loading the JSON material file causes an error, still the material per default will be loaded.
                return false;
            }
            return true;
        }

        /// <summary>
        /// @summary Store materials into a JSON material file.
        /// @param aFilename
        /// </summary>
        public void SaveToFile(String aFilename)
        {
            _FileName = aFilename;

            // Every save stamps Version 1, whatever value was loaded or merged.
            Version = 1;

            try
            {
                // Serializes this whole object, including the list of materials. The private
                // _FileName is not written.
                String JSonString = JsonConvert.SerializeObject(this);
                // The old file is deleted before writing. If the write then fails, the error is
                // shown below and the file is gone.
                if (File.Exists(aFilename))
                {
                    File.Delete(aFilename);
                }
                if (!File.Exists(aFilename))
                {
                    File.WriteAllText(aFilename, JSonString);
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            return;
        }

        /// <summary>
        /// @summary Store materials into the JSON material file defined in LoadFromFile() or SaveToFile(), to write changed materials back to the file.
        /// </summary>
        public void Save()
        {
            // A library never loaded or saved has _FileName null, and null != "" is true, so
            // SaveToFile(null) is called. File.Exists(null) returns false and the write throws,
            // whose message the catch shows.
            if (_FileName != "")
                SaveToFile(_FileName);
            return;
        }

        /// <summary>
        /// @summary Clone a material library.
        /// @param source
        /// </summary>
        public void Clone(MaterialLibraryModel source)
        {
            Units = source.Units;
            RefTemperature = source.RefTemperature;
            // The current list is cleared before copying, so this replaces the materials and does
            // not append to them. Materials must not be null here.
            Materials.Clear();
            foreach (MaterialModel m in source.Materials)
            {
                // Each entry is a new MaterialModel filled through its own Clone, so later edits
                // to this library do not change the source's MaterialModel objects.
                MaterialModel newModel = new MaterialModel("");
                Materials.Add(newModel);
                newModel.Clone(m);
            }
            Version = source.Version;
            Standard = source.Standard;
            Target = source.Target;
            ThermalExpansionOption = source.ThermalExpansionOption;

            return;
        }

        /// <summary>
        /// @summary Merge two material databases.
        /// @param other
        /// </summary>
        public void Merge(MaterialLibraryModel other)
        {
            // Standard and RefTemperature are taken from the other library only when this one has
            // none; a RefTemperature of exactly 0.0 counts as unset.
            if (Standard == "")
                Standard = other.Standard;
            if (RefTemperature == 0.0)
                RefTemperature = other.RefTemperature;
            Version = Math.Max(Version, other.Version);
            // The thermal-expansion option is always taken from the other library, even when this
            // one already has one.
            ThermalExpansionOption = other.ThermalExpansionOption;
            foreach (MaterialModel mat in other.Materials)
            {
                MaterialModel newModel;
                // Materials equal to an existing entry are skipped, so merging the same library
                // twice adds nothing the second time.
                if (MaterialExists(mat))
                    continue;
                newModel = new MaterialModel("");
                newModel.Clone(mat);
                // Merged materials take this library's reference temperature, not the one they
                // carried in the other library.
                newModel.RefTemp = RefTemperature;
                Materials.Add(newModel);
            }
            return;
        }

        /// <summary>
        /// @summary Create a new material and add it to the material table.
        /// @return
        /// </summary>
        public MaterialModel AddMaterial()
        {
            MaterialModel newModel = new MaterialModel("");
            // A new material takes the library-wide reference temperature and thermal-expansion
            // option, matching what SetRefTemperature and SetThermalExpansionOption apply to all.
            newModel.RefTemp = RefTemperature;
            newModel.ThermalExpansionOption = ThermalExpansionOption;
            Materials.Add(newModel);
            return newModel;
        }

        /// <summary>
        /// @summary Delete the selected material from the material list.
        /// @param aMaterial
        /// </summary>
        public void DeleteMaterial(MaterialModel aMaterial)
        {
            Materials.Remove(aMaterial);
        }

        /// <summary>
        /// @summary Check, if a material name already exists.
        /// @param aMaterialDenomination
        /// @return
        /// </summary>
        public bool MaterialDenominationExists(string aMaterialDenomination)
        {
            bool res = false;
            foreach (MaterialModel mat in Materials)
            {
                if (mat.Denomination == aMaterialDenomination)
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// @summary Check, if a material description already exists.
        /// @param aMaterialDescription
        /// @return
        /// </summary>
        public bool MaterialDescriptionExists(string aMaterialDescription)
        {
            bool res = false;
            foreach (MaterialModel mat in Materials)
            {
                if (mat.Description == aMaterialDescription)
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// @summary Create a new name for a new material based on numeric material names:
        /// The new name is one above the highest numeric name, and at least "100".
        /// @return
        /// </summary>
        public string CreateNewMaterialName()
        {
            // Starting at 99 means the first name is "100" when no numeric names exist. For names
            // "5", "120" and "ABC" the result is "121". Names that are not numbers are ignored.
            int max1 = 99;
            int num;

            foreach (MaterialModel mat in Materials)
            {
                if (Int32.TryParse(mat.Denomination, out num))
                {
                    if (num > max1)
                    {
                        max1 = num;
                    }
                }
            }

            // If a name is Int32.MaxValue, max1 + 1 wraps to a negative value in the default
            // unchecked context.
            return (max1 + 1).ToString();
        }

        /// <summary>
        /// @summary Get the descriptions of all materials in the database.
        /// @return
        /// </summary>
        public List<String> GetAllMaterialDescriptions()
        {
            List<string> resMaterialList = new List<string>();
            foreach (MaterialModel mModel in Materials)
            {
                resMaterialList.Add(mModel.Description);
            }
            return resMaterialList;
        }

        /// <summary>
        /// @summary Returns the Description of the First Material within the Material Library
        /// @return
        /// </summary>
        public String GetDescriptionOfFirstMaterial()
        {
            String res;
            // An empty library returns "" rather than null.
            if (Materials.Count > 0)
                res = Materials[0].Description;
            else
                res = "";

            return res;
        }

        /// <summary>
        /// @summary Check, if an equal material already exists.
        /// @param aMaterial
        /// @return
        /// </summary>
        public bool MaterialExists(MaterialModel aMaterial)
        {
            bool res = false;
            foreach (MaterialModel mat in Materials)
            {
                // Equality is decided by MaterialModel.Equal with its second argument true, not by
                // reference.
                if (mat.Equal(aMaterial, true))
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// @summary Get a material by name.
        /// @param aMaterialName
        /// @return
        /// </summary>
        public MaterialModel GetMaterialByDenomination(String aMaterialName)
        {
            MaterialModel result;
            foreach (MaterialModel mModel in Materials)
            {
                if (mModel.Denomination == aMaterialName)
                {
                    result = mModel;
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// @summary Get a material by description.
        /// @param aMaterialDescription
        /// @return
        /// </summary>
        public MaterialModel GetMaterialByDescription(String aMaterialDescription)
        {
            MaterialModel result;
            foreach (MaterialModel mModel in Materials)
            {
                if (mModel.Description == aMaterialDescription)
                {
                    result = mModel;
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// @summary Get a non-regular material, that may be customized by user compared with original data from librarian .
        /// @param aMaterial
        /// @return
        /// </summary>
        public MaterialModel GetNonRegularMaterial(Material aMaterial)
        {
            // Library values are stored in the library's unit system and converted to MKS before
            // they are compared with aMaterial.
            Units unit = new Units(Units);
            foreach (MaterialModel mModel in Materials)
            {
                if (mModel.MaterialType != aMaterial.Type)
                {
                    continue;
                }

                // Only HDPE and RCCMRx materials can match. Every other type falls to default and
                // the loop moves on, so the result for them is null.
                switch (aMaterial.Type)
                {
                    case MaterialType.HDPE:
                        {
                            HDPEMaterial mat = (HDPEMaterial)aMaterial;
                            // HDPE needs the same spec, and the reference temperature and
                            // expansion coefficient within 1e-09 after conversion to MKS.
                            if (mModel.HDPE_Spec != mat.Spec ||
                                Obdanix.Helper.Compare.Equal(unit.ConvertTemperatureToMKS(mModel.RefTemp), mat.RefTemperature, 1e-09) == false ||
                                Obdanix.Helper.Compare.Equal(unit.ConvertToMKS(UNIT.ThermalExpansionCoefficient, mModel.HDPE_EX), mat.EX, 1e-09) == false)
                            {
                                continue;
                            }
                            else
                            {
                                return mModel;
                            }
                        }

                    // RCCMRx matches on spec alone.
                    case MaterialType.RCCMRx:
                        if (mModel.RCCMRx_Spec != ((RCCMRxMaterial)aMaterial).Spec)
                        {
                            continue;
                        }
                        else
                        {
                            return mModel;
                        }

                    default:
                        continue;
                }

            }
            return null;
        }

        /// <summary>
        /// @summary Set the reference temperature of the material library. Call
        ///          this function when the reference temperature was changed.
        /// @param aRefTemperature
        /// </summary>
        public void SetRefTemperature(double aRefTemperature)
        {
            // per default, the library's reference temperature is the same as the reference temperatures of each material.
            RefTemperature = aRefTemperature;
            // Every material's RefTemp is overwritten, including values set one by one earlier.
            foreach (MaterialModel mat in Materials)
            {
                mat.RefTemp = aRefTemperature;
            }
        }

        /// <summary>
        /// @summary Set the thermal expansion option of the material library. Call
        ///          this function when the thermal expansion option was changed.
        /// @param aThermalExpansionOption
        /// </summary>
        public void SetThermalExpansionOption(int aThermalExpansionOption)
        {
            ThermalExpansionOption = aThermalExpansionOption;
            if (Materials.Count > 0)
            {
                foreach (MaterialModel mat in Materials)
                {
                    // HDPE materials always get option 2, whatever value was passed. Only the
                    // other materials take aThermalExpansionOption.
                    if (mat.MaterialType == MaterialType.HDPE)
                    {
                        mat.ThermalExpansionOption = 2;
                        continue;
                    }
                    else
                    {
                        mat.ThermalExpansionOption = aThermalExpansionOption;
                    }
                }
            }
        }
        /// <summary>
        /// @summary Renames all the material and accordingly their denomination will have unique ID.
        /// @param startNumbering
        /// </summary>
        public void RenameMaterialsWithUnicID(int startNumbering)
        {
            // Numbering starts at startNumbering + 1. For startNumbering 100 and three materials,
            // the names become 101, 102 and 103 in list order, whatever names they had before.
            int i = 1;
            foreach (MaterialModel mat in Materials)
            {
                mat.Denomination = string.Format(Constants.EMPTY_STRING_FORMAT, startNumbering + i);
                i++;
            }
        }
    }
}
