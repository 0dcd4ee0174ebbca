/*
 * Loads a shell mesh from a line-based text file into nodes, shells and group lookups, then builds
 * a colored Eyeshot block for display and passes group visibility and color on to related groups.
 * LoadFromMSH clears nodes and shells and makes three passes over the same list of lines.
 * ReadGroups maps ids to ShellGroup entries already held in groups, ReadNodes creates ShellNode
 * objects plus an id lookup, and ReadElements turns element lines into Shell objects using both
 * results. Each pass is a flag-driven state machine keyed on exact marker lines and on counts read
 * from header lines. BuildEntity computes per-node results and their min/max range through
 * ComputeColors and hands that range to every shell; several steps depend on what
 * StrategyVisitorWrapper.CreateModel returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using System.IO;
using System.Globalization;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Obdanix.Wrappers;
using HelperGeometry = Obdanix.Helper.Geometry;

namespace Obdanix.FEA
{
    /// <summary>
    /// ShellMesh object
    /// </summary>
    public class ShellMesh
    {
        /// <summary>
        /// Used both as the name of the Block built in BuildEntity and as the name the
        /// BlockReference points to.
        /// </summary>
        public String name;

        /// <summary>
        /// Filled by ReadNodes in file order; a node id repeated in the file appears here only
        /// once, as its first occurrence.
        /// </summary>
        public List<ShellNode> nodes;

        /// <summary>
        /// Filled by ReadElements; only elements whose nodes all exist and do not coincide within
        /// the tolerance are added.
        /// </summary>
        public List<Shell> shells;

        /// <summary>
        /// Must be filled by the caller before LoadFromMSH, because FindGroup looks group ids up
        /// here; LoadFromMSH does not clear it.
        /// </summary>
        public List<ShellGroup> groups;

        /// <summary>
        /// Lowest and highest node result found by ComputeColors, passed to each Shell.BuildEntity;
        /// LoadFromMSH resets them to double.MaxValue and double.MinValue.
        /// </summary>
        public double min;
        public double max;

        /// <summary>
        /// Starts with empty node, shell and group lists; nothing is read until LoadFromMSH is
        /// called.
        /// </summary>
        public ShellMesh(String aName)
        {
            name = aName;
            nodes = new List<ShellNode>();
            shells = new List<Shell>();
            groups = new List<ShellGroup>();
        }

        #region Private Methods
        /// <summary>
        /// Runs only when StrategyVisitorWrapper.CreateModel(44) returns true; otherwise min, max
        /// and node colors keep whatever values they already had.
        /// </summary>
        private void ComputeColors(PlotMode aPlotMode, Color aDefaultColor)
        {
            if (StrategyVisitorWrapper.CreateModel(44))
            {
                // Seeding with the extreme values lets the first node replace both; with no nodes
                // they stay inverted, so max > min is false and the default-color loop simply does
                // nothing.
                min = double.MaxValue;
                max = double.MinValue;

                foreach (ShellNode shellNode in nodes)
                {
                    // Each node must compute its currentResult for the chosen plot mode before it
                    // can take part in the range.
                    shellNode.ComputeResult(aPlotMode);
                    min = Math.Min(min, shellNode.currentResult);
                    max = Math.Max(max, shellNode.currentResult);
                }

                // Example: results 2, 5 and 9 give min 2 and max 9, and each node is colored
                // within that range; if all results are equal there is no range to scale, so every
                // node gets aDefaultColor.
                if (max > min)
                {
                    foreach (ShellNode shellNode in nodes)
                    {
                        shellNode.ComputeColor(min, max, aPlotMode);
                    }
                }
                else
                {
                    foreach (ShellNode shellNode in nodes)
                    {
                        shellNode.color = aDefaultColor;
                    }
                }
            }
        }
        #endregion Private Methods

        #region Public Methods

        //Builds the actual graphical representation.
        public void BuildEntity(EntityList aSceneEntityList, BlockKeyedCollection aSceneBlockList, PlotMode aPlotMode, double aFactor, Color aDefaultColor)
        {
            // Must run first, since the min and max it sets are passed to every shell below.
            ComputeColors(aPlotMode, aDefaultColor);

            // The block is registered under the mesh name, and the BlockReference added afterwards
            // refers to it by that same name.
            Block block = new Block(name, 0, 0, 0);

            // Each shell adds its own geometry to the shared block, using the mesh-wide range so
            // colors are comparable across shells.
            foreach (Shell shell in shells)
                shell.BuildEntity(min, max, block, aPlotMode, aFactor);

            // The block is added to the scene's block list before the reference that names it goes
            // into the entity list.
            aSceneBlockList.Add(block);
            aSceneEntityList.Add(new BlockReference(name));
        }

        public void LoadFromMSH(String aFilename, bool aDummyValues = false)
        {
            List<String> data = new List<String>();

            // groups is left alone here because the group passes below look ids up in it.
            shells.Clear();
            nodes.Clear();

            min = double.MaxValue;
            max = double.MinValue;

            // A missing file leaves nodes and shells empty and min and max at their reset values,
            // with no exception.
            if (File.Exists(aFilename))
            {
                data = new List<string>(File.ReadAllLines(aFilename));

                // Groups are read first because ReadElements needs the four id-to-group maps;
                // nodes come next because elements refer to nodes by id.
                ReadGroups(data, out Dictionary<Int32, ShellGroup> shellGroups, out Dictionary<Int32, ShellGroup> surfaceGroups, out Dictionary<Int32, ShellGroup> loadgroups, out Dictionary<Int32, ShellGroup> disgroups);

                Dictionary<Int32, ShellNode> id_node = ReadNodes(data, aDummyValues);

                ReadElements(data, id_node, shellGroups, surfaceGroups, loadgroups, disgroups);
            }
        }
        #endregion Public Methods

        #region Private Methods 

        /// <summary>
        /// Scans from the top until "$end_meshsub"; the line after "$meshsub" holds four counts,
        /// and the sections that follow are read in order, each taking as many lines as its count.
        /// When CreateModel(48) returns false all four maps come back null.
        /// </summary>
        private void ReadGroups(List<String> data, out Dictionary<Int32, ShellGroup> shellGroups, out Dictionary<Int32, ShellGroup> surfaceGroups, out Dictionary<Int32, ShellGroup> loadgroups, out Dictionary<Int32, ShellGroup> disgroups)
        {
            if (StrategyVisitorWrapper.CreateModel(48))
            {
                shellGroups = new Dictionary<Int32, ShellGroup>();
                surfaceGroups = new Dictionary<int, ShellGroup>();
                loadgroups = new Dictionary<int, ShellGroup>();
                disgroups = new Dictionary<int, ShellGroup>();
                bool b_mesh_elem = false;
                bool b_surf_elem = false;
                bool b_load_elem = false;
                bool b_disp_elem = false;
                bool b_grid_point = false;
                int shell_elem = 0;
                int surf_elem = 0;
                int load_elem = 0;
                int disp_elem = 0;
                foreach (String line in data)
                {
                    // Markers must match the whole line exactly; a marker with extra spaces is
                    // treated as a data line.
                    if (line == @"$end_meshsub")
                        break;

                    else if (line == @"$meshsub")
                        b_mesh_elem = true;

                    else if (b_mesh_elem)
                    {
                        // Header line with four counts. Example: "2 1 0 0" means two grid lines,
                        // then one surface line, with no load or displacement lines.
                        List<Double> values = ParseValues(line);

                        shell_elem = (Int32)values[0];
                        surf_elem = (Int32)values[1];
                        load_elem = (Int32)values[2];
                        disp_elem = (Int32)values[3];

                        b_mesh_elem = false;

                        // The first section with a non-zero count is switched on, so the next data
                        // line goes to it.
                        b_grid_point = shell_elem > 0;
                        b_surf_elem = !b_grid_point && surf_elem > 0;
                        b_load_elem = !b_surf_elem && load_elem > 0;
                        b_disp_elem = !b_load_elem && disp_elem > 0;
                    }

                    else if (b_grid_point)
                    {
                        if (shell_elem > 0)
                        {
                            List<Double> values = ParseValues(line);
                            // Grid lines are used only when they hold exactly five values: key at
                            // index 0 and group id at index 4; other lines still use up one count.
                            if (values.Count == 5)
                            {
                                Int32 id_node = (Int32)values[0];
                                Int32 id_group = (Int32)values[4];
                                ShellGroup shellgroup = FindGroup(id_group);
                                // Ids that match no entry in groups are skipped; adding a key that
                                // is already in the map makes Dictionary.Add throw
                                // ArgumentException.
                                if (shellgroup != null)
                                    shellGroups.Add(id_node, shellgroup);
                            }
                            // When the grid count reaches zero the next non-empty section becomes
                            // active.
                            shell_elem--;
                            if (shell_elem == 0)
                            {
                                b_grid_point = false;
                                b_surf_elem = surf_elem > 0;
                                b_load_elem = !b_surf_elem && load_elem > 0;
                                b_disp_elem = !b_load_elem && disp_elem > 0;
                            }
                        }
                    }

                    else if (b_surf_elem)
                    {
                        if (surf_elem > 0)
                        {
                            // Surface lines carry the key at index 0 and the group id at index 8;
                            // a line with fewer than nine values throws
                            // ArgumentOutOfRangeException.
                            List<Double> values = ParseValues(line);
                            Int32 id_node = (Int32)values[0];
                            Int32 id_group = (Int32)values[8];
                            ShellGroup shellgroup = FindGroup(id_group);
                            if (shellgroup != null)
                                surfaceGroups.Add(id_node, shellgroup);
                            surf_elem--;
                            if (surf_elem == 0)
                            {
                                b_surf_elem = false;
                                // After the surface section, load lines are read if any were
                                // counted, otherwise displacement lines.
                                b_load_elem = load_elem > 0;
                                b_disp_elem = !b_load_elem && disp_elem > 0;
                            }
                        }
                    }

                    else if (b_load_elem)
                    {
                        if (load_elem > 0)
                        {
                            // Load lines use the same layout as surface lines: key at index 0,
                            // group id at index 8.
                            List<Double> values = ParseValues(line);
                            Int32 id_node = (Int32)values[0];
                            Int32 id_group = (Int32)values[8];
                            ShellGroup shellgroup = FindGroup(id_group);
                            if (shellgroup != null)
                                loadgroups.Add(id_node, shellgroup);
                            load_elem--;
                            if (load_elem == 0)
                            {
                                b_load_elem = false;
                                b_disp_elem = disp_elem > 0;
                            }
                        }
                    }

                    else if (b_disp_elem)
                    {
                        if (disp_elem > 0)
                        {
                            // Displacement lines use the same layout; once the count reaches zero,
                            // the next line only switches this section off.
                            List<Double> values = ParseValues(line);
                            Int32 id_node = (Int32)values[0];
                            Int32 id_group = (Int32)values[8];
                            ShellGroup shellgroup = FindGroup(id_group);
                            if (shellgroup != null)
                                disgroups.Add(id_node, shellgroup);
                            disp_elem--;
                        }
                        else
                        {
                            b_disp_elem = false;
                        }
                    }
                }
            }
            else
            {
                shellGroups = null;
                surfaceGroups = null;
                loadgroups = null;
                disgroups = null;
            }
        }

        /// <summary>
        /// Scans until "$end_nodsub". After "$coordnodesub" comes one header line, then repeated
        /// blocks: a sub-header whose fourth value is the node count N, N lines of node ids, then N
        /// coordinate lines matched to those ids in the same order.
        /// </summary>
        private Dictionary<Int32, ShellNode> ReadNodes(List<String> data, Boolean aDummyValues)
        {
            Dictionary<Int32, ShellNode> id_node = new Dictionary<Int32, ShellNode>();
            bool b_cordenadas_comb = false;
            bool b_first_sub_coordenadas = false;
            bool b_sub_coordenadas = false;
            bool b_ord_nodes = false;
            int nnodes = 0;
            int nodesinsub = 0;
            List<Int32> idNodes = new List<Int32>();
            // Every coordinate is multiplied by this factor, so a file value of 2500 becomes 2.5.
            double unitconversion = 0.001;
            foreach (String line in data)
            {
                if (line == @"$end_nodsub")
                    break;

                if (line == @"$coordnodesub")
                    b_cordenadas_comb = true;

                else if (b_cordenadas_comb)
                {
                    List<Double> values = ParseValues(line);
                    double id_subcord = values[0];
                    // This count is replaced as soon as the next sub-header is read.
                    nodesinsub = (Int32)values[1];
                    b_cordenadas_comb = false;
                    b_first_sub_coordenadas = true;
                }

                else if (b_first_sub_coordenadas)
                {
                    List<Double> values = ParseValues(line);
                    double n_rotacional = values[0];
                    // The fourth value (index 3) sets how many id lines and coordinate lines
                    // follow; with a count of zero the parser keeps waiting for another
                    // sub-header.
                    nnodes = (Int32)values[3];
                    nodesinsub = nnodes;
                    b_first_sub_coordenadas = nodesinsub == 0;
                    b_sub_coordenadas = nodesinsub > 0;
                    // Ids are collected per block, so the list starts empty for each block.
                    idNodes.Clear();
                }

                else if (b_sub_coordenadas)
                {
                    Int32 idnode;
                    // The whole line is parsed as one integer; leading and trailing spaces are
                    // allowed, and a line that fails to parse gives id 0.
                    Int32.TryParse(line, out idnode);
                    idNodes.Add(idnode);
                    nodesinsub--;
                    // nodesinsub counts down to zero here, then serves as an index from 0 upward
                    // while the coordinate lines are paired with ids.
                    if (nodesinsub == 0)
                    {
                        b_sub_coordenadas = false;
                        b_ord_nodes = true;
                    }
                }

                else if (b_ord_nodes)
                {

                    List<Double> values = ParseValues(line);
                    // Example: ids [7, 3, 7] give nodes 7 and 3 from the first two coordinate
                    // lines; the third line is skipped because id 7 already exists, but the index
                    // still advances.
                    if (!id_node.ContainsKey(idNodes[nodesinsub]))
                    {
                        ShellNode node = new ShellNode(idNodes[nodesinsub], values[0] * unitconversion, values[1] * unitconversion, values[2] * unitconversion);

                        // Dummy values come from height alone: Z = 10 gives Ux 4, Uy 4, Uz 2 and
                        // Stress 1.
                        if (aDummyValues)
                        {
                            node.Ux = node.coor.Z * 0.4;
                            node.Uy = node.coor.Z * 0.4;
                            node.Uz = node.coor.Z * 0.2;
                            node.Stress = node.coor.Z * 0.1;
                        }

                        nodes.Add(node);
                        id_node.Add(idNodes[nodesinsub], node);
                    }
                    nodesinsub++;
                    // After N coordinate lines the parser goes back to waiting for the next
                    // block's sub-header.
                    if (nodesinsub == nnodes)
                    {
                        b_ord_nodes = false;
                        b_first_sub_coordenadas = true;
                    }
                }
            }

            return id_node;
        }


        /// <summary>
        /// The body runs only when CreateModel(52) returns false. After "$mesh_elem" one header
        /// line is skipped; then each group header (group type, group id, node code, element count)
        /// is followed by that many element lines, until "$end_meshsub".
        /// </summary>
        private void ReadElements(List<string> data, Dictionary<int, ShellNode> id_node, Dictionary<int, ShellGroup> shellGroups, Dictionary<int, ShellGroup> surfaceGroups, Dictionary<int, ShellGroup> loadgroups, Dictionary<int, ShellGroup> disgroups)
        {
            if (StrategyVisitorWrapper.CreateModel(52))
            {
            }
            else
            {

                bool b_elements = false;
                bool b_elem = false;
                bool b_get_elem = false;

                int numnodes = 0;

                ShellGroup group = null;
                int nelements = 0;
                Double tolerance = 0.000001;
                foreach (String line in data)
                {
                    if (line == @"$end_meshsub")
                        break;

                    if (line == @"$mesh_elem")
                        b_elements = true;

                    else if (b_elements)
                    {
                        List<Double> values = ParseValues(line);
                        // Only the second value is read from this line, and nothing later uses it.
                        Int32 numelem = (Int32)values[1];
                        b_elements = false;
                        b_elem = true;
                    }

                    else if (b_elem)
                    {
                        List<Double> values = ParseValues(line);
                        Int32 typegroup = (Int32)values[0];
                        Int32 idgroup = (Int32)values[1];

                        group = null;
                        // The group type picks the map to search: 0 grid, 1 surface, 2 load, 3
                        // displacement; any other type, or an id not in the chosen map, leaves the
                        // group null.
                        switch (typegroup)
                        {
                            case 0:
                                group = shellGroups.ContainsKey(idgroup) ? shellGroups[idgroup] : null;
                                break;

                            case 1:
                                group = surfaceGroups.ContainsKey(idgroup) ? surfaceGroups[idgroup] : null;
                                break;

                            case 2:
                                group = loadgroups.ContainsKey(idgroup) ? loadgroups[idgroup] : null;
                                break;

                            case 3:
                                group = disgroups.ContainsKey(idgroup) ? disgroups[idgroup] : null;
                                break;
                        }

                        // The node code chooses how many node ids each element line is read for;
                        // the element count says how many lines belong to this group.
                        numnodes = (Int32)values[2];
                        nelements = (Int32)values[3];
                        b_elem = false;
                        b_get_elem = true;
                    }

                    else if (b_get_elem)
                    {
                        List<Double> twics = ParseValues(line);
                        // Node ids start at index 1 of the element line. Codes 1 and 8 build a
                        // two-node shell, codes 2 and 9 a triangle, and codes 3, 4, 7, 10, 11, 14,
                        // 16 and 19 a quad from the first four ids; any other code adds nothing
                        // but still uses up one line.
                        switch (numnodes)
                        {
                            case 1:
                                // An id with no matching node becomes null, and the validity check
                                // then drops the element.
                                ShellNode s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                ShellNode s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                if (IsValidLine(s1, s2, tolerance))
                                {
                                    // A two-node shell passes null for its third and fourth
                                    // corners.
                                    Shell shell = new Shell(s1, s2, null, null);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 2:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                ShellNode s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                if (IsValidTriangle(s1, s2, s3, tolerance))
                                {
                                    // A triangle passes null only for the fourth corner.
                                    Shell shell = new Shell(s1, s2, s3, null);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 3:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                ShellNode s4 = id_node.ContainsKey((int)twics[4]) ? id_node[(int)twics[4]] : null;
                                if (IsValidQuad(s1, s2, s3, s4, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, s4);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 4:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                s4 = id_node.ContainsKey((int)twics[4]) ? id_node[(int)twics[4]] : null;
                                if (IsValidQuad(s1, s2, s3, s4, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, s4);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 7:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                s4 = id_node.ContainsKey((int)twics[4]) ? id_node[(int)twics[4]] : null;
                                if (IsValidQuad(s1, s2, s3, s4, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, s4);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 8:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                if (IsValidLine(s1, s2, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, null, null);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 9:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                if (IsValidTriangle(s1, s2, s3, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, null);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 10:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                s4 = id_node.ContainsKey((int)twics[4]) ? id_node[(int)twics[4]] : null;
                                if (IsValidQuad(s1, s2, s3, s4, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, s4);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 11:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                s4 = id_node.ContainsKey((int)twics[4]) ? id_node[(int)twics[4]] : null;
                                if (IsValidQuad(s1, s2, s3, s4, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, s4);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 14:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                s4 = id_node.ContainsKey((int)twics[4]) ? id_node[(int)twics[4]] : null;
                                if (IsValidQuad(s1, s2, s3, s4, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, s4);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 16:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                s4 = id_node.ContainsKey((int)twics[4]) ? id_node[(int)twics[4]] : null;
                                if (IsValidQuad(s1, s2, s3, s4, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, s4);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                            case 19:
                                s1 = id_node.ContainsKey((int)twics[1]) ? id_node[(int)twics[1]] : null;
                                s2 = id_node.ContainsKey((int)twics[2]) ? id_node[(int)twics[2]] : null;
                                s3 = id_node.ContainsKey((int)twics[3]) ? id_node[(int)twics[3]] : null;
                                s4 = id_node.ContainsKey((int)twics[4]) ? id_node[(int)twics[4]] : null;
                                if (IsValidQuad(s1, s2, s3, s4, tolerance))
                                {
                                    Shell shell = new Shell(s1, s2, s3, s4);
                                    shell.group = group;
                                    shells.Add(shell);
                                }
                                break;
                        }
                        // When this group's element lines are used up, the next line is read as
                        // another group header.
                        nelements--;
                        if (nelements == 0)
                        {
                            b_get_elem = false;
                            b_elem = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Splits on single spaces and skips the empty tokens left by repeated spaces; a token that
        /// does not parse as an invariant-culture number adds 0. Example: "1.5  abc 2e3" gives
        /// [1.5, 0, 2000]. Tabs are not treated as separators.
        /// </summary>
        private List<double> ParseValues(string line)
        {
            List<Double> coordnodos = new List<Double>();
            List<string> cords = line.Split(' ').ToList();
            foreach (String s in cords)
            {
                if (s != "")
                {
                    double cord;
                    double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out cord);
                    coordnodos.Add(cord);
                }
            }
            return coordnodos;
        }

        /// <summary>
        /// A line is valid only if both nodes exist and their coordinates are not equal within the
        /// tolerance.
        /// </summary>
        private bool IsValidLine(ShellNode s, ShellNode s2, double tolerance)
        {
            if (s == null || s2 == null)
                return false;

            return !HelperGeometry.Equal(s.coor, s2.coor, tolerance);
        }

        /// <summary>
        /// A triangle is rejected if any corner is missing or any of its three corner pairs
        /// coincides within the tolerance.
        /// </summary>
        private bool IsValidTriangle(ShellNode s, ShellNode s2, ShellNode s3, double tolerance)
        {
            if (s == null || s2 == null || s3 == null)
                return false;

            return !HelperGeometry.Equal(s.coor, s2.coor, tolerance)
                && !HelperGeometry.Equal(s.coor, s3.coor, tolerance)
                && !HelperGeometry.Equal(s2.coor, s3.coor, tolerance);
        }

        /// <summary>
        /// Rejects a quad if any corner is missing or any of its six corner pairs coincides within
        /// the tolerance.
        /// </summary>
        private bool IsValidQuad(ShellNode s, ShellNode s2, ShellNode s3, ShellNode s4, double tolerance)
        {
            if (StrategyVisitorWrapper.CreateModel(56))
            {
                if (s == null || s2 == null || s3 == null || s4 == null)
                    return false;

                return !HelperGeometry.Equal(s.coor, s2.coor, tolerance)
                    && !HelperGeometry.Equal(s.coor, s3.coor, tolerance)
                    && !HelperGeometry.Equal(s.coor, s4.coor, tolerance)
                    && !HelperGeometry.Equal(s2.coor, s3.coor, tolerance)
                    && !HelperGeometry.Equal(s2.coor, s4.coor, tolerance)
                    && !HelperGeometry.Equal(s3.coor, s4.coor, tolerance);
            }

            // When CreateModel(56) returns false the same null and pairwise checks are applied
            // here.
            if (s == null || s2 == null || s3 == null || s4 == null)
                return false;

            return !HelperGeometry.Equal(s.coor, s2.coor, tolerance)
                && !HelperGeometry.Equal(s.coor, s3.coor, tolerance)
                && !HelperGeometry.Equal(s.coor, s4.coor, tolerance)
                && !HelperGeometry.Equal(s2.coor, s3.coor, tolerance)
                && !HelperGeometry.Equal(s2.coor, s4.coor, tolerance)
                && !HelperGeometry.Equal(s3.coor, s4.coor, tolerance);
        }

        /// <summary>
        /// Linear search through groups that returns the first group with the given id, or null if
        /// none matches.
        /// </summary>
        private ShellGroup FindGroup(int id)
        {
            ShellGroup group = null;

            foreach (ShellGroup sg in groups)
            {
                if (sg.id == id)
                {
                    group = sg;
                    break;
                }
            }

            return group;
        }
        #endregion Private Methods
        #region Public Methods

        /// <summary>
        /// Returns at once when CreateModel(60) returns true. Otherwise it makes three passes in
        /// order: copy visibility to named subgroups, copy color to named subgroups, then set each
        /// intersection group's visibility from its members.
        /// </summary>
        public void UpdateGroupVisibility()
        {
            if (StrategyVisitorWrapper.CreateModel(60))
                return;

            foreach (ShellGroup group in groups)
            {
                foreach (String subgroup in group.subGroups)
                {
                    // Subgroups are looked up by name and the first match wins; names with no
                    // match are skipped.
                    ShellGroup settingsgroup = groups.Find(g => g.name == subgroup);

                    if (settingsgroup == null)
                        continue;

                    // Groups are handled in list order, so a group that is itself a subgroup can
                    // be changed by an earlier group before it passes its own visibility on.
                    settingsgroup.visible = group.visible;
                }
            }

            // The color pass is separate from visibility, so a group can take its color from one
            // parent and its visibility from another.
            foreach (ShellGroup group in groups)
            {
                foreach (String subgroup in group.subGroupsColor)
                {
                    ShellGroup settingsgroup = groups.Find(g => g.name == subgroup);

                    if (settingsgroup == null)
                        continue;

                    settingsgroup.color = group.color;
                }
            }

            // Runs after the visibility pass, so intersection groups see the visibility just
            // passed on.
            foreach (ShellGroup group in groups)
            {
                if (group.subGroupsIntersection.Count > 0)
                {
                    int i = 0;
                    foreach (String subgroup in group.subGroupsIntersection)
                    {
                        ShellGroup settingsgroup = groups.Find(g => g.name == subgroup);

                        if (settingsgroup == null)
                            continue;

                        // Each member found adds 1 if visible and subtracts 1 if hidden; missing
                        // names add nothing.
                        if (settingsgroup.visible)
                            i++;
                        else
                            i--;
                    }

                    // The group is hidden when every counted member agrees. Example with three
                    // members: all visible gives 3 and all hidden gives -3, both hidden; two
                    // visible and one hidden gives 1, so visible. If one name is missing, two
                    // visible give 2, which differs from 3, so visible.
                    group.visible = Math.Abs(i) != group.subGroupsIntersection.Count;
                }
            }
        }
        #endregion Public Methods
    }
}
