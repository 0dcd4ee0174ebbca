/*
 * Compares elements, turns per-element loads into a serialized list and back, and keeps the shared
 * study-link state of ModelHelper. Loads are stored once per distinct value, with the element
 * indices that use it written as compact ranges. SetStudyLinks stores the application, project and
 * current study, brings linkedModels and distantStructures in line with the current study's links,
 * and reloads currentModel when the study changes. The lookup methods then scan
 * linkedModels.datas. getLinkedSolutionByStudyID swaps distantStructures for the linked study's
 * own structures while its solution is built, then puts the saved set back.
 */
using System;
using System.Collections.Generic;
using Obdanix.SDK;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    public static partial class ModelHelper
    {    
        /// <summary>
        /// Elements of different runtime types never match. Matching Pipe, Beam or Bend elements
        /// match only when both Section and Material are equal under ==. Every other element type
        /// gives false.
        /// </summary>
        public static bool CompareElementProperties(Element aElement1, Element aElement2)
        {      
            var lType1 = aElement1.GetType();
            var lType2 = aElement2.GetType();
            if (lType1 != lType2)
                return false;

            switch (aElement1)
            {
                case Pipe:
                    Pipe lPipe1 = (Pipe)aElement1;
                    Pipe lPipe2 = (Pipe)aElement2;

                    return lPipe1.Section == lPipe2.Section && lPipe1.Material == lPipe2.Material;

                case Beam:
                    Beam lBeam1 = (Beam)aElement1;
                    Beam lBeam2 = (Beam)aElement2;

                    return lBeam1.Section == lBeam2.Section && lBeam1.Material == lBeam2.Material;

                case Bend:
                    Bend lBend1 = (Bend)aElement1;
                    Bend lBend2 = (Bend)aElement2;

                    return lBend1.Section == lBend2.Section && lBend1.Material == lBend2.Material;
            }
            return false;
        }


        public static bool CompareElementLoads(Element aElement1, Element aElement2)
        {
            return true;
        }

        /// <summary>
        /// Example: indices 5, 1, 2, 3 and 7 sharing one load sort to 1,2,3,5,7 and are written as
        /// "1-3", "5", "7". An empty aLoads gives an empty list.
        /// </summary>
        public static List<object> GetLoadingProperties<T,U>(Dictionary<T,U> aLoads, Model aModel) where T: IIndexed where U : ISerializable
        {
            //On fait une liste des valeurs uniques et on regarde pour chaque valeur unique comment on écrit réellement la plage sous forme de chaine de caractère
            Dictionary<ISerializable, List<int>> lValuesToIndices = new Dictionary<ISerializable, List<int>>();

            foreach (var lPair in aLoads)
            {
                U lLoad = lPair.Value;
                List<int> lIndices;
                // The load value is the dictionary key, so loads that are equal under their own
                // Equals and GetHashCode share one entry and one index list.
                if (!lValuesToIndices.TryGetValue(lLoad, out lIndices))
                {
                    lIndices = new List<int>();
                    lValuesToIndices[lLoad] = lIndices;
                }
                lIndices.Add(lPair.Key.Index);
            }
            List<object> lObjectList = new List<object>();
            foreach (var lPair in lValuesToIndices)
            {
                List<string> lIndices = new List<string>();
                // Sorting is needed for run detection, because dictionary order does not follow
                // index order.
                lPair.Value.Sort();

                // Each list holds at least one index, because a list is only created when its
                // first index is added.
                int lMin = lPair.Value[0];
                int lMax = lMin;

                for (int i = 1; i < lPair.Value.Count; i++)
                {
                    int lValue = lPair.Value[i];
                    // An index one past the run's end extends the run. Any gap closes the run and
                    // starts a new one. A repeated index also starts a new run, so 2,2 gives
                    // "2","2".
                    if (lValue == (lMax + 1))
                        lMax = lValue;
                    else
                    {
                        lIndices.Add(lMax == lMin ? lMin.ToString() : lMin + "-" + lMax);
                        lMin = lValue;
                        lMax = lValue;
                    }
                }
                // Flushes the last open run, which the loop never writes.
                lIndices.Add(lMax == lMin ? lMin.ToString() : lMin + "-" + lMax);

                var lObject = lPair.Key.GetProperties(aModel);
                // The ranges are stored beside the load's own properties under "Indices", the key
                // SetLoadingProperties reads back.
                lObject["Indices"] = lIndices;
                lObjectList.Add(lObject);
            }
            return lObjectList;
        }

        /// <summary>
        /// Does the reverse of GetLoadingProperties. Each entry builds one new U, and that same
        /// instance is assigned to every aList item named in its ranges. Range numbers are used as
        /// positions in aList, so a round trip holds when each item's Index equals its position. A
        /// later entry overwrites an earlier one for the same item. A position outside aList
        /// throws.
        /// </summary>
        public static Dictionary<T, U> SetLoadingProperties<T, U>(List<object> aObjectList, List<T> aList, Model aModel, int aVersion) where T : IIndexed where U : ISerializable, new()
        {
            Dictionary<T, U> lLoads = new Dictionary<T, U>();
            foreach (Dictionary<string, object> lDic in aObjectList)
            {
                U lLoadModel = new U();
                lLoadModel.SetProperties(lDic, aModel,aVersion);
                foreach (string lStr in (List<object>)lDic["Indices"])
                {
                    int lStart, lEnd;
                    // Splits on the first '-'. "3-6" covers 3, 4, 5 and 6 inclusive, and "4"
                    // covers only 4.
                    int lIndex = lStr.IndexOf('-');
                    if (lIndex == -1)
                    {
                        lStart = int.Parse(lStr);
                        lEnd = lStart;
                    }
                    else
                    {
                        lStart = int.Parse(lStr.Substring(0, lIndex));
                        lEnd = int.Parse(lStr.Substring(lIndex + 1));
                    }

                    for (int k = lStart; k <= lEnd; k++)
                        lLoads[aList[k]] = lLoadModel;
                }
            }
            return lLoads;
        }

        /// <summary>
        /// Returns default(T), which is null because PSObject is a class, when aKey is absent.
        /// Otherwise builds T from the nested property dictionary.
        /// </summary>
        public static T SetDefaultLoadingProperties<T>(Dictionary<string, object> aProperties, string aKey, Model aModel, int aVersion) where T : PSObject, ISerializable, new()
        {
            T lObject = default(T);
            if (aProperties.TryGetValue(aKey, out object lData))
            {
                lObject = new T();
                lObject.SetProperties((Dictionary<string, object>)lData, aModel,aVersion);
            }
            return lObject;
        }

        public static void InitializeLinkedModelsAndStructures()
        {
            linkedModels.Clear();
            distantStructures.Clear();
        }

        /// <summary>
        /// With currentStudy null, the next SetStudyLinks sees any non-null study as changed and
        /// reloads currentModel.
        /// </summary>
        public static void InitializeCurrentStudy()
        {
            currentStudy = null;
        }

        public static void SetStudyLinks(IObdanixApplication aApplication, ProjectModel aNewProject)
        {
            application = aApplication;           
            currentProjectModel = aNewProject;

            // Studies are compared by reference.
            bool lStudyChanged = false;
            StudyModel lNewStudy = aNewProject.GetCurrentStudy();
            if (lNewStudy != currentStudy)
            {
                currentStudy = lNewStudy;
                lStudyChanged = true;
            }

            // Starts from every study name linked so far. Names of studies that are still linked
            // are struck out, and whatever remains is unlinked after the loop. A link whose ID no
            // longer matches a project study is skipped, so its old entry ends up removed.
            List<string> lStudyNames = linkedModels.GetStudyNames();
            foreach (var lItem in currentStudy.Links)
            {
                var lModel = aNewProject.GetStudyByID(lItem);
                if (lModel == null) continue;
                string lDir = aNewProject.GetStudyDirectory(lModel);
                // The directory is refreshed on every pass, including for studies that are already
                // linked.
                lModel.StudyDirectory = lDir;
                if (linkedModels.HasAlreadyStudy(lModel))
                {
                    lStudyNames.Remove(lModel.StudyName);
                    continue;
                }
                linkedModels.AddLink(aApplication, lModel);
            }

            foreach (string lItem in lStudyNames)
            {
                linkedModels.RemoveLinkByStudyName(lItem);
            }

            // currentModel becomes null when no model file is found for the new study.
            if (lStudyChanged)
                currentModel = getFileModelByStudy(currentStudy);

            // The same reconcile is done for distantStructures. Only piping analysis studies
            // collect structures, so for any other study type every distant structure is removed.
            lStudyNames = distantStructures.GetStudyNames();
            if (currentStudy.Type == ObdanixModule.PipingAnalysis)
            {
                foreach (var lModel in aNewProject.ProjectStudies)
                {                   
                    if (lModel == currentStudy)
                        continue;
                    if (lModel.Type != ObdanixModule.Structure)
                        continue;
                    if (!currentStudy.StructureLinks.Contains(lModel.Id))
                        continue;

                    string lDir = aNewProject.GetStudyDirectory(lModel);
                    lModel.StudyDirectory = lDir;
                    if (distantStructures.HasAlreadyStudy(lModel))
                    {
                        lStudyNames.Remove(lModel.StudyName);
                        continue;
                    }
                    distantStructures.AddLink(aApplication, lModel);
                }
            }

            foreach (var lItem in lStudyNames)
            {
                distantStructures.RemoveLinkByStudyName(lItem);
            }
        }

        /// <summary>
        /// Points each NodeLink held by a distant structure model at aModel's nodes. The 'as' cast
        /// skips links of other types.
        /// </summary>
        public static void SetModelToDistantStructuresNodeLinks(Model aModel)
        {
            foreach (var lStudyData in distantStructures.datas)
            {
                foreach (Link lLink in lStudyData.model.Links)
                    (lLink as NodeLink)?.UpdateExternalNodeWithCurrentModel(aModel);
            }

        }

        /// <summary>
        /// Linked entries without a loaded model are skipped. If no linked study matches, the ID is
        /// checked against the current study, whose model is returned instead. currentStudy must be
        /// set before this is called.
        /// </summary>
        public static Model getLinkedModelByStudyID(int aStudyID)
        {   
            foreach (var lStudy in linkedModels.datas)
            {
                if (lStudy.model != null)
                {
                    if (lStudy.study.Id == aStudyID)
                    {
                        return lStudy.model;
                    }
                }
                    
            }
            if (aStudyID == currentStudy.Id)
            {
                return currentModel;
            }
            return null;
        }
        /// <summary>
        /// Returns the first linked model that IsSelectedFromModel accepts for aSelected. The
        /// current model is not searched.
        /// </summary>
        public static Model getLinkedModelWithSelection(object aSelected)
        {
            foreach (var lStudy in linkedModels.datas)
            {
                if (lStudy.model != null)
                {
                    if (IsSelectedFromModel(aSelected, lStudy.model))
                    {
                        return lStudy.model;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first linked model holding a node within aTolerance of the point, as found
        /// by FindNode.
        /// </summary>
        public static Model getLinkedModelWithNodePosition(double aX, double aY, double aZ, double aTolerance)
        {
            foreach (var lStudy in linkedModels.datas)
            {
                if (lStudy.model != null)
                {
                    if (FindNode(lStudy.model, aX, aY, aZ, aTolerance) != null)
                    {
                        return lStudy.model;
                    }
                }

            }
            return null;
        }

        /// <summary>
        /// Models are matched by reference. A model that is not linked, such as the current one,
        /// reports PipingAnalysis.
        /// </summary>
        public static ObdanixModule getLinkedModelType(Model aModel)
        {
            foreach (var lStudy in linkedModels.datas)
            {
                if (lStudy.model == aModel)
                {
                    return lStudy.study.Type;
                }
            }
            return ObdanixModule.PipingAnalysis;
        }

        /// <summary>
        /// Returns 0 when aModel is not a linked model.
        /// </summary>
        public static int getLinkedModelStudyID(Model aModel)
        {
            foreach (var lStudy in linkedModels.datas)
            {
                if (lStudy.model == aModel)
                {
                    return lStudy.study.Id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Example: study "Line1" in directory D loads D/Line1.metapiping, or D/Analysis.metapiping
        /// if that file is missing. If neither exists the result is null. The model is always
        /// created as a PipingAnalysis model.
        /// </summary>
        public static Model getFileModelByStudy(StudyModel aStudy)
        {
            Model lModel = null;
            string lFilePath = Path.Combine(aStudy.StudyDirectory, aStudy.StudyName + ".metapiping");
            if (!File.Exists(lFilePath))
                lFilePath = Path.Combine(aStudy.StudyDirectory, "Analysis.metapiping");
            if (File.Exists(lFilePath))
            {
                lModel = new Model(ObdanixModule.PipingAnalysis);
                lModel.LoadFromFile(lFilePath);
            }
            return lModel;
        }
        /// <summary>
        /// Returns an empty string when no linked study has the ID. Unlike getLinkedModelByStudyID,
        /// entries without a model are not skipped and the current study is not checked.
        /// </summary>
        public static string getLinkedStudyNameByStudyID(int aStudyID)
        {
            foreach (var lStudy in linkedModels.datas)
            {
                if (lStudy.study.Id == aStudyID)
                {
                    return lStudy.study.StudyName;
                }
            }
            return "";
        }

        /// <summary>
        /// While GetSolution runs, the shared distantStructures holds only this study's structure
        /// links, so anything reading it during that call sees them. The saved set is restored
        /// afterwards. Returns null when no linked study has the ID.
        /// </summary>
        public static IMechanicalSolution getLinkedSolutionByStudyID(int aStudyID)
        {
            foreach (var lStudy in linkedModels.datas)
            {
                if (lStudy.study.Id == aStudyID)
                {
                    var lModel = lStudy.study;
                    
                    IMechanicalSolution lResult;
                    if (lModel.StructureLinks.Count != 0)
                    {
                        var lBackupDistantStructures = distantStructures;
                        distantStructures = new StudyLinks();
                        // Uses the application and currentProjectModel stored by SetStudyLinks, so
                        // SetStudyLinks must have run first.
                        foreach (var structure in lModel.StructureLinks)
                        {
                            foreach (var lStructure in currentProjectModel.ProjectStudies)
                            {
                                if (lStructure.Id != structure)
                                {
                                    continue;
                                }
                                var lDir = currentProjectModel.GetStudyDirectory(lStructure);
                                lStructure.StudyDirectory = lDir;

                                distantStructures.AddLink(application, lStructure);
                            }
                        }
                        lResult = lStudy.GetSolution();
                        distantStructures = lBackupDistantStructures;
                    }
                    else
                    {
                        lResult = lStudy.GetSolution();
                    }

                    return lResult;
                }
            }

            return null;
        }
    }
}
