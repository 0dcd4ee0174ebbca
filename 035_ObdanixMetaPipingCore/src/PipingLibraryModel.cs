/*
 * Holds a catalogue of piping parts, keyed by their DN string, and stores it as JSON: pipe groups
 * that each hold pipe models, plus bends, reducers, welding tees and flanges. LoadFromFile reads a
 * file into a temporary instance and hands it to Clone, which empties all five lists and refills
 * them with fresh copies made through each element's own Clone. Merge, in contrast, keeps what is
 * already here and adds only entries whose DN is not yet present. Lookups scan the lists in order
 * and compare DN or PN by exact string equality, returning null, 0, "" or an empty list when
 * nothing matches. Dimension lookups convert stored values through the caller's Model units before
 * comparing, while the size helpers order groups by the raw outside diameter of each group's first
 * pipe.
 */
using Obdanix.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Obdanix.MetaPiping.Core
{
    public class PipingLibraryModel
    {
        /// <summary>
        /// The lists are created here, so Add, Clone and Merge can use them at once without null
        /// checks. The argument becomes the starting Standard.
        /// </summary>
        public PipingLibraryModel(string aStandard)
        {
            Standard = aStandard;
            PipeGroups = new List<PipeGroupModel>();
            PipeBends = new List<PipeBend>();
            PipeReducers = new List<PipeReducer>();
            WeldingTees = new List<WeldingTee>();
            Flanges = new List<PipeFlange>();
        }

        /// <summary>
        /// SaveToFile sets this to 1 before every write. Merge keeps the larger of the two values.
        /// </summary>
        public int Version
        {
            get;
            set;
        }

        public string Standard { get; set; }

        public UNITSYSTEM Units { get; set; }

        public List<PipeGroupModel> PipeGroups { get; set; }

        public List<PipeBend> PipeBends { get; set; }

        public List<PipeReducer> PipeReducers { get; set; }

        public List<WeldingTee> WeldingTees { get; set; }

        public List<PipeFlange> Flanges { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clone(PipingLibraryModel source)
        {
            this.Version = source.Version;
            this.Standard = source.Standard;
            this.Units = source.Units;

            PipeGroups.Clear();
            PipeBends.Clear();
            PipeReducers.Clear();
            WeldingTees.Clear();
            Flanges.Clear();

            foreach (var oItem in source.PipeGroups)
            {
                var oPipeGroupModel = new PipeGroupModel("");
                oPipeGroupModel.Clone(oItem);
                PipeGroups.Add(oPipeGroupModel);
            }

            #region Pipe Bends
            foreach (var oItem in source.PipeBends)
            {
                var oPipeBend = new PipeBend("");
                oPipeBend.Clone(oItem);
                PipeBends.Add(oPipeBend);
            }
            #endregion

            #region Pipe Reducers
            foreach (var oItem in source.PipeReducers)
            {
                var oPipeReducer = new PipeReducer("");
                oPipeReducer.Clone(oItem);
                PipeReducers.Add(oPipeReducer);
            }
            #endregion

            #region Welding Tees
            foreach (var oItem in source.WeldingTees)
            {
                var newWeldingTee = new WeldingTee("");
                newWeldingTee.Clone(oItem);
                WeldingTees.Add(newWeldingTee);
            }
            #endregion

            #region Flanges
            foreach (var oItem in source.Flanges)
            {
                var flange = new PipeFlange("");
                flange.Clone(oItem);
                Flanges.Add(flange);
            }
            #endregion
        }


        /// <summary>
        /// Mescla o conteúdo da biblioteca de referência para esta biblioteca
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Merge(PipingLibraryModel other)
        {
            // Example: a local Version of 1 merged with another library of Version 3 gives 3. A
            // local 5 merged with 3 stays 5.
            this.Version = Math.Max(this.Version, other.Version);

            // Only the exact empty string counts as unset. A null Standard is left as it is.
            if (this.Standard == "")
                Standard = other.Standard;

            #region Pipe Groups
            foreach (var oItem in other.PipeGroups)
            {
                // Groups are matched by DN. A group that already exists keeps its own settings,
                // and only pipes it lacks are added to it. PipeModelExists decides what counts as
                // already present.
                PipeGroupModel xThisGroup = GetPipeGroupByName(oItem.DN);
                if (xThisGroup == null)
                {
                    var xNewGroup = new PipeGroupModel("");
                    xNewGroup.Clone(oItem);
                    this.PipeGroups.Add(xNewGroup);
                }
                else // já existe, adiciona somente tubulações que não existem
                {
                    foreach (var xRefPipe in oItem.Pipes)
                    {
                        if (!xThisGroup.PipeModelExists(xRefPipe))
                        {
                            PipeModel xNewPipeModel = new PipeModel("", "");
                            xNewPipeModel.Clone(xRefPipe);
                            xThisGroup.Pipes.Add(xNewPipeModel);
                        }
                    }
                }
            }
            #endregion

            #region Pipe Bends
            // Bends, reducers, tees and flanges are matched by DN alone. An existing entry is
            // never updated, even if the other library's entry with the same DN holds different
            // items or sizes.
            foreach (var xOtherPipeBend in other.PipeBends)
            {
                // Se a curva já existe não faz nada, evitando repetições por parte do usuário
                if (PipeBendNameExists(xOtherPipeBend.DN)) continue;

                // Se a curva ainda não existe, clona
                PipeBend xNewPipeBend = new PipeBend("");
                xNewPipeBend.Clone(xOtherPipeBend);
                this.PipeBends.Add(xNewPipeBend);
            }
            #endregion

            #region Pipe Reducers
            foreach (var xOtherPipeReducer in other.PipeReducers)
            {
                // Se o redutor já existe não faz nada, evitando repetições por parte do usuário
                if (PipeReducerNameExists(xOtherPipeReducer.DN)) continue;

                // Se o redutor ainda não existe, clona
                PipeReducer xNewPipeReducer = new PipeReducer("");
                xNewPipeReducer.Clone(xOtherPipeReducer);
                this.PipeReducers.Add(xNewPipeReducer);
            }
            #endregion

            #region Welding Tees
            foreach (var xOtherWeldingTee in other.WeldingTees)
            {
                // Se o Tee já existe não faz nada, evitando repetições por parte do usuário
                if (WeldingTeeNameExists(xOtherWeldingTee.DN)) continue;

                // Se o Tee ainda não existe, clona
                WeldingTee xNewWeldingTee = new WeldingTee("");
                xNewWeldingTee.Clone(xOtherWeldingTee);
                this.WeldingTees.Add(xNewWeldingTee);
            }
            #endregion

            #region Flanges
            foreach (var xOtherFlange in other.Flanges)
            {
                // Se o flange já existe não faz nada, evitando repetições por parte do usuário
                if (FlangeNameExists(xOtherFlange.DN)) continue;

                // Se o flange ainda não existe, clona
                PipeFlange xFlange = new PipeFlange("");
                xFlange.Clone(xOtherFlange);
                this.Flanges.Add(xFlange);
            }
            #endregion
        }


        #region File Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadFromFile(string aFilename)
        {
            // A missing file is created from the current contents, which resets Version to 1. The
            // method still returns false, so callers can tell that nothing was loaded.
            if (!File.Exists(aFilename))
            {
                SaveToFile(aFilename);
                return false;
            }

            try
            {
                // A file holding the JSON literal null gives a null result; Clone then throws, and
                // false is returned.
                var xRefLibrary = JsonConvert.DeserializeObject<PipingLibraryModel>(File.ReadAllText(aFilename));
                // Clone replaces every list, so entries that were in memory before a successful
                // load are discarded.
                this.Clone(xRefLibrary);
            }
            catch (Exception)
            {
                // Any read, parse or copy error is swallowed and reported only as false.
                return false;
            }


            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveToFile(string aFilename)
        {
            // This changes the Version of the live instance as well as the Version written to the
            // file.
            this.Version = 1;

            // Every exception is shown in a message. The content
            // is serialized before the old file is deleted, but an error while writing after the
            // delete leaves no file behind.
            try
            { 
                string contents = JsonConvert.SerializeObject(this);
                if (File.Exists(aFilename))
                {
                    File.Delete(aFilename);   
                }
                File.WriteAllText(aFilename, contents);    
            }
            catch (Exception e)
            {
                // Errors are shown with the WPF message box and are not rethrown, so callers get
                // no signal that the save failed.
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        #endregion

        #region Pipe Groups Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeGroupModel AddPipeGroup(string aGroupName)
        {
            // No duplicate check is done here. Callers that need unique names must test
            // PipeGroupNameExists first.
            var ret = new PipeGroupModel(aGroupName);
            PipeGroups.Add(ret);
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeGroupModel GetPipeGroupByName(string aGroupName)
        {
            PipeGroupModel ret = null;
            // Returns the first group whose DN equals the name exactly, case included, or null
            // when no group matches.
            foreach (var item in PipeGroups)
            {
                if (item.DN == aGroupName)
                {
                    ret = item;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Obtém o grupo de tubulação com base nas dimensões do tubo, utilizado para identificar o grupo de tubulação de referência
        /// Atenção, a biblioteca de tubos de referência pode ter tubos de outras normas mais de uma vez com a mesma dimensão mas com nomes diferentes
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeGroupModel GetPipeGroupByDimensions(double aDiameter, double aThickness, Model aModel)
        {
            // The break leaves only the inner loop, so the outer loop goes on through later
            // groups. If several groups contain a pipe that matches, ret ends up as the last of
            // them.
            PipeGroupModel ret = null;
            foreach (var xGroup in PipeGroups)
            {
                foreach (var xPipe in xGroup.Pipes)
                {
                    // The thickness below is also converted with UNIT.Diameter. Both stored values
                    // are turned into MKS, so aDiameter and aThickness must already be in MKS.
                    // Equal is called with a tolerance of 0.0001 in those units.
                    double refDiam = aModel.Units.ConvertToMKS(UNIT.Diameter, xPipe.OutsideDiameter);
                    double refThickness = aModel.Units.ConvertToMKS(UNIT.Diameter, xPipe.Thickness);
                    if (Obdanix.Helper.Compare.Equal(refDiam, aDiameter, 0.0001))
                    {
                        if (Obdanix.Helper.Compare.Equal(refThickness, aThickness, 0.0001))
                        {
                            ret = xGroup;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Obtém o tubo com os diâmetros, espessura e peso indicados, caso exista, retorna nulo caso contrário
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeModel GetPipeModelByDimensions(double aDiameter, double aThickness, double aLinearMass, Model aModel)
        {
            // Returns the first pipe, in group order and then in pipe order, whose diameter,
            // thickness and linear mass all match within 0.0001 after conversion to MKS.
            foreach(var xFirstGroup in PipeGroups)
            {
                foreach(var xRef in xFirstGroup.Pipes)
                {
                    double refDiam = aModel.Units.ConvertToMKS(UNIT.Diameter, xRef.OutsideDiameter);
                    double refThickness = aModel.Units.ConvertToMKS(UNIT.Diameter, xRef.Thickness);
                    double refLinearMass = aModel.Units.ConvertToMKS(UNIT.LinearMass, xRef.LinearMass); 

                    if (Obdanix.Helper.Compare.Equal(refDiam, aDiameter, 0.0001))
                    {
                        if (Obdanix.Helper.Compare.Equal(refThickness, aThickness, 0.0001))
                        {
                            if (Obdanix.Helper.Compare.Equal(refLinearMass, aLinearMass, 0.0001))
                            {
                                return xRef;
                            }
                        }
                    }
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeModel GetPipeModelByNameAndSchedule(string aPipeGroupName, string aSchedule)
        {
            PipeModel xRet = null;
            foreach (var xGroup in PipeGroups)
            {
                // The search does not stop at the first group with a matching DN. If that group
                // has no pipe with the schedule, later groups with the same DN are searched too.
                if (xGroup.DN == aPipeGroupName)
                {
                    foreach (var xPipe in xGroup.Pipes)
                    {
                        if (xPipe.PN == aSchedule)
                        {
                            xRet = xPipe;
                            return xRet;
                        }
                    }
                }
            }
            return xRet;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeModel GetFirstPipeModelByName(string aPipeGroupName)
        {
            PipeModel ret = null;
            foreach (var item in PipeGroups)
            {
                // Groups without pipes are skipped before the name is tested, so a later group
                // with the same DN that does have pipes can supply the result.
                if (item.Pipes.Count <= 0) continue;
                if (item.DN == aPipeGroupName)
                {
                    ret = item.Pipes[0];
                    break;
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePipeGroup(PipeGroupModel aPipeGroup)
        {
            // Removes the first element that List.Remove finds equal to the argument. Nothing
            // happens if there is no such element.
            PipeGroups.Remove(aPipeGroup);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeGroupNameExists(string aPipeGroupName, bool AddIndexInName)
        {
            // Returns true if any group's DN equals the name being tested. The loop goes on after
            // a hit, but the result stays true.
            bool ret = false;
            foreach (var group in PipeGroups)
            {
                string compare;
                // With the index flag set, the tested name gets the next position number as a
                // prefix. Example: with 3 groups and the name "A", the tested value is "4-A". The
                // prefix is the same on every pass, because it depends only on the count.
                if (AddIndexInName)
                    compare = ((this.PipeGroups.Count + 1).ToString()) +"-"+ aPipeGroupName;
                else
                    compare = aPipeGroupName;

                if (group.DN == compare)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// verifica se um nome não pode ser usado/já está em uso
        /// Pode ser um nome de curva, reducer, tee ou flange
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeGroupNameUsed(string aPipeName)
        {
            // Only bends, reducers, tees and flanges are checked. A name already used by a pipe
            // group does not make this return true.
            bool xRet = false;

            if (PipeBendNameExists(aPipeName))
                xRet = true;
            else if (PipeReducerNameExists(aPipeName))
                xRet = true;
            else if (this.WeldingTeeNameExists(aPipeName))
                xRet = true;
            else if (this.FlangeNameExists(aPipeName))
                xRet = true;

            return xRet;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFirstPipeModelPNofGroup(string aPipeGrouplName)
        {
            string ret = "";
            foreach (var item in PipeGroups)
            {
                // Stops at the first group with a matching DN and returns whatever GetFirstModelPN
                // gives for it. Returns "" if no group has that DN.
                if (item.DN == aPipeGrouplName)
                {
                    ret = item.GetFirstModelPN();
                    break;
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAllPNOfGroup(string aPipeGrouplName)
        {
            var pipeList = new List<string>();

            foreach (var item in PipeGroups)
            {
                // Only the first group with the DN is read. Its PN values are returned in list
                // order, duplicates included.
                if (item.DN == aPipeGrouplName)
                {
                    foreach (var xPipe in item.Pipes)
                        pipeList.Add(xPipe.PN);

                    break;
                }
            }
            return pipeList;
        }
        #endregion Pipe Groups

        #region PipeBend

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeBend AddPipeBend(string aPipeName)
        {
            // Like the other Add methods, this does not check for duplicates. The matching
            // NameExists method is the guard that callers should use first.
            var pipe = new PipeBend(aPipeName);
            PipeBends.Add(pipe);
            return pipe;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePipeBend(PipeBend aPipeBend)
        {
            PipeBends.Remove(aPipeBend);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeBendNameExists(string aPipeBendName)
        {
            bool ret = false;
            // Returns true if any bend has this exact DN. The scan always runs through the whole
            // list.
            foreach (var pipeBend in PipeBends)
            {
                if (pipeBend.DN == aPipeBendName)
                {
                    ret = true;
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeBend GetPipeBendByName(string aPipeBendName)
        {
            PipeBend ret = null;
            foreach (var item in PipeBends)
            {
                if (item.DN == aPipeBendName)
                {
                    ret = item;
                    break;
                }
            }
            return ret;
        }

        #endregion PipeBend

        #region Pipe Reducers

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeReducer AddPipeReducer(string aPipeName)
        {
            var pipe = new PipeReducer(aPipeName);
            PipeReducers.Add(pipe);
            return pipe;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeletePipeReducer(PipeReducer aPipeReducer)
        {
            PipeReducers.Remove(aPipeReducer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PipeReducerNameExists(string aPipeName)
        {
            bool ret = false;
            foreach (var reducer in PipeReducers)
            {
                if (reducer.DN == aPipeName)
                {
                    ret = true;
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeReducer GetReducerByName(string aPipeName)
        {
            PipeReducer ret = null;
            foreach (var item in PipeReducers)
            {
                if (item.DN == aPipeName)
                {
                    ret = item;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the given name followed by every DN one reducer away from it, whether the name
        /// is the reducer's large end (its DN) or one of its item ends. Neighbours of neighbours
        /// are not followed. Example: reducers "4"→{"3","2"} and "6"→{"4"} give ["4","3","2","6"]
        /// for "4". IndexOf keeps each name from appearing twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> FindCompatibleDNFromReducers(string aPipeName)
        {
            List<string> retList = new List<string>();
            retList.Add(aPipeName);

            foreach (var LReducer in this.PipeReducers)
            {
                // O LPipeName tem redutor por este lado, mas o redutor pode terminar em um lado inferior, que por sua vez pode ter redutor
                if (LReducer.DN == aPipeName)
                {
                    // para cada redutor encontrado a partir de LPipeName, adiciona o nome do Item na lista de retorno
                    foreach (PipeReducerItem LReducerItem in LReducer.Items)
                    {
                        if (retList.IndexOf(LReducerItem.DN) == -1) retList.Add(LReducerItem.DN);
                    }
                }
                else // O LPipeName pode ser de um lado inferior, portanto precisa verificar no Item se ele existe
                {
                    // para cada redutor encontrado a partir de LPipeName, adiciona o nome do Reducer na lista de retorno
                    foreach (PipeReducerItem LReducerItem in LReducer.Items)
                    {
                        if (LReducerItem.DN == aPipeName)
                        {
                            if (retList.IndexOf(LReducer.DN) == -1) retList.Add(LReducer.DN);
                        }
                    }
                }
            }
            return retList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetReducerLength(string aSourcePipeName, string aTargetPipeName)
        {
            // Either name may be the reducer's DN. The first pass treats the source as the
            // reducer, and the second pass, with the roles swapped, runs only while the result is
            // still 0. Example: with reducer "6" holding item "4" of Length 0.2, the call
            // ("4","6") fails the first pass and returns 0.2 from the second. An item whose stored
            // Length is 0 is indistinguishable from a miss, and the result is 0 when neither pass
            // matches.
            double ret = 0;
            PipeReducer xReducer = null;
            PipeReducerItem xItemSource = null;
            PipeReducerItem xItemTarget = null;

            // aSourcePipeName é o redutor, procura o item de aTargetPipeName
            xReducer = GetReducerByName(aSourcePipeName);
            if (xReducer != null)
            {
                xItemTarget = xReducer.GetItemByName(aTargetPipeName);
                if (xItemTarget != null)
                    ret = xItemTarget.Length;
            }

            if (ret == 0)
            { // aTargetPipeName é o redutor, procura o item de aSourcePipeName
                xReducer = GetReducerByName(aTargetPipeName);
                if (xReducer != null)
                {
                    xItemSource = xReducer.GetItemByName(aSourcePipeName);
                    if (xItemSource != null)
                        ret = xItemSource.Length;
                }
            }

            return ret;
        }

        #endregion Pipe Reducers

        #region WeldingTee

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeldingTee AddWeldingTee(string aPipeName)
        {
            var pipe = new WeldingTee(aPipeName);
            WeldingTees.Add(pipe);
            return pipe;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteWeldingTee(WeldingTee aWeldingTee)
        {
            WeldingTees.Remove(aWeldingTee);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public WeldingTee GetWeldingTeeByName(string aPipeName)
        {
            WeldingTee ret = null;
            foreach (var item in WeldingTees)
            {
                if (item.DN == aPipeName)
                {
                    ret = item;
                    break;
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WeldingTeeNameExists(string aPipeName)
        {
            bool ret = false;
            foreach (var tee in WeldingTees)
            {
                if (tee.DN == aPipeName)
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Finds a tee whose DN is the collector and that has a branch named aBranchName. Collector
        /// length comes from the tee, while branch length and mass come from the branch. Tees with
        /// the same DN are searched in order until one has the branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WeldingTeeExists(string aCollectorName, string aBranchName, out double aCollectorLength, out double aBranchLength, out double aMass)
        {
            foreach (var item in WeldingTees)
            {
                if (item.DN == aCollectorName)
                {
                    foreach (var branch in item.Branches)
                    {
                        if (branch.DN == aBranchName)
                        {
                            aCollectorLength = item.Length;
                            aBranchLength = branch.Length;
                            aMass = branch.Mass;
                            return true;
                        }
                    }
                }
            }
            // The out values are zeroed on a miss, as C# requires them to be assigned on every
            // return path.
            aCollectorLength = 0;
            aBranchLength = 0;
            aMass = 0;
            return false;
        }

        #endregion WeldingTee

        #region Flanges
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeFlange AddFlange(string aPipeName)
        {
            var pipe = new PipeFlange(aPipeName);
            Flanges.Add(pipe);
            return pipe;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteFlange(PipeFlange aFlange)
        {
            Flanges.Remove(aFlange);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool FlangeNameExists(string aPipeName)
        {
            // Returns true if any flange has this exact DN. The whole list is scanned either way.
            bool ret = false;
            foreach (var flange in Flanges)
            {
                if (flange.DN == aPipeName)
                {
                    ret = true;
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PipeFlange GetFlangeByName(string aPipeName)
        {
            PipeFlange result = null;
            foreach (var item in Flanges)
            {
                if (item.DN == aPipeName)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        #endregion Flanges

        // Helpers


        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAscendantPipeSizes(double max = 99999999.0)
        {
            // Both overloads that take no list work on this library's own groups, with the large
            // default acting as "no upper limit".
            return GetAscendantPipeSizes(this.PipeGroups, max);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<double> GetAscendantPipeDiameters(double max = 99999999.0)
        {
            return GetAscendantPipeDiameters(this.PipeGroups, max);
        }

        /// <summary>
        /// Retorna uma lista de tamanhos em ordem crescente, por exemplo 3/8, 1/2, 2, 4, 6...22, 24, 26
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetAscendantPipeSizes(List<PipeGroupModel> aPipeGroups, double max = 99999999.0)
        {
            // primeiro cria uma lista com todas as strings
            var oRet = new List<string>();
            // Works as a selection sort. Each pass picks the not-yet-taken group, with at least
            // one pipe, that has the smallest first-pipe OutsideDiameter below max. Example:
            // groups "2"(60.3), "1/2"(21.3) and "4"(114.3) with max 100 give ["1/2","2"]. The
            // third pass finds nothing under 100 and adds nothing. The work grows with the square
            // of the group count.
            double minParcial = 99999999.0; double oDiam;
            for (int i = 0; i < aPipeGroups.Count; i++) // para cada item da lista de referência
            {
                minParcial = 99999999.0;
                string minParcialStr = "";
                foreach (var oGroup in aPipeGroups) // para cada item da lista de referência
                {
                    // Once a DN is in the result, every group with that DN is excluded, so
                    // duplicate DNs appear only once. Groups without pipes are never picked.
                    if (oRet.IndexOf(oGroup.DN) == -1 && oGroup.Pipes.Count > 0) // se ele ainda não foi ordenado na lista ret, adiciona.
                    {
                        oDiam = oGroup.Pipes[0].OutsideDiameter;
                        // The strict comparison means that when two groups have equal diameters,
                        // the earlier one in the list is taken first. A diameter equal to max, or
                        // of 99999999 or more, is never picked. Diameters are in the stored units,
                        // with no conversion.
                        if (oDiam < minParcial && oDiam < max)
                        {
                            minParcial = oDiam;
                            minParcialStr = oGroup.DN;
                        }
                    }
                }
                // An empty minParcialStr marks a pass that found no candidate, so fewer entries
                // than groups can come back.
                if (minParcialStr != "")
                    oRet.Add(minParcialStr);
            }
            return oRet;
        }

        /// <summary>
        /// Retorna uma lista de diâmetros em ordem crescente
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<double> GetAscendantPipeDiameters(List<PipeGroupModel> aPipeGroups, double max = 99999999.0)
        {
            // retDN records which DNs have been taken, so the same selection as in
            // GetAscendantPipeSizes can run while only the diameters are returned. Index i of the
            // result matches index i of the size list built with the same arguments.
            var retDN = new List<string>();
            var ret = new List<double>();
            double minParcial = 99999999.0;
            for (int i = 0; i < aPipeGroups.Count; i++) // para cada item da lista de referência
            {
                minParcial = 99999999.0;
                double oDiam;
                string minParcialStr = "";

                foreach (var oGroup in aPipeGroups) // para cada item da lista de referência
                {
                    if (retDN.IndexOf(oGroup.DN) == -1 && oGroup.Pipes.Count > 0) // se ele ainda não foi ordenado na lista ret, adiciona.
                    {
                        oDiam = oGroup.Pipes[0].OutsideDiameter;
                        if (oDiam < minParcial && oDiam < max)
                        {
                            minParcial = oDiam;
                            minParcialStr = oGroup.DN;
                        }
                    }
                }
                if (minParcialStr != "")
                {
                    retDN.Add(minParcialStr);
                    ret.Add(minParcial);
                }
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string FindSmallestPipeSize()
        {
            string ret = "";

            // Returns "" if no group has any pipes, because the sorted list is then empty.
            var retArray = GetAscendantPipeSizes(this.PipeGroups);
            if (retArray.Count > 0)
                ret = retArray[0];

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double FindPipeDiameterByName(string aDN)
        {
            double ret = 0;

            // A group with a matching DN but no pipes is skipped, and the search moves on to later
            // groups. Returns 0 if none has a pipe. The value is in stored units.
            foreach (var group in PipeGroups)
            {
                if (group.DN == aDN)
                {
                    if (group.Pipes.Count > 0)
                    {
                        ret = group.Pipes[0].OutsideDiameter;
                        break;
                    }
                }
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetFlangeNominalPressionBySize(string aDN)
        {
            var retList = new List<string>();

            foreach (var flange in Flanges)
            {
                // Only the first flange with this DN is used, because of the break below. Its PN
                // values come back in item order.
                if (flange.DN == aDN)
                {
                    foreach (FlangePressionItem item in flange.Items)
                    {
                        retList.Add(item.PN);
                    }
                    break;
                }
            }

            return retList;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlangePressionItem GetFlangeRatingBySizeAndNominalPression(string aDN, string aPN)
        {
            FlangePressionItem ret = null;

            foreach (var flange in Flanges)
            {
                // Only the first flange with the DN is searched. If it has no item with aPN, the
                // break stops the search and null is returned, even if a later flange with the
                // same DN has such an item.
                if (flange.DN == aDN)
                {
                    foreach (FlangePressionItem item in flange.Items)
                    {
                        if (item.PN == aPN)
                        {
                            ret = item;
                            return ret;
                        }
                    }
                    break;
                }
            }

            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<FlangeType> GetFlangeTypeBySizeAndNominalPression(string aDN, string aPN)
        {
            var retList = new List<FlangeType>();

            foreach (var flange in Flanges)
            {
                if (flange.DN == aDN)
                {
                    // Types are collected from every item in the first matching flange whose PN
                    // equals aPN, so repeated PN entries add all of their types.
                    foreach (FlangePressionItem item in flange.Items)
                    {
                        if (item.PN == aPN)
                        {
                            foreach (FlangeTypeItem flangeType in item.Types)
                            {
                                retList.Add(flangeType.Type);
                            }
                        }
                    }
                    break;
                }
            }

            return retList;
        }
    }
}
