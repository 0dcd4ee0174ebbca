/*
 * Keeps a project's version, directory, study list, selected study name and highest study id, and
 * finds studies and their folders from that data. Lookups scan ProjectStudies in list order and
 * match on name or id. The current study is found by comparing each name with CurrentStudy, so
 * CurrentStudy must name a listed study before GetCurrentStudyDirectory is called. The folder
 * methods use a study's own stored folder when it exists on disk, and otherwise build one under
 * ProjectDirectory.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Obdanix.MetaPiping.Core
{
    public class ProjectModel
    {
        /// <summary>Tag of the Repository ribbon group that study-input plug-ins add their buttons to.</summary>
        public const string TAG_RIBBON_CONTROL_GROUP = "Designer Script Group";

        /// <summary>
        /// Version to Study structure
        /// </summary>
        private int m_Version;
        public int Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        /// <summary>
        /// Cloud Project Directory for Studies 
        /// </summary>
        private string m_ProjectDirectory;
        public string ProjectDirectory
        {
            get { return m_ProjectDirectory; }
            set { m_ProjectDirectory = value; }
        }

        /// <summary>
        /// Project Studies (individual spectrum sessions)
        /// </summary>
        private List<StudyModel> m_ProjectStudies;

        /// <summary>
        /// A new project starts with an empty study list, so lookups on it return null or -1.
        /// </summary>
        public ProjectModel()
        {
            m_ProjectStudies = new List<StudyModel>();
        }
        public List<StudyModel> ProjectStudies
        {
            get { return m_ProjectStudies; }
            set { m_ProjectStudies = value; }
        }

        /// <summary>
        /// Current Study Selected (Used for Main screen plotting)
        /// </summary>
        private string m_CurrentStudy;
        public string CurrentStudy
        {
            get { return m_CurrentStudy; }
            set { m_CurrentStudy = value; }
        }

        /// <summary>
        /// Maximum Study Id
        /// </summary>
        private int m_MaxStudyId;
        public int MaxStudyId
        {
            get { return m_MaxStudyId; }
            set { m_MaxStudyId = value; }
        }

        /// <summary>
        /// Returns the first study whose StudyName equals CurrentStudy in a case-sensitive
        /// comparison, or null when none match. On the study it finds, a null Specification is
        /// changed to an empty string.
        /// </summary>
        public StudyModel GetCurrentStudy()
        {
            foreach (StudyModel study in ProjectStudies)
            {
                if (study.StudyName == CurrentStudy)
                {
                    if (study.Specification == null)
                        study.Specification = "";
                    return study;
                }
            }
            return null; //Should never get here
        }

        /// <summary>
        /// Returns the first study whose Id matches, or null when none does.
        /// </summary>
        public StudyModel GetStudyByID(int aStudyID)
        {
            foreach (StudyModel study in ProjectStudies)
            {
                if (study.Id == aStudyID)
                {
                    return study;
                }
            }
            return null; //Should never get here
        }

        /// <summary>
        /// i is raised before each comparison, so at a match it holds the zero-based position. For
        /// studies A and B, looking up "B" takes i to 0 and then 1, and returns 1. An empty list or
        /// no match returns -1.
        /// </summary>
        public int IndexOfStudy(String studyName)
        {
            bool bFound = false;
            int i = -1;
            foreach (StudyModel study in ProjectStudies)
            {
                ++i;
                if (study.StudyName == studyName)
                {
                    bFound = true;
                    break;
                }
            }
            if (bFound)
                return i;
            return -1;
        }

        /// <summary>
        /// The stored StudyDirectory is used only when it is not blank and exists on disk.
        /// Otherwise the result is ProjectDirectory joined with CurrentStudy: with a blank
        /// StudyDirectory, ProjectDirectory "proj" and CurrentStudy "S1", it gives the S1 subfolder
        /// of proj.
        /// </summary>
        public string GetCurrentStudyDirectory()
        {
            string sDirectory = GetCurrentStudy().StudyDirectory;
            if (!string.IsNullOrWhiteSpace(sDirectory))
            {
                if (System.IO.Directory.Exists(sDirectory))
                    return sDirectory;
                return System.IO.Path.Combine(ProjectDirectory, CurrentStudy);
            }
            return System.IO.Path.Combine(ProjectDirectory, CurrentStudy);
        }
        /// <summary>
        /// Follows the same rule for a given study, with its StudyName as the fallback folder name.
        /// </summary>
        public string GetStudyDirectory(StudyModel aStudy)
        {
            string sDirectory = aStudy.StudyDirectory;
            if (!string.IsNullOrWhiteSpace(sDirectory))
            {
                if (System.IO.Directory.Exists(sDirectory))
                    return sDirectory;
                return System.IO.Path.Combine(ProjectDirectory, aStudy.StudyName);
            }
            return System.IO.Path.Combine(ProjectDirectory, aStudy.StudyName);
        }
    }
}
