/*
 * Formats the solved results of one load case as a text report through TextReport. The report has
 * a title, then node displacements and rotations, with accelerations added for THFCase and
 * RPrimCase. After that come the element end forces, the support reactions with a force total, and
 * the supports listed in _linkSprings. The numbers come from GetDisplacements, GetAccelerations,
 * GetForces and GetReactions, which fill flat arrays for lc.Number. _nodeIndexes and
 * _elementIndexes mark where each distant structure starts, and each start is matched by position
 * to ModelHelper.distantStructures.datas to print a named separator. Titles are queued with
 * AddTitle and emitted by WriteTitles, while each row's cells are queued with AddCell and flushed
 * by WriteCells.
 */
using System;
using System.Linq;
using System.Windows;
using Obdanix.MetaPiping.Core;

namespace Obdanix.Aster.Core
{
    /// <summary>
    /// Solver using ASTER.
    /// </summary>
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        #region IMechanicalSolution Members

        /// <summary>
        /// Writes out the result in text.
        /// </summary>
        /// <param name="lc">Load case.</param>
        /// <param name="output">Textwriter.</param>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteMechanicalSolution(LoadCase lc, TextReport output)
        {
            // Writes the report for one load case in four parts: node results, element end forces,
            // reactions with totals, then loads at supports tied to distant structures when
            // _linkSprings has entries.
            string lengthLabel;
            string angleLabel;
            string accelLabel;
            string forceLabel;
            string momentLabel;

            // Unit labels
            lengthLabel = string.Concat(Messages.Local.UnitOpen, _solvedModel.OutUnits.GetUnitLabel(UNIT.Length), Messages.Local.UnitClose).PadLeft(DefaultCount);
            angleLabel = string.Concat(Messages.Local.UnitOpen, _solvedModel.OutUnits.GetUnitLabel(UNIT.Angle), Messages.Local.UnitClose).PadLeft(DefaultCount);
            accelLabel = string.Concat(Messages.Local.UnitOpen, _solvedModel.OutUnits.GetUnitLabel(UNIT.Acceleration), Messages.Local.UnitClose).PadLeft(DefaultCount);
            forceLabel = string.Concat(Messages.Local.UnitOpen, _solvedModel.OutUnits.GetUnitLabel(UNIT.Force), Messages.Local.UnitClose).PadLeft(DefaultCount);
            momentLabel = string.Concat(Messages.Local.UnitOpen, _solvedModel.OutUnits.GetUnitLabel(UNIT.Moment), Messages.Local.UnitClose).PadLeft(DefaultCount);

            // The arrays are flat, with six values per node: node k uses slots k*6 to k*6+5, three
            // translations then three rotations. For example, node 2's third rotation is at index
            // 17. The reaction array is sized by RestrainedNodes and indexed by position in that
            // list, not by node.Index. The force array holds twelve values per element: six at
            // Node1, then six at Node2.
            double[] displacement = new double[_solvedModel.Nodes.Count * 6];
            // Only these two load case types get acceleration columns. For any other case,
            // acceleration stays null and is only read inside withAcceleration checks.
            bool withAcceleration = lc is THFCase || lc is RPrimCase;
            double[] acceleration = withAcceleration ? new double[_solvedModel.Nodes.Count * 6] : null;
            double[] reaction = new double[_solvedModel.RestrainedNodes.Count * 6];
            double[] force = new double[_solvedModel.Elements.Count * 12];

            output.RemoveTiles(0);
            output.AddTitle(string.Format(Messages.Local.LoadCaseTitle, lc.Number, lc.Title));
            output.AddTitle();

            // Displacement and rotation
            {
                // Header
                if (withAcceleration)
                {
                    output.AddTitle(Messages.Local.AccelTitle);
                    output.AddTitle(Messages.Local.AccelSubtitle);
                }
                else
                {
                    output.AddTitle(Messages.Local.DisplacementTitle);
                    output.AddTitle(Messages.Local.DisplacementSubtitle);
                }
                output.AddTitle();
                // The column heading and unit line must match the row layout built below, where
                // the acceleration block adds a third unit group after the angle units.
                if (withAcceleration)
                {
                    output.AddTitle(Messages.Local.DisplacementAccelColumns);
                    output.AddTitle(string.Concat(new string[] { Messages.Local.DisplacementUnits, lengthLabel,
                        Messages.Local.UnitSeparator, angleLabel, Messages.Local.UnitSeparator, accelLabel }));
                }
                else
                {
                    output.AddTitle(Messages.Local.DisplacementColumns);
                    output.AddTitle(string.Concat(Messages.Local.DisplacementUnits, lengthLabel,
                        Messages.Local.UnitSeparator, angleLabel));
                }
                output.AddTitle();
                output.WriteTitles();

                // The arrays are allocated above with the sizes the getters fill, and they are
                // passed by ref together with the load case number and -1.
                GetDisplacements(lc.Number, -1, ref displacement);

                // Get all accelerations.
                if (withAcceleration)
                    GetAccelerations(lc.Number, -1, ref acceleration);

                int i_structure = 0;
                // _nodeIndexes lists, in ascending order, the first node index of each distant
                // structure; null means none, and nextStart is then pushed past the last node so
                // no separator is written.
                int nextStart = _nodeIndexes == null ? _solvedModel.Nodes.Count : _nodeIndexes[0];
                for (int i_node = 0; i_node < _solvedModel.Nodes.Count; i_node++)
                {
                    // Distant Structure
                    if (i_node == nextStart)
                    {
                        output.WriteLine(Messages.Local.SeparatorLine);
                        output.WriteLine("Distant Structure: " + ModelHelper.distantStructures.datas[i_structure].study.StudyName);
                        output.WriteLine(Messages.Local.SeparatorLine);
                        i_structure++;
                        // After the last structure nextStart moves past the final index, so no
                        // further separators appear. The i_structure-th _nodeIndexes entry is matched
                        // with the i_structure-th entry of distantStructures.datas.
                        nextStart = i_structure == _nodeIndexes.Length ? _solvedModel.Nodes.Count : _nodeIndexes[i_structure];
                    }

                    Node node = _solvedModel.Nodes[i_node];
                    output.AddCell(node.Name, Messages.Local.NodeCellFormat);
                    // Each row holds the node name, three translations in length units, a spacer
                    // cell from AddCell(2), and three rotations in angle units.
                    for (int i = 0; i < 3; i++)
                        output.AddCell(displacement[i_node * 6 + i], UNIT.Length, Messages.Local.DisplacementCellFormat);

                    output.AddCell(2);
                    for (int i = 3; i < 6; i++)
                        output.AddCell(displacement[i_node * 6 + i], UNIT.Angle, Messages.Local.DisplacementCellFormat);

                    if (withAcceleration)
                    {
                        output.AddCell(2);
                        // Only the first three of each node's six acceleration slots are printed,
                        // all in acceleration units.
                        for (int i = 0; i < 3; i++)
                            output.AddCell(acceleration[i_node * 6 + i], UNIT.Acceleration, Messages.Local.DisplacementCellFormat);
                    }

                    output.WriteCells();
                }
            }

            // Total force
            {
                // Header
                output.RemoveTiles(2);
                output.AddTitle(Messages.Local.IF2Title);
                output.AddTitle(Messages.Local.IF2Subtitle);
                StaticCase staticcase = null;
                // The correction note is added only when EcEhCorrection returns true for this load
                // case. The static case it outputs is not needed to build the heading.
                if (_solvedModel.EcEhCorrection(lc, out staticcase))
                    output.AddTitle(Messages.Local.EcEhCorrectionNote);
                output.AddTitle();
                output.AddTitle(Messages.Local.ForceColumns);
                output.AddTitle(string.Concat(Messages.Local.ForceUnits, forceLabel, Messages.Local.UnitSeparator, momentLabel));
                output.AddTitle();
                output.WriteTitles();

                GetForces(lc.Number, -1, ref force);

                int i_structure = 0;
                // Same idea as the node loop, but _elementIndexes holds the first element index of each
                // distant structure.
                int nextStart = _elementIndexes == null ? _solvedModel.Elements.Count : _elementIndexes[0];
                for (int i_element = 0; i_element < _solvedModel.Elements.Count; i_element++)
                {
                    // Distant Structure
                    if (i_element == nextStart)
                    {
                        output.WriteLine(Messages.Local.SeparatorLine);
                        output.WriteLine("Distant Structure: " + ModelHelper.distantStructures.datas[i_structure].study.StudyName);
                        output.WriteLine(Messages.Local.SeparatorLine);
                        i_structure++;
                        nextStart = i_structure == _elementIndexes.Length ? _solvedModel.Elements.Count : _elementIndexes[i_structure];
                    }

                    Element element = _solvedModel.Elements[i_element];

                    // Member force
                    for (int i_segment = 0; i_segment < 2; i_segment++)
                    {
                        output.AddCell(i_segment == 0 ? element.Description : "", Messages.Local.ElementCellFormat);
                        output.AddCell(i_segment == 0 ? element.Node1.Name : element.Node2.Name, Messages.Local.NodeCellFormat);

                        int offset = i_segment == 0 ? 0 : 6;
                        for (int j_force = 0; j_force < 3; j_force++)
                            output.AddCell(force[i_element * 12 + offset + j_force], UNIT.Force, Messages.Local.ForceCellFormat);

                        output.AddCell(2);
                        for (int j_force = 3; j_force < 6; j_force++)
                            output.AddCell(force[i_element * 12 + offset + j_force], UNIT.Moment, Messages.Local.ForceCellFormat);

                        output.WriteCells();
                    }
                }
            }

            // Reactions on node
            {
                output.RemoveTiles(2);
                output.AddTitle(Messages.Local.ReactionTitle);
                output.AddTitle(Messages.Local.ReactionSubtitle);
                output.AddTitle();
                output.AddTitle(Messages.Local.ReactionColumns);
                output.AddTitle(string.Concat(Messages.Local.ReactionUnits, forceLabel, Messages.Local.UnitSeparator, momentLabel));
                output.AddTitle();
                output.WriteTitles();

                double[] total = new double[6];

                GetReactions(lc.Number, -1, ref reaction);

                int i_structure = 0;
                // Restrained nodes are a subset of all nodes, so this loop tests node.Index
                // against nextStart with >= instead of matching a loop counter. The first listed
                // support of a structure can have a higher index than that structure's first node.
                int nextStart = _nodeIndexes == null ? _solvedModel.Nodes.Count : _nodeIndexes[0];
                for (int i_restrained = 0; i_restrained < _solvedModel.RestrainedNodes.Count; i_restrained++)
                {
                    Node node = _solvedModel.RestrainedNodes[i_restrained];

                    // The token map carries the current node and serves, through ResetToken, as
                    // the predicate for FirstOrDefault over the _linkSprings keys. A non-null
                    // result means some link-spring restraint matched this node.
                    ConnectionTokenMap tokenMap = new ConnectionTokenMap();
                    tokenMap.node = node;
                    // Supports matched in _linkSprings are left out here and also kept out of the
                    // totals. They are reported in the distant-structure section below.
                    if (_linkSprings.Count > 0 && _linkSprings.Keys.FirstOrDefault(tokenMap.ResetToken) != null)
                        continue;

                    // Distant Structure
                    if (node.Index >= nextStart)
                    {
                        output.WriteLine(Messages.Local.SeparatorLine);
                        output.WriteLine("Distant Structure: " + ModelHelper.distantStructures.datas[i_structure].study.StudyName);
                        output.WriteLine(Messages.Local.SeparatorLine);
                        i_structure++;
                        nextStart = i_structure == _nodeIndexes.Length ? _solvedModel.Nodes.Count : _nodeIndexes[i_structure];
                    }

                    output.AddCell(node.Name, Messages.Local.RestraintCellFormat);

                    // Force and moment magnitudes are the square root of the sum of squares of
                    // their three components. For example, forces of 3, 4 and 0 give magf = 25 and
                    // a printed magnitude of 5.
                    double magf = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        double value = reaction[i_restrained * 6 + i];
                        magf += Math.Pow(value, 2);
                        output.AddCell(value, UNIT.Force, Messages.Local.ForceCellFormat);
                        // Only the three force components are added to the totals. Moments are
                        // printed per support but never summed.
                        total[i] += value;
                    }

                    output.AddCell(2);
                    double magm = 0;
                    for (int i = 3; i < 6; i++)
                    {
                        double value = reaction[i_restrained * 6 + i];
                        magm += Math.Pow(value, 2);
                        output.AddCell(value, UNIT.Moment, Messages.Local.ForceCellFormat);
                    }

                    output.AddCell(Math.Sqrt(magf), UNIT.Force, Messages.Local.MagnitudeCellFormat);
                    output.AddCell(Math.Sqrt(magm), UNIT.Moment, Messages.Local.MagnitudeCellFormat);
                    output.WriteCells();
                }

                // The total row is preceded by a blank line and has three force cells. It sums
                // only the rows printed above, so link-spring supports are excluded.
                output.WriteLine();
                output.AddCell(Messages.Local.ReactionTotal);
                for (int i = 0; i < 3; i++)
                    output.AddCell(total[i], UNIT.Force, Messages.Local.ForceCellFormat);
                output.WriteCells();
            }

