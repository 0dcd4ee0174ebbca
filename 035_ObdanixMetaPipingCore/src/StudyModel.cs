/*
 * Holds one study's settings as mutable properties, along with its module type, an Id and two
 * integer lists of links to other studies. The constructor starts both lists empty. ClearElements
 * empties them. Clone overwrites every property from another instance but gives this instance link
 * lists separate from the source's. ReplaceStudyDirectory rebuilds the directory from a new parent
 * path and the study name.
 */
using Obdanix.SDK;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    /// <summary>
    /// Plain holder for one study's settings.
    /// </summary>
    public class StudyModel
    {
        /// <summary>A study of the given module, linked to no other study yet.</summary>
        public StudyModel(ObdanixModule type)
        {
            Type = type;
            // Both lists start empty rather than null, so Clone can clear and refill Links in
            // place. The public setters still allow null to be assigned later.
            Links = new List<int>();
            StructureLinks = new List<int>();
        }

        /// <summary>Forgets the study's links to other studies.</summary>
        public void ClearElements()
        {
            // The null-conditional calls make this a no-op for a list that was set to null,
            // whereas Clone would throw on one.
            Links?.Clear();
            StructureLinks?.Clear();
        }

        private int _version;

        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _studyName;

        public string StudyName
        {
            get { return _studyName; }
            set { _studyName = value; }
        }


        private string _solverName;
        public string SolverName
        {
            get { return _solverName; }
            set { _solverName = value; }
        }

        private string _originalFre;

        public string OriginalFre
        {
            get { return _originalFre; }
            set { _originalFre = value; }
        }

        private string _originalThf;

        public string OriginalThf
        {
            get { return _originalThf; }
            set { _originalThf = value; }
        }

        private int _gravity;
        public int Gravity
        {
            get { return _gravity; }
            set { _gravity = value; }
        }

        private int _units;

        public int Units
        {
            get { return _units; }
            set { _units = value; }
        }

        private string _plant;

        public string Plant
        {
            get { return _plant; }
            set { _plant = value; }
        }

        private string _engineer;

        public string Engineer
        {
            get { return _engineer; }
            set { _engineer = value; }
        }

        private char _code;

        public char Code
        {
            get { return _code; }
            set { _code = value; }
        }
        private int _edition;

        public int Edition
        {
            get { return _edition; }
            set { _edition = value; }
        }

        private char _anchorCode;

        public char AnchorCode
        {
            get { return _anchorCode; }
            set { _anchorCode = value; }
        }
        private int _anchorEdition;

        public int AnchorEdition
        {
            get { return _anchorEdition; }
            set { _anchorEdition = value; }
        }

        private string _specification;

        public string Specification
        {
            get { return _specification; }
            set { _specification = value; }
        }
        private string _studyDirectory;

        public string StudyDirectory
        {
            get { return _studyDirectory; }
            set { _studyDirectory = value; }
        }

        private ObdanixModule _type;

        public ObdanixModule Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private int _id;
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        private List<int> _links;

        /// <summary>
        /// The public setter lets a caller install a list it keeps using elsewhere, and
        /// ClearElements and Clone then change that shared instance.
        /// </summary>
        public List<int> Links
        {
            get { return _links; }
            set { _links = value; }
        }

        private List<int> _structureLinks;

        public List<int> StructureLinks
        {
            get { return _structureLinks; }
            set { _structureLinks = value; }
        }

        /// <summary>
        /// Requires source, both of its lists and this.Links to be non-null. The strings end up
        /// shared, which is harmless because they are immutable. Both lists are rebuilt, so later
        /// edits to one model's links do not reach the other.
        /// </summary>
        public void Clone(StudyModel source)
        {
            this.Version = source.Version;
            this.StudyName = source.StudyName;
            this.SolverName = source.SolverName;
            this.OriginalFre = source.OriginalFre;
            this.OriginalThf = source.OriginalThf;
            this.Gravity = source.Gravity;
            this.Units = source.Units;
            this.Plant = source.Plant;
            this.Engineer = source.Engineer;
            this.Code = source.Code;
            this.Edition = source.Edition;
            this.AnchorCode = source.AnchorCode;
            this.AnchorEdition = source.AnchorEdition;
            this.Specification = source.Specification;
            this.StudyDirectory = source.StudyDirectory;
            this.Type = source.Type;
            this.Id = source.Id;
            // Links is refilled in place, so any other holder of this model's Links list sees the
            // source's ids.
            this.Links.Clear();
            foreach (var aId in source.Links)
            {
                this.Links.Add(aId);
            }

            // StructureLinks gets a fresh list instead, so anyone still holding the old list keeps
            // its old contents.
            this.StructureLinks = new List<int>(source.StructureLinks);
        }

        public void ReplaceStudyDirectory(string aNewProjectDirectory)
        {
            // With aNewProjectDirectory "proj" and StudyName "S1", StudyDirectory becomes "proj"
            // and "S1" joined by the platform's separator. Path.Combine throws if either argument
            // is null, and a rooted StudyName replaces the directory altogether.
            this.StudyDirectory = Path.Combine(aNewProjectDirectory, StudyName);
        }
    }
}
