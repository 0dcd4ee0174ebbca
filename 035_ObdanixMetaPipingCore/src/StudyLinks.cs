/*
 * Keeps a list of linked studies, each paired with the model read from its folder when the link is
 * added. StudyData borrows a StudyController only to find and load that model. Its GetSolution
 * builds a new Solution from the study's solver name, folder and that stored model on each call.
 * StudyLinks adds, removes and lists these entries. AddLink does not check for duplicates, so
 * callers can check first with HasAlreadyStudy.
 */
using Obdanix.Controls;
using Obdanix.SDK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdanix.MetaPiping.Core
{
    public class StudyData
    {
        private IObdanixApplication m_Application;
        public StudyModel study;
        public Model model;

        /// <summary>
        /// The linked study with the model saved in its folder, read as a study's controller
        /// reads it (null when there is none).
        /// </summary>
        public StudyData(IObdanixApplication aApplication, StudyModel aStudy)
        {
            m_Application = aApplication;
            study = aStudy;
            // The model is read once here; later changes to the files in the folder are not seen
            // by this entry.
            model = new StudyController { StudyDirectory = aStudy.StudyDirectory }.getFirstModelInStudyDirectory();
        }

        public IMechanicalSolution GetSolution()
        {
            // Each call builds and loads a fresh Solution. It returns null when loading fails,
            // otherwise the mechanical solution of the loaded one.
            Solution solution = new Solution(m_Application, null);
            if (!solution.Load(study.SolverName, study.StudyDirectory, model))
                return null;
            return solution.GetMechanicalSolution();
        }
    }

    /// <summary>
    /// Keeps the list of linked studies.
    /// </summary>
    public class StudyLinks
    {
        public List<StudyData> datas;

        public StudyLinks()
        {
            datas = new List<StudyData>();
        }

        public void Clear()
        {
            datas.Clear();
        }

        public void AddLink(IObdanixApplication aApplication, StudyModel aStudy)
        {
            datas.Add(new StudyData(aApplication, aStudy));
        }

        public void RemoveLinkByStudyName(string aStudyName)
        {
            // Only the first entry with that name is removed; returning right after Remove also
            // keeps the loop from running on over the changed list.
            foreach (StudyData data in datas)
            {
                if (data.study.StudyName == aStudyName)
                {
                    datas.Remove(data);
                    return;
                }
            }
        }

        public List<string> GetStudyNames()
        {
            List<string> studyNames = new List<string>();
            foreach (StudyData data in datas)
            {
                studyNames.Add(data.study.StudyName);
            }
            return studyNames;
        }

        public int Count()
        {
            return datas.Count();
        }

        public bool HasAlreadyStudy(StudyModel aStudy)
        {
            foreach (StudyData data in datas)
            {
                // Entries are matched with == on StudyModel, not by StudyName as
                // RemoveLinkByStudyName does.
                if (data.study == aStudy)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