            // Distant Structure
            if (_linkSprings.Count > 0)
            {
                output.RemoveTiles(2);
                output.AddTitle(Messages.Local.DistantStructureTitle);
                output.AddTitle(Messages.Local.DistantStructureSubtitle);
                output.AddTitle();
                output.AddTitle(Messages.Local.ReactionColumns);
                output.AddTitle(string.Concat(Messages.Local.ReactionUnits, forceLabel, Messages.Local.UnitSeparator, momentLabel));
                output.AddTitle();
                output.WriteTitles();

                // Each link-spring restraint is located in RestrainedNodes with IndexOf, because
                // the reaction array follows that list's order. Its six values are read from
                // index*6 onward. For example, a support at position 4 reads slots 24 to 29.
                foreach (Restraint restraint in _linkSprings.Keys)
                {
                    Node node = restraint.Node;
                    int index = _solvedModel.RestrainedNodes.IndexOf(node);

                    output.AddCell(node.Name, Messages.Local.RestraintCellFormat);

                    double magf = 0;
                    for (int i_force = 0; i_force < 3; i_force++)
                    {
                        double value = reaction[index * 6 + i_force];
                        magf += Math.Pow(value, 2);

                        output.AddCell(value, UNIT.Force, Messages.Local.ForceCellFormat);
                    }

                    output.AddCell(2);
                    double mag = 0;
                    for (int i_point = 3; i_point < 6; i_point++)
                    {
                        double value = reaction[index * 6 + i_point];
                        mag += Math.Pow(value, 2);

                        output.AddCell(value, UNIT.Moment, Messages.Local.ForceCellFormat);
                    }

                    // The magnitudes here are computed the same way as in the reaction table
                    // above. These rows do not add to any total.
                    output.AddCell(Math.Sqrt(magf), UNIT.Force, Messages.Local.MagnitudeCellFormat);
                    output.AddCell(Math.Sqrt(mag), UNIT.Moment, Messages.Local.MagnitudeCellFormat);
                    output.WriteCells();
                }
            }
        }

        #endregion
    }
}
