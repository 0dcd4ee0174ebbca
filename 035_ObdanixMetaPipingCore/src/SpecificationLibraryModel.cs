using Obdanix.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Specification Library Model
    /// </summary>
    public class SpecificationLibraryModel
    {
        public SpecificationLibraryModel()
        {
            pipes = new List<SpecificationPipe>();
            bends = new List<SpecificationBend>();
            reducers = new List<SpecificationReducer>();
            tees = new List<SpecificationTee>();
            flanges = new List<SpecificationFlange>();
            beams = new List<BeamSpecificationModel>();
        }

        private int version;
        private UNITSYSTEM units;
        private string description;
        private char code;
        private int edition;
        private double maxDesignTemperature;
        private double maxDesignPressure;
        private string materialLibrary;
        private string pipeLibrary;
        private List<SpecificationPipe> pipes;
        private List<SpecificationBend> bends;
        private List<SpecificationReducer> reducers;
        private List<SpecificationTee> tees;
        private List<SpecificationFlange> flanges;
        private List<BeamSpecificationModel> beams;

        /// <summary>
        /// .MPSL file version
        /// </summary>
        public int Version 
        { 
            get 
            { return version;}
            set
            { version = value; } 
        }

        /// <summary>
        /// Specification units
        /// </summary>
        public UNITSYSTEM Units
        {
            get
            { return units; }
            set
            { units = value; }
        }

        /// <summary>
        /// Specification description
        /// </summary>
        public string Description
        {
            get
            { return description; }
            set
            { description = value; }
        }

        /// <summary>
        /// Specification code
        /// </summary>
        public char Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// Specification edition
        /// </summary>
        public int Edition
        {
            get { return edition; }
            set { edition = value; }
        }

        /// <summary>
        /// Maximum design temperature for pipes [in Celsius]
        /// </summary>
        public double MaxDesignTemperature
        {
            get { return maxDesignTemperature; }
            set { maxDesignTemperature = value; }
        }

        /// <summary>
        /// Maximum design pressure for pipes [in MPa]
        /// </summary>
        public double MaxDesignPressure
        {
            get { return maxDesignPressure; }
            set { maxDesignPressure = value; }
        }

        /// <summary>
        /// Name of the material library used
        /// </summary>
        public string MaterialLibrary
        {
            get { return materialLibrary; }
            set { materialLibrary = value; }
        }

        /// <summary>
        /// Name of the piping library used
        /// </summary>
        public string PipeLibrary
        {
            get { return pipeLibrary; }
            set { pipeLibrary = value; }
        }

        /// <summary>
        /// Pipe sizes defined in this specification
        /// </summary>
        public List<SpecificationPipe> Pipes
        {
            get { return pipes; }
            set { pipes = value; }
        }

        /// <summary>
        /// Bend sizes defined in this specification
        /// </summary>
        public List<SpecificationBend> Bends
        {
            get { return bends; }
            set { bends = value; }
        }

        /// <summary>
        /// Reducer sizes defined in this specification
        /// </summary>
        public List<SpecificationReducer> Reducers
        {
            get { return reducers; }
            set { reducers = value; }
        }

        /// <summary>
        /// Tee sizes defined in this specification
        /// </summary>
        public List<SpecificationTee> Tees
        {
            get { return tees; }
            set { tees = value; }
        }

        /// <summary>
        /// Flange sizes defined in this specification
        /// </summary>
        public List<SpecificationFlange> Flanges
        {
            get { return flanges; }
            set { flanges = value; }
        }

        /// <summary>
        /// Beam sections defined in this specification
        /// </summary>
        public List<BeamSpecificationModel> Beams
        {
            get { return beams; }
            set { beams = value; }
        }

        /// <summary>
        /// Copies the contents of another spec. lib. into this one
        /// </summary>
        /// <param name="source">Object used to be cloned</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(SpecificationLibraryModel source)
        {
            // The copy runs only when PrepareIssuer(1832) returns true; otherwise this object is
            // left unchanged. All six lists on both objects must be non-null.
            if (AnnotationInterpreter.PrepareIssuer(1832))
            {
                Version = source.Version;

                this.Units = source.Units;

                Description = source.Description;

                Code = source.Code;
                Edition = source.Edition;

                MaxDesignTemperature = source.MaxDesignTemperature;

                MaxDesignPressure = source.MaxDesignPressure;

                MaterialLibrary = source.MaterialLibrary;

                PipeLibrary = source.PipeLibrary;

                // Each list is cleared and refilled with new objects cloned from the source. After
                // this, changes to this library's items do not reach the source items.
                Pipes.Clear();
                foreach (SpecificationPipe Pipe in source.Pipes)
                {
                    SpecificationPipe NewPipe = new SpecificationPipe();
                    NewPipe.Clone(Pipe);
                    Pipes.Add(NewPipe);
                }

                Bends.Clear();
                foreach (SpecificationBend Bend in source.Bends)
                {
                    SpecificationBend NewBend = new SpecificationBend();
                    NewBend.Clone(Bend);
                    Bends.Add(NewBend);
                }

                Reducers.Clear();
                foreach (SpecificationReducer Reducer in source.Reducers)
                {
                    SpecificationReducer NewReducer = new SpecificationReducer();
                    NewReducer.Clone(Reducer);
                    Reducers.Add(NewReducer);
                }

                Tees.Clear();
                foreach (SpecificationTee Tee in source.Tees)
                {
                    SpecificationTee NewTee = new SpecificationTee();
                    NewTee.Clone(Tee);
                    Tees.Add(NewTee);
                }

                Flanges.Clear();
                foreach (SpecificationFlange Flange in source.Flanges)
                {
                    SpecificationFlange NewFlange = new SpecificationFlange();
                    NewFlange.Clone(Flange);
                    Flanges.Add(NewFlange);
                }

                Beams.Clear();
                foreach (BeamSpecificationModel Beam in source.Beams)
                {
                    BeamSpecificationModel NewBeam = new BeamSpecificationModel();
                    NewBeam.Clone(Beam);
                    Beams.Add(NewBeam);
                }
            }
        }

        /// <summary>
        /// Checks whether two spec. libs are equal
        /// </summary>
        /// <param name="other">The spec. lib. to be compared</param>
        /// <returns>true if equal</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equal(SpecificationLibraryModel other)
        {
            if (other == null)
            {
                return false;
            }

            // Version is not part of the comparison, so libraries that differ only in file version
            // are equal.
            if ((this.Units != other.Units) || (Description != other.Description) || (Code != other.Code) || (Edition != other.Edition))
            {
                return false;
            }

            if ((MaxDesignTemperature != other.MaxDesignTemperature) || (MaxDesignPressure != other.MaxDesignPressure) || (MaterialLibrary != other.MaterialLibrary) || (PipeLibrary != other.PipeLibrary))
            {
                return false;
            }

            // Equal counts are checked first, so the index-based loops below never run past the
            // end of the other list.
            if ((Pipes.Count != other.Pipes.Count) || (Bends.Count != other.Bends.Count) || (Reducers.Count != other.Reducers.Count) || (Tees.Count != other.Tees.Count) || (Flanges.Count != other.Flanges.Count) || (Beams.Count != other.Beams.Count))
            {
                return false;
            }

            bool Result = true;
            int i = 0;

            // Items are compared pairwise by position, so the same items in a different order make
            // the libraries unequal. Pipes are compared without their connections.
            foreach (SpecificationPipe Pipe in Pipes)
            {
                if (!Pipe.Equal(other.Pipes[i], false))
                {
                    Result = false; break;
                }

                i++;
            }

            // Each later list is compared only while every earlier one has matched.
            if (Result)
            {
                i = 0;
                foreach (SpecificationBend Bend in Bends)
                {
                    if (!Bend.Equal(other.Bends[i]))
                    {
                        Result = false; break;
                    }

                    i++;
                }
            }

            if (Result)
            {
                i = 0;
                foreach (SpecificationReducer Reducer in Reducers)
                {
                    if (!Reducer.Equal(other.Reducers[i]))
                    {
                        Result = false; break;
                    }

                    i++;
                }
            }

            if (Result)
            {
                i = 0;
                foreach (SpecificationTee Tee in Tees)
                {
                    if (!Tee.Equal(other.Tees[i]))
                    {
                        Result = false; break;
                    }

                    i++;
                }
            }

            if (Result)
            {
                i = 0;
                foreach (SpecificationFlange Flange in Flanges)
                {
                    if (!Flange.Equal(other.Flanges[i]))
                    {
                        Result = false; break;
                    }

                    i++;
                }
            }

            if (Result)
            {
                i = 0;
                foreach (BeamSpecificationModel Beam in Beams)
                {
                    if (!Beam.Equal(other.Beams[i]))
                    {
                        Result = false; break;
                    }

                    i++;
                }
            }

            return Result;
        }

        /// <summary>
        /// Merges another spec into this library
        /// </summary>
        /// <param name="other">Spec to be merged</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Merge(SpecificationLibraryModel other)
        {
            // Merge does nothing when PrepareIssuer(1836) is true, which is the opposite sense of
            // the check in Clone.
            if (AnnotationInterpreter.PrepareIssuer(1836))
            {
                return;
            }

            // The merged library keeps the higher file version of the two.
            Version = Math.Max(Version, other.Version);

            // Only an empty string is replaced. A null library name is kept as null, and a
            // non-empty name here wins over the other library's name.
            if (PipeLibrary == "")
            {
                PipeLibrary = other.PipeLibrary;
            }

            if (MaterialLibrary == "")
            {
                MaterialLibrary = other.MaterialLibrary;
            }

            // Pipes, bends, reducers, tees and flanges go through the Add methods, so items
            // already equal to an existing one are skipped.
            foreach (SpecificationPipe Pipe in other.Pipes)
            {
                AddPipe(Pipe);
            }

            foreach (SpecificationBend Bend in other.Bends)
            {
                AddBend(Bend);
            }

            foreach (SpecificationReducer Reducer in other.Reducers)
            {
                AddReducer(Reducer);
            }

            foreach (SpecificationTee Tee in other.Tees)
            {
                AddTee(Tee);
            }

            foreach (SpecificationFlange Flange in other.Flanges)
            {
                AddFlange(Flange);
            }

            // Beams are always appended with no equality check, so merging the same library twice
            // duplicates every beam.
            foreach (BeamSpecificationModel Beam in other.Beams)
            {
                AddBeam(Beam);
            }
        }

        /// <summary>
        /// Add pipe specification to library. Adds only if is not already defined.
        /// </summary>
        /// <param name="aPipe">The pipe to be added</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPipe(SpecificationPipe aPipe)
        {
            // The duplicate check compares pipes without their connections, so two pipes that
            // differ only in connection count as the same and the second is not added.
            if (PipeExists(aPipe, false) == "")
            {
                SpecificationPipe NewPipe = new SpecificationPipe();

                NewPipe.Clone(aPipe);

                Pipes.Add(NewPipe);
            }
        }
        
        /// <summary>
        /// Add bend specification to library. Adds only if is not already defined.
        /// </summary>
        /// <param name="aBend">The bend to be added</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBend(SpecificationBend aBend)
        {
            if (BendExists(aBend) == "") 
            {
                SpecificationBend NewBend = new SpecificationBend();

                NewBend.Clone(aBend);

                Bends.Add(NewBend);
            }
        }

        /// <summary>
        /// Add reducer specification to library. Adds only if is not already defined.
        /// </summary>
        /// <param name="aReducer">The reducer to be added</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddReducer(SpecificationReducer aReducer)
        {
            if (ReducerExists(aReducer) == "")
            {
                SpecificationReducer NewReducer = new SpecificationReducer();

                NewReducer.Clone(aReducer);

                Reducers.Add(NewReducer);
            }
        }

        /// <summary>
        /// Add tee specification to library. Adds only if is not already defined.
        /// </summary>
        /// <param name="aTee">The tee to be added</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddTee(SpecificationTee aTee)
        {
            if (TeeExists(aTee) == "")
            {
                SpecificationTee NewTee = new SpecificationTee();

                NewTee.Clone(aTee);

                Tees.Add(NewTee);
            }
        }

        /// <summary>
        /// Add flange specification to library. Adds only if is not already defined.
        /// </summary>
        /// <param name="aFlange">The flange to be added</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFlange(SpecificationFlange aFlange)
        {
            if (FlangeExists(aFlange) == "")
            {
                SpecificationFlange NewFlange = new SpecificationFlange();

                NewFlange.Clone(aFlange);

                Flanges.Add(NewFlange);
            }
        }

        /// <summary>
        /// Add beam specification to library.
        /// </summary>
        /// <param name="aBeam">The beam to be added</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBeam(BeamSpecificationModel aBeam)
        {
            // Unlike the other Add methods, a beam is added even when an equal beam already
            // exists.
            BeamSpecificationModel NewBeam = new BeamSpecificationModel();

            NewBeam.Clone(aBeam);

            Beams.Add(NewBeam);
        }

        /// <summary>
        /// Loads spec. lib. form file
        /// </summary>
        /// <param name="aFilename">Filename to be loaded</param>
        /// <returns>true is succeeded</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadFromFile(string aFilename)
        {
            // A missing file is not an error to the caller here. The current contents are written
            // to that path, and the method returns false.
            if (File.Exists(aFilename))
            {
                try
                {
                    SpecificationLibraryModel newSpecificationLibrary = Newtonsoft.Json.JsonConvert.DeserializeObject<SpecificationLibraryModel>(File.ReadAllText(aFilename));
                    Clone(newSpecificationLibrary);
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }

            SaveToFile(aFilename);

            return false;
        }


        /// <summary>
        /// Exports to file
        /// </summary>
        /// <param name="aFilename">Name of the json file</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToFile(string aFilename)
        {
            // Every save stamps the version as 1 before serializing, whatever was loaded or
            // merged.
            Version = 1;

            try
            {
                string json = Newtonsoft.Json.JsonConvert.SerializeObject(this);
                File.WriteAllText(aFilename, json);
            }
            catch (Exception e) { System.Windows.MessageBox.Show(e.Message); }
        }
        
        /// <summary>
        /// Determines whether specification with same dn is defined
        /// </summary>
        /// <param name="aDN">The dn to be queried</param>
        /// <returns>true if exists</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeDNExists(string aDN)
        {
            bool Result = false;

            foreach (SpecificationPipe Pipe in Pipes)
            {
                if (Pipe.DN == aDN)
                {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Determines whether material with same name is being used
        /// </summary>
        /// <param name="aMaterialDenomination">The name of the material to be queried</param>
        /// <returns>true if used</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MaterialIsUsed(string aMaterialDenomination)
        {
            bool Result = false;

            foreach (SpecificationPipe Pipe in Pipes)
            {
                if (Pipe.Material == aMaterialDenomination)
                {
                    Result = true;
                    break;
                }
            }

            if (!Result)
            {
                foreach (BeamSpecificationModel Beam in Beams)
                {
                    if (Beam.MaterialName == aMaterialDenomination)
                    {
                        Result = true;
                        break;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Determines whether specification with same beam section description is defined
        /// </summary>
        /// <param name="aBeamSectionDescription">The beam section descripttion to be queried</param>
        /// <returns>true if exists</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool BeamSectionIsUsed(string aBeamSectionDescription)
        {
            bool Result = false;

            foreach (BeamSpecificationModel Beam in Beams)
            {
                if (Beam.SectionName == aBeamSectionDescription)
                {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Addes a specification pipe with given name (dn)
        /// </summary>
        /// <param name="aDN">The dn (name) of the pipe</param>
        /// <returns>The pipe added</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationPipe AddPipe(string aDN)
        {
            // The new pipe is appended with only its DN set, and no check is made for an existing
            // pipe with the same DN.
            SpecificationPipe Result = new SpecificationPipe();

            Result.DN = aDN;
            
            Pipes.Add(Result);

            return Result;
        }

        /// <summary>
        /// Gets a pipe by name
        /// </summary>
        /// <param name="aDN">Name of the pipe</param>
        /// <returns>Pipe</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationPipe GetPipeByName(string aDN)
        {
            SpecificationPipe Result = null;

            foreach (SpecificationPipe Pipe in Pipes)
            {
                if (Pipe.DN == aDN)
                {
                    Result = Pipe;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets a bend by name
        /// </summary>
        /// <param name="aDN">Name of the bend</param>
        /// <returns>Bend </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationBend GetBendByName(string aDN)
        {
            SpecificationBend Result = null;

            foreach (SpecificationBend Bend in Bends)
            {
                if (Bend.DN == aDN)
                {
                    Result = Bend;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets a reducer by name
        /// </summary>
        /// <param name="aDN">Name of the reducer</param>
        /// <returns>The reducer sought </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationReducer GetReducerByName(string aDN)
        {
            SpecificationReducer Result = null;

            foreach (SpecificationReducer Reducer in Reducers)
            {
                if (Reducer.DN == aDN)
                {
                    Result = Reducer;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets a tee by name
        /// </summary>
        /// <param name="aDN">Name of the tee</param>
        /// <returns>Tee </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationTee GetTeeByName(string aDN)
        {
            SpecificationTee Result = null;

            foreach (SpecificationTee Tee in Tees)
            {
                if (Tee.DN == aDN)
                {
                    Result = Tee;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets a flange by name
        /// </summary>
        /// <param name="aDN">Name of the flange</param>
        /// <returns>Flange</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationFlange GetFlangeByName(string aDN)
        {
            SpecificationFlange Result = null;

            foreach (SpecificationFlange Flange in Flanges)
            {
                if (Flange.DN == aDN)
                {
                    Result = Flange;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets a pipe specification by ID
        /// </summary>
        /// <param name="aID">The ID of the pipe specification sought</param>
        /// <returns>The pipe found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationPipe GetPipeByID(string aID)
        {
            SpecificationPipe Result = null;

            foreach (SpecificationPipe Pipe in Pipes)
            {
                if (Pipe.ID == aID)
                {
                    Result = Pipe;

                    break;
                }
            }

            return Result;
        }
        
        /// <summary>
        /// Gets a pipe by section specification and material
        /// </summary>
        /// <param name="aSection">The pipe section</param>
        /// <param name="aMaterial">The material</param>
        /// <returns>Specification pipe found </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationPipe GetPipeBySectionAndMaterial(PipeSection aSection, Material aMaterial)
        {
            SpecificationPipe Result = null;

            // The material's Description is used when it is set, otherwise its Name, to match the
            // material text stored on the spec pipe.
            string materialName = string.IsNullOrEmpty(aMaterial.Description) ? aMaterial.Name : aMaterial.Description;

            foreach (SpecificationPipe Pipe in Pipes)
            {
                // The part of the pipe ID before the first dot is treated as the section name; an
                // ID with no dot is used whole. For example, "ABC.2" gives "ABC".
                int dotPosition = Pipe.ID.IndexOf('.');

                string fileSectionName = dotPosition != -1 ? Pipe.ID.Substring(0, dotPosition) : Pipe.ID;

                if (fileSectionName == aSection.Name && Pipe.Material == materialName)
                {
                    Result = Pipe;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets the spec. pipe of specified section and first spec. material that belongs to specified type, case syntetic (has achieved the end of the search. Eg: search Std Steel, might be Aust Steel found)
        /// </summary>
        /// <param name="aSection">The pipe section</param>
        /// <param name="aMaterialType">The material type</param>
        /// <param name="aMaterialLibrary">The material library</param>
        /// <returns>Specification pipe found </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationPipe GetFirstPipeBySectionAndMaterialType(PipeSection aSection, MaterialType aMaterialType, MaterialLibraryModel aMaterialLibrary)
        {
            SpecificationPipe Result = null;

            foreach (SpecificationPipe Pipe in Pipes)
            {
                MaterialModel Material = aMaterialLibrary.GetMaterialByDescription(Pipe.Material);

                int dotPosition = Pipe.ID.IndexOf('.');

                string fileSectionName = dotPosition != -1 ? Pipe.ID.Substring(0, dotPosition) : Pipe.ID;

                // A pipe whose material is not found in the material library matches any material
                // type, so it can be chosen before a pipe of the right class.
                if (fileSectionName == aSection.Name && (Material == null || ModelHelper.AreMaterialTypesFromSameClassType(Material.MaterialType, aMaterialType)))
                {
                    Result = Pipe;

                    break;
                }
            }

            // When no pipe of a matching material class exists, the first pipe with the same
            // section is returned whatever its material is.
            if (Result == null)
            {
                foreach (SpecificationPipe Pipe in Pipes)
                {
                    int dotPosition = Pipe.ID.IndexOf('.');

                    string fileSectionName = dotPosition != -1 ? Pipe.ID.Substring(0, dotPosition) : Pipe.ID;

                    if (fileSectionName == aSection.Name)
                    {
                        Result = Pipe;

                        break;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets a beam section by section specification and material
        /// </summary>
        /// <param name="aSection">The beam section</param>
        /// <param name="aMaterial">The material</param>
        /// <returns>Beam specification found </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BeamSpecificationModel GetBeamBySectionAndMaterial(BeamSection aSection, Material aMaterial)
        {
            BeamSpecificationModel Result = null;

            string materialName = string.IsNullOrEmpty(aMaterial.Description) ? aMaterial.Name : aMaterial.Description;

            foreach (BeamSpecificationModel Beam in Beams)
            {
                if (Beam.SectionName == aSection.Description && Beam.MaterialName == materialName)
                {
                    Result = Beam;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets a specification pipe eqaul to given
        /// </summary>
        /// <param name="aModel">The BIM model which the given piping belongs and can reach contents of libraries</param>
        /// <param name="aPiping">The given piping</param>
        /// <returns>Specification pipe found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationPipe GetPipeByPiping(Model aModel, Piping aPiping)
        {
            SpecificationPipe Result = null;

            // A temporary spec pipe is built from the model piping so the match can use the same
            // Equal rule as elsewhere, with connections ignored.
            SpecificationPipe NewPipe = new SpecificationPipe();

            NewPipe.Clone(aModel, aPiping);

            foreach (SpecificationPipe PipeSpec in Pipes)
            {
                if (PipeSpec.Equal(NewPipe, false))
                {
                    Result = PipeSpec;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Determines whether ID is defined
        /// </summary>
        /// <param name="aId">The ID to be queried</param>
        /// <returns>true if exists</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IdExists(string aId)
        {
            bool Result = false;

            foreach (SpecificationPipe Pipe in Pipes)
                if (Pipe.ID == aId)
                {
                    Result = true;
                    break;
                }

            return Result;
        }

        /// <summary>
        /// Gets next available ID to be written in
        /// </summary>
        /// <returns>ID</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetNextID()
        {
            // The search starts from the pipe count, so IDs that are not numeric still push the
            // next ID past the number of pipes. For example, IDs "3", "7.1" and "x" give count 3
            // and max 7.1, floor 7, and the next ID is "8".
            float lastId = Pipes.Count;

            foreach (SpecificationPipe Pipe in Pipes)
            {
                // Only IDs that parse as float take part, and a fractional ID such as "7.1" is
                // floored afterwards. This way the next ID is always a whole number above every
                // numeric ID.
                if (float.TryParse(Pipe.ID, out float aux) && aux > lastId)
                {
                    lastId = aux;
                }
            }

            double Result = Math.Floor(lastId) + 1;

            return Result.ToString();
        }

        /// <summary>
        /// Gets a universal pipe ID
        /// </summary>
        /// <param name="aCandidateId">Chosen ID</param>
        /// <returns>ID used</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetUnicID(string aCandidateId)
        {
            string ID = null;

            // When PrepareIssuer(1840) is true, no ID is produced and null is returned. Callers
            // such as DuplicatePipe then assign null as the ID.
            if (AnnotationInterpreter.PrepareIssuer(1840))
            {
                return ID;
            }

            // An empty candidate, or one that does not parse as a number, falls back to GetNextID.
            // That result is still passed back through GetUnicID, so it is checked for a clash
            // too.
            if (aCandidateId == "")
            {
                ID = GetUnicID(GetNextID());
            }
            else if (!IdExists(aCandidateId))
            {
                ID = aCandidateId;
            }
            else if (!float.TryParse(aCandidateId, out float numAux))
            {
                ID = GetUnicID(GetNextID());
            }
            else
            {
                // When the candidate's text is longer than the float's own text, a prefix from
                // HiddenString(68) is kept in front. For example, "007" parses to 7 and "7" is
                // shorter, so the prefix is used; for "7" no prefix is added.
                string prefix = (aCandidateId.Length <= numAux.ToString().Length) ? "" : Obdanix.Wrappers.AnnotationInterpreter.HiddenString(68);

                // Adds 0.1 to the number and formats it with HiddenString(652), then recurses. If
                // that result also exists, the step repeats until a free ID turns up, so each pass
                // moves the number up by 0.1.
                ID = GetUnicID(prefix + string.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(652), numAux + 0.1f));
            }

            return ID;
        }

        /// <summary>
        /// Determines whether specification pipe is already defined
        /// </summary>
        /// <param name="aPipe">The pipe to be queried</param>
        /// <param name="checkConnection">Whether connections are compared too</param>
        /// <returns>ID of the specification pipe if is, "" if isn't</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string PipeExists(SpecificationPipe aPipe, bool checkConnection = false)
        {
            // An empty return means "not found", so a stored pipe whose ID is "" looks the same as
            // no match.
            string Result = "";

            foreach (SpecificationPipe Pipe in Pipes)
            {
                if (Pipe.Equal(aPipe, checkConnection))
                {
                    Result = Pipe.ID;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Determines whether specification bend is already defined
        /// </summary>
        /// <param name="aBend">The bend to be queried</param>
        /// <returns>Name of specification bend if is, "" if isn't</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string BendExists(SpecificationBend aBend)
        {
            // The DN of the first equal bend is returned. A matching bend with an empty DN cannot
            // be told apart from no match.
            string Result = "";

            foreach (SpecificationBend Bend in Bends)
                if (Bend.Equal(aBend))
                {
                    Result = Bend.DN;
                    break;
                }

            return Result;
        }

        /// <summary>
        /// Determines whether specification reducer is already defined
        /// </summary>
        /// <param name="aReducer">The reducer to be queried</param>
        /// <returns>Name of specification reducer if is, "" if isn't</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReducerExists(SpecificationReducer aReducer)
        {
            string Result = "";

            foreach (SpecificationReducer Reducer in Reducers)
                if (Reducer.Equal(aReducer))
                {

                    Result = Reducer.DN;

                    break;
                }

            return Result;
        }

        /// <summary>
        /// Determines whether specification tee is already defined
        /// </summary>
        /// <param name="aTee">The tee to be queried</param>
        /// <returns>Name of specification tee if is, "" if isn't</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string TeeExists(SpecificationTee aTee)
        {
            string Result = "";

            foreach (SpecificationTee Tee in Tees)
                if (Tee.Equal(aTee))
                {
                    Result = Tee.DN;

                    break;
                }

            return Result;
        }

        /// <summary>
        /// Determines whether specification flange is already defined
        /// </summary>
        /// <param name="aFlange">The flange to be queried</param>
        /// <returns>Name of specification flange if is, "" if isn't</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FlangeExists(SpecificationFlange aFlange)
        {
            string Result = "";

            foreach (SpecificationFlange Flange in Flanges)
                if (Flange.Equal(aFlange))
                {
                    Result = Flange.DN;

                    break;
                }

            return Result;
        }

        /// <summary>
        /// Determines whether specification beam is already defined
        /// </summary>
        /// <param name="aBeam">The beam to be queried</param>
        /// <returns>true if exists</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool BeamExists(BeamSpecificationModel aBeam)
        {
            bool Result = false;

            foreach (BeamSpecificationModel Beam in Beams)
            {
                if (Beam.Equal(aBeam))
                {
                    Result = true;

                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Deletes a pipe
        /// </summary>
        /// <param name="aPipe">Pipe to be deleted</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePipe(SpecificationPipe aPipe)
        {
            // Removal is by reference; a pipe that is equal but a different object is not removed.
            Pipes.Remove(aPipe);
        }

        /// <summary>
        /// Creates a copy of a pipe and inserts his copy into the  library
        /// </summary>
        /// <param name="aPipe">Pipe to be cloned</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DuplicatePipe(SpecificationPipe aPipe)
        {
            SpecificationPipe NewPipe = new SpecificationPipe();

            NewPipe.Clone(aPipe);

            // The copy keeps every field of the original except its description and ID.
            NewPipe.Description = aPipe.Description + " (copy)";
            // The original's ID always exists at this point, so a numeric ID is bumped by 0.1 and
            // a non-numeric one falls back to the next whole-number ID.
            NewPipe.ID = GetUnicID(aPipe.ID);

            Pipes.Add(NewPipe);
        }

        /// <summary>
        /// Deletes a bend
        /// </summary>
        /// <param name="aBend">Bend to be deleted</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteBend(SpecificationBend aBend)
        {
            Bends.Remove(aBend);
        }

        /// <summary>
        /// Deletes a reducer
        /// </summary>
        /// <param name="aReducer">Reducer to be deleted</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteReducer(SpecificationReducer aReducer)
        {
            Reducers.Remove(aReducer);
        }

        /// <summary>
        /// Deletes a tee
        /// </summary>
        /// <param name="aTee">Tee to be deleted</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteTee(SpecificationTee aTee)
        {
            Tees.Remove(aTee);
        }

        /// <summary>
        /// Deletes a flange
        /// </summary>
        /// <param name="aFlange">Flange to be deleted</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteFlange(SpecificationFlange aFlange)
        {
            Flanges.Remove(aFlange);
        }

        /// <summary>
        /// Deletes a beam section
        /// </summary>
        /// <param name="aSection">Beam section to be deleted</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteSection(BeamSpecificationModel aSection)
        {
            Beams.Remove(aSection);
        }

        /// <summary>
        /// Gets material of last pipe impoerted 
        /// </summary>
        /// <returns>Name of the material</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMaterialOfLastPipe()
        {
            string Result = "";

            if (Pipes.Count > 0)
            {
                // "Last" means last in list order, which is the most recently appended pipe unless
                // the list was reordered. An empty list returns "".
                Result = Pipes.Last().Material;
            }

            return Result;
        }
        
        /// <summary>
        /// Determines whether diameter is defined 
        /// </summary>
        /// <param name="aDN">Diameter</param>
        /// <returns>true if is defined</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeSizeIsUsed(string aDN)
        {
            return GetPipeByName(aDN) != null;
        }

        /// <summary>
        /// Determines whether a schedule is used in a specific dn
        /// </summary>
        /// <param name="aDN">Diameter</param>
        /// <param name="aPN">Schedule</param>
        /// <returns>true if used in this diameter</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ScheduleIsUsed(string aDN, string aPN)
        {
            bool Result = false;

            foreach (SpecificationPipe Pipe in Pipes)
            {
                if (Pipe.DN == aDN && Pipe.PN == aPN)
                {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Get list of ascendant pipe sizes from smallest one
        /// </summary>
        /// <param name="lib">The piping library used to query size information on specification</param>
        /// <param name="max">Limit size to query</param>
        /// <returns>List of sizes ordered ascending</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAscendantPipeSizes(PipingLibraryModel lib, double max = 99999999.0)
        {
            List<PipeGroupModel> pipeSizes = new List<PipeGroupModel>();

            foreach (SpecificationPipe specification in Pipes)
            {
                PipeGroupModel thisSize = lib.GetPipeGroupByName(specification.DN);

                if (thisSize != null)
                {
                    pipeSizes.Add(thisSize);
                }
            }

            // Spec sizes with no matching pipe group in the piping library are left out before
            // sorting.
            return lib.GetAscendantPipeSizes(pipeSizes, max);
        }

        /// <summary>
        /// Checks whether spec. lib. is first class type (api 610) 
        /// </summary>
        /// <returns>true if it is first class type (api 610) </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsClass1()
        { 
            // Codes '1', '6', '7' and 'X' count as class 1; the comparison is case-sensitive.
            if (Code == '1' || Code == '6' || Code == '7')
            {
                return true;
            }

            return Code == 'X';
        }


        /// <summary>
        /// Checks whether spec. lib. is first composite type (api 15l) 
        /// </summary>
        /// <returns>true if it is composite (api 15l) </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsComposite()
        {
            return Code == 'E' ;
        }
        
        /// <summary>
        /// Checks if a pipe is respected by specification lib
        /// </summary>
        /// <param name="aElement">Element to be checked</param>
        /// <param name="aModel">Model the element is contained in</param>
        /// <param name="aPipingLibraryModel">Library pipe stuff for extremity needs</param>
        /// <param name="aMaterialLibraryModel">Library material stuff for extremity needs</param>
        /// <param name="aOptions">FLexible element options for extremity needs</param>
        /// <param name="aExtremity">Is extremity of a piping?</param>
        /// <returns>True is element meet specified condition according to spec. lib.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRespectedBy(Element aElement, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel, SpecOptions aOptions, int aExtremity = 0)
        {
            bool Result = false;

            Pipe pipeElement = aElement as Pipe;
            Bend bendElement;
            Reducer reducerElement;
            Flange flangeElement;

            // Type tests run in the order Pipe, Bend, Reducer, Flange. An element of any other
            // type, tees included, returns false.
            if (pipeElement != null)
            {
                foreach (SpecificationPipe pipe in Pipes)
                {
                    if (pipe.IsRespectedBy(pipeElement, aModel, aPipingLibraryModel, aMaterialLibraryModel))
                    {
                        Result = true;
                        break;
                    }
                }
            }
            else if ((bendElement = aElement as Bend) != null)
            {
                foreach (SpecificationBend bend in Bends)
                {
                    if (bend.IsRespectedBy(bendElement, aModel, aPipingLibraryModel, aMaterialLibraryModel, aOptions))
                    {
                        Result = true;
                        break;
                    }
                }
            }
            else if ((reducerElement = aElement as Reducer) != null)
            {
                foreach (SpecificationReducer reducer in Reducers)
                {
                    // Only reducers receive the extremity value; the other element types are
                    // checked without it.
                    if (reducer.IsRespectedBy(reducerElement, aModel, aPipingLibraryModel, aMaterialLibraryModel, aOptions, aExtremity))
                    {
                        Result = true;
                        break;
                    }
                }
            }
            else if ((flangeElement = aElement as Flange) != null)
            {
                foreach (SpecificationFlange flange in Flanges)
                {
                    if (flange.IsRespectedBy(flangeElement, aModel, aPipingLibraryModel, aMaterialLibraryModel))
                    {
                        Result = true;
                        break;
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Checks if a pipe section is respected by specification lib
        /// </summary>
        /// <param name="aElement">Element to be checked</param>
        /// <param name="aModel">Model the element is contained in</param>
        /// <param name="aPipingLibraryModel">Library pipe stuff for extremity needs</param>
        /// <param name="aMaterialLibraryModel">Library material stuff for extremity needs</param>
        /// <param name="aExtremity">Is extremity of a piping?</param>
        /// <returns>True is element section meet specified condition according to spec. lib.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSectionRespectedBy(Element aElement, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel, int aExtremity = 0)
        {
            // Only Piping elements can be checked; anything else is never respected.
            if (!(aElement is Piping))
            {
                return false;
            }

            PipeSection Section = ((Piping)aElement).Section;

            // For a reducer, extremity 2 checks the second section instead of the main one.
            if ((aElement is Reducer) && aExtremity == 2)
            {
                Section = ((Reducer)aElement).Section2;
            }

            foreach (SpecificationPipe pipe in Pipes)
            {
                if (pipe.IsSectionRespectedBy(Section, aModel, aPipingLibraryModel, aMaterialLibraryModel))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if a pipe section respected by specification lib
        /// </summary>
        /// <param name="aSection">Pipe Section to be checked</param>
        /// <param name="aModel">Model the element is contained in</param>
        /// <param name="aPipingLibraryModel">Library pipe stuff for extremity needs</param>
        /// <param name="aMaterialLibraryModel">Library material stuff for extremity needs</param>
        /// <param name="aExtremity">Is extremity of a piping?</param>
        /// <returns>True is element section meet specified condition according to spec. lib.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSectionRespectedBy(PipeSection aSection, Model aModel, PipingLibraryModel aPipingLibraryModel, MaterialLibraryModel aMaterialLibraryModel, int aExtremity = 0)
        {
            bool Result = false;

            foreach (SpecificationPipe pipe in Pipes)
            {
                if (pipe.IsSectionRespectedBy(aSection, aModel, aPipingLibraryModel, aMaterialLibraryModel))
                {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets a tee specification item by run and branch pipes groups
        /// </summary>
        /// <param name="aRunPipeName">Name of the run pipe</param>
        /// <param name="aBranchPipeName">Name of the branch pipe</param>
        /// <returns>Tee specification</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecificationTeeItem GetTeeByPipeNames(string aRunPipeName, string aBranchPipeName)
        {
            SpecificationTee Run = GetTeeByName(aRunPipeName);

            if (Run == null)
            {
                return null;
            }

            // Tees are keyed by run size, and the branch is looked up among that tee's items. Null
            // comes back if either one is missing.
            SpecificationTeeItem Branch = Run.FindSize(aBranchPipeName);

            return Branch;
        }


        /// <summary>
        /// Checks whether this specification lib is respected by a given end connection
        /// </summary>
        /// <param name="aPiping">Piping element used to compare piping spec</param>
        /// <param name="aNode">End connection to be checked</param>
        /// <param name="aModel">The BIM model to get libraries</param>
        /// <param name="aPipingLibraryModel">PIPING model to obtain scheduling</param>
        /// <returns>true if respected</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEndConditionRespectedBy(Piping aPiping, Node aNode, Model aModel, PipingLibraryModel aPipingLibraryModel)
        {
            bool Result = false;

            foreach (SpecificationPipe pipe in Pipes)
            {
                if (pipe.IsEndConditionRespectedBy(aPiping, aNode, aModel, aPipingLibraryModel))
                {
                    Result = true;
                    break;
                }
            }

            return Result;
        }

        /// <summary>
        /// Gets reducer length based only one spec size names
        /// </summary>
        /// <param name="aSourcePipeName">Name of the source spec</param>
        /// <param name="aTargetPipeName">Name of the target spec</param>
        /// <returns>Length or 0 in not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerLength(string aSourcePipeName, string aTargetPipeName)
        {
            SpecificationReducerItem Parameters = GetReducerItem(aSourcePipeName, aTargetPipeName);

            if (Parameters == null)
            {
                // Zero is returned both when no reducer is found and when the stored length is
                // zero.
                return 0;
            }

            return Parameters.Length;
        }

        /// <summary>
        /// Gets reducer angle based only spec size names
        /// </summary>
        /// <param name="aSourcePipeName">Name of the source spec</param>
        /// <param name="aTargetPipeName">Name of the target spec</param>
        /// <returns>Angle or 0 if not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerAngle(string aSourcePipeName, string aTargetPipeName)
        {
            SpecificationReducerItem Parameters = GetReducerItem(aSourcePipeName, aTargetPipeName);

            if (Parameters == null)
            {
                return 0;
            }

            return Parameters.Angle;
        }

        /// <summary>
        /// Gets reducer min R1R2 based only one spec size names
        /// </summary>
        /// <param name="aSourcePipeName">Name of the source spec</param>
        /// <param name="aTargetPipeName">Name of the target spec</param>
        /// <returns>Min R1R2 or 0 if not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerMinR1R2(string aSourcePipeName, string aTargetPipeName)
        {
            SpecificationReducerItem Parameters = GetReducerItem(aSourcePipeName, aTargetPipeName);

            if (Parameters == null)
            {
                return 0;
            }

            return Parameters.MinR1R2;
        }

        /// <summary>
        /// Gets reducer min L1L2 based only one spec size names
        /// </summary>
        /// <param name="aSourcePipeName">Name of the source spec</param>
        /// <param name="aTargetPipeName">Name of the target spec</param>
        /// <returns>Min L1L2 or 0 if not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerMinL1L2(string aSourcePipeName, string aTargetPipeName)
        {
            SpecificationReducerItem Parameters = GetReducerItem(aSourcePipeName, aTargetPipeName);

            if (Parameters == null)
            {
                return 0;
            }

            return Parameters.MinL1L2;
        }

        /// <summary>
        /// Gets reducer properties
        /// </summary>
        /// <param name="aFirstPipeName">Name of the spec</param>
        /// <param name="aSecondPipeName">Name of the spec</param>
        /// <returns>Reducer properties or null if not found</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SpecificationReducerItem GetReducerItem(string aFirstPipeName, string aSecondPipeName)
        {
            // The reducer is first sought under the first name with the second as its item. If
            // that fails, the names are swapped, so either order of source and target finds the
            // same reducer.
            SpecificationReducer SReducer = GetReducerByName(aFirstPipeName);

            if (SReducer != null)
            {
                SpecificationReducerItem Source = SReducer.GetItemByName(aSecondPipeName);

                if (Source != null)
                {
                    return Source;
                }
            }

            SReducer = GetReducerByName(aSecondPipeName);

            if (SReducer == null)
            {
                return null;
            }

            SpecificationReducerItem Target = SReducer.GetItemByName(aFirstPipeName);

            return Target;
        }

        /// <summary>
        /// Rename pipes with Unic ID's based on spec. lib. growing list 
        /// </summary>
        /// <param name="startNumbering">Number the renumbering starts from</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RenamePipesWithUnicID(int startNumbering)
        {
            int i = 1;

            // IDs follow the list order, and the first pipe receives startNumbering + 1, not
            // startNumbering. For example, a start of 10 numbers three pipes 11, 12 and 13 through
            // the HiddenString(652) format.
            foreach (SpecificationPipe Specification in Pipes)
            {
                Specification.ID = string.Format(Obdanix.Wrappers.AnnotationInterpreter.HiddenString(652), startNumbering + i);

                i++;
            }
        }
    }
}
