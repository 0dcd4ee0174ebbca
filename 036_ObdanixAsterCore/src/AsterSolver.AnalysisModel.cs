/*
 * Builds a new analysis model from a user model, element by element. Each element is copied, split
 * or replaced so that pipes, bends and beams stay short enough for the requested mass generation
 * frequency. Tee junctions get extra nodes and springs, valves with a center point become two or
 * three valve pieces, and multi-cut miter bends become straight pipes joined by single-cut bends.
 * One pass walks the source elements in order and carries the previous element's end node, so a
 * shared node is added only once. A second pass fills SupElements as the inverse of SubElements
 * and clears end conditions at the inner cuts of split beams. Generated node names draw on the
 * shared _nextNodeNumber counter, which keeps counting across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Obdanix.Aster.Core.Messages;
using Obdanix.MetaPiping.Core;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Returns a new model and leaves the input's element list alone. Tee pipes, valves and
        /// beams with flexible joints are shallow-cloned before their nodes change. Single-cut
        /// miter bends and unhandled element types are added as the same objects, so both models
        /// share them. Elements that are split map from the source element to their pieces in
        /// SubElements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Model CreateAnalysisModel(Model model)
        {
            // Locals are declared once and reused on every loop pass, so each branch must assign
            // what it reads; start and finish deliberately carry over from one element to the
            // next.
            Model newModel;
            Node start, finish;
            double[,] soil;
            int n;
            Element element;
            double maxLength;
            Pipe pipe;
            double linearMass, inertia, modulus;
            Bend bend;
            Piping piping;
            double contentDensity;
            OperatingCondition condition;
            Beam beam;
            Tee startTee, endTee;
            Vector3D xDir;
            List<Element> subPipes;
            double length;
            Vector3D direction;
            Node pipeStart, pipeEnd;
            Pipe newPipe;
            bool forceDivisions;
            List<Element> factories;
            List<Node> factoryNodes;
            double runFif1, runFif2, runFif3;
            PipingCode code;
            Element lastElement;
            List<Element> pipes;
            List<Node> nodes;
            Valve valve;
            List<Element> valves;
            Valve newValve;
            double miterRadius;
            List<Element> miterElements;
            Vector3D axis1, axis2;
            double segmentAngle, halfLength, miterHalfLength;
            Vector3D previousDir, currentDir;
            double angle;
            Node previousNode, currentNode;
            int segment;
            double pipeLength;
            Pipe miterPipe;
            Bend miterBend;
            List<Element> bendElements;
            List<Node> bendNodes;
            bool flexibleJoint1, flexibleJoint2;
            List<Element> beamElements;
            List<Node> beamNodes;
            List<Element> jointElements;
            Vector3D localX = new Vector3D(), localY = new Vector3D(), localZ = new Vector3D();
            Node joint1Node, joint2Node;
            Spring spring1, spring2;
            int firstIndex, lastIndex, i;
            Beam subBeam;

            // Runs against the input model before anything is copied.
            CheckCodeAndTees(model);

            // The result's node and element lists are filled by the loop below, in source element
            // order with generated pieces in place of their parent.
            newModel = model.CloneWithoutGeometry();

            newModel.SubElements = new Dictionary<Element, List<Element>>();
            newModel.SupElements = new Dictionary<Element, Element>();

            // finish starts null so the first element's start node is always added.
            start = null;
            finish = null;

            // Soil lengths form a table indexed by source element position n with four values per
            // element; it exists only when the model has soils, and the buried-pipe paths below
            // read it.
            soil = model.Soils.Count != 0 ? GetSoilLengths(model) : null;

            for (n = 0; n < model.Elements.Count; n++)
            {
                element = model.Elements[n];

                // With no mass generation, or no mass for this element, the limit stays unbounded.
                maxLength = double.MaxValue;

                if (model.MassGenerationFrequency > 0)
                {
                    linearMass = 0;
                    inertia = 0;
                    modulus = 0;

                    bend = element as Bend;

                    // Straight pipes and smooth bends take pipe properties; miter bends fall
                    // through to the beam test and, not being beams, get no limit.
                    if (element is Pipe || (bend != null && !bend.Miter))
                    {
                        piping = (Piping)element;
                        contentDensity = CreateFactory(piping, model.ModalRefCase, 0);
                        condition = model.ModalRefCase != null ? model.ModalRefCase.GetOperatingCondition(piping) : null;
                        modulus = GetYoungModulus(piping, condition, false, 0d);
                        // Adds the contents as a filled circle of ContentDiameter, e.g. diameter
                        // 0.2 and density 1 gives π·0.04/4·1·1000 ≈ 31.4 on top of the section's
                        // own linear mass.
                        linearMass = piping.Section.LinearMass + Math.PI * Math.Pow(piping.ContentDiameter, 2) * contentDensity * 1000 / 4;
                        inertia = piping.Section.Ix;
                    }
                    else
                    {
                        beam = element as Beam;

                        // Cables are skipped, so their mass stays zero and they are not subdivided
                        // for frequency.
                        if (beam != null && !beam.IsCable)
                        {
                            // Density and MaterialDensity give mass per length as a density times
                            // section area; any other model takes Mass itself as mass per length.
                            if (beam.MassModel == MassModel.Density)
                            {
                                linearMass = beam.Mass * beam.Section.A;
                            }
                            else if (beam.MassModel == MassModel.MaterialDensity)
                            {
                                linearMass = beam.Material.Density * beam.Section.A;
                            }
                            else
                            {
                                linearMass = beam.Mass;
                            }

                            // The weaker axis gives the lower frequency and so the tighter length
                            // limit.
                            inertia = Math.Min(beam.Section.Ix, beam.Section.Iy);

                            modulus = beam.E;
                            // A zero E on the beam falls back to the modulus for the modal
                            // reference case's operating condition, or a null condition when there
                            // is no reference case.
                            if (modulus == 0)
                            {
                                condition = model.ModalRefCase != null ? model.ModalRefCase.GetOperatingCondition(beam) : null;
                                modulus = GetYoungModulus(beam, condition, false, 0d);
                            }
                        }
                    }

                    // The guard keeps the square root from dividing by a zero mass.
                    if (linearMass != 0)
                    {
                        // Solving the simply supported span frequency f = π/(2L²)·√(EI/m) for L
                        // gives the span whose first mode sits at f, and half of it is kept. For
                        // example, EI/m = 10000 and f = 50 give √(π/100·100) ≈ 1.77, so maxLength
                        // ≈ 0.89.
                        maxLength = 0.5 * Math.Sqrt(Math.PI / 2 / model.MassGenerationFrequency * Math.Sqrt(modulus * inertia / linearMass));
                    }
                }

                start = element.Node1;

                // When this element starts where the last one ended, the node was already added at
                // the bottom of the previous pass; Contains still guards chains that revisit a
                // node.
                if (start != finish)
                {
                    if (!newModel.Nodes.Contains(start))
                    {
                        newModel.Nodes.Add(start);
                    }
                }

                finish = element.Node2;

                pipe = element as Pipe;

                if (pipe != null)
                {
                    // A tee of type None is treated as no tee, and TryGetValue leaves the variable
                    // null when the node has no tee.
                    if (model.Tees.TryGetValue(start, out startTee) && startTee.Type == TeeType.None)
                    {
                        startTee = null;
                    }

                    if (model.Tees.TryGetValue(finish, out endTee) && endTee.Type == TeeType.None)
                    {
                        endTee = null;
                    }

                    if (startTee != null || endTee != null)
                    {
                        // A branch pipe takes the run's direction as its reference axis, and a run
                        // pipe takes the branch's direction, so XDir lies along the other leg of
                        // the tee.
                        if (startTee != null)
                        {
                            xDir = startTee.Branch == pipe ? startTee.Run1.DL : startTee.Branch.DL;
                        }
                        else
                        {
                            xDir = endTee.Branch == pipe ? endTee.Run1.DL : endTee.Branch.DL;
                        }

                        // Tee pipes always get a SubElements entry, even when they end up as a
                        // single piece.
                        subPipes = new List<Element>();
                        newModel.SubElements[pipe] = subPipes;

                        // InsertBranch may move pipeStart and change direction and length through
                        // its ref parameters, so these start from the full pipe.
                        length = pipe.DL.Length;
                        direction = pipe.DL / length;

                        pipeStart = start;

                        if (startTee != null)
                        {
                            // At the start a branch pipe gets the branch piece first and then the
                            // branch spring, each moving pipeStart further along; a run pipe only
                            // gets a run spring.
                            if (startTee.Branch == pipe)
                            {
                                InsertBranch(newModel, startTee, pipe, true, ref pipeStart, ref direction, ref length, subPipes);
                                InsertBranchSpring(newModel, startTee, pipe, true, ref pipeStart, subPipes);
                            }
                            else
                            {
                                InsertRunSpring(newModel, startTee, pipe, true, ref pipeStart, subPipes);
                            }
                        }

                        pipeEnd = finish;

                        if (endTee != null)
                        {
                            if (endTee.Branch == pipe)
                            {
                                // Stops the branch at the run pipe's outer surface measured along
                                // the branch. For example, run diameter 0.3 at a 90° angle removes
                                // 0.15, and at 30° removes 0.3/0.5/2 = 0.3; Angle is in radians as
                                // Math.Sin expects.
                                length -= endTee.Run1.OutsideDiameter / Math.Sin(endTee.Angle) / 2;

                                // The generated end node sits at the shortened length from the
                                // possibly moved pipeStart, not at finish.
                                pipeEnd = new Node
                                {
                                    Name = string.Concat(finish.Name, AccountCandidateMessage.HiddenString(2916)),
                                    IsGenerated = true,
                                    Coor = pipeStart.Coor + direction * length,
                                    Elements = new List<Element> { pipe }
                                };
                            }
                            else
                            {
                                runFif1 = 0;
                                runFif2 = 0;
                                runFif3 = 0;

                                // The pipe's own code wins; otherwise the model's calculation code
                                // is used.
                                code = pipe.PipingCode ?? (PipingCode)newModel.CalculationCode;
                                code.GetTeeRunFIFs(endTee, ref runFif1, ref runFif2, ref runFif3);

                                // When all three run factors are infinite, pipeEnd stays finish
                                // and no run spring is added at this end. Otherwise a node
                                // coincident with finish is made for the spring to connect.
                                if (!double.IsInfinity(runFif1) || !double.IsInfinity(runFif2) || !double.IsInfinity(runFif3))
                                {
                                    pipeEnd = new Node
                                    {
                                        Name = string.Concat(finish.Name, pipe == endTee.Run1
                                            ? AccountCandidateMessage.HiddenString(2924)
                                            : AccountCandidateMessage.HiddenString(2920)),
                                        IsGenerated = true,
                                        Coor = finish.Coor,
                                        Elements = new List<Element> { pipe }
                                    };
                                }
                            }
                        }

                        // Working on a clone keeps the source pipe intact as the SubElements key
                        // while nodes, length and axis change.
                        newPipe = (Pipe)pipe.ShallowClone();
                        newPipe.Node1 = pipeStart;
                        newPipe.Node2 = pipeEnd;
                        newPipe.DL = direction * length;
                        newPipe.XDir = xDir;

                        // A run pipe between two active tees gets at least two divisions, unless
                        // it is on soil, where DivideBuriedPipe does the splitting.
                        forceDivisions = startTee != null && endTee != null && pipe != startTee.Branch && pipe != endTee.Branch;

                        // Buried pipes with a nonzero soil length are split from row n of the soil
                        // table and ignore maxLength.
                        if (pipe.Soil != null && (pipe.Soil.Lk != 0 || pipe.Soil.Lf != 0))
                        {
                            DivideBuriedPipe(newPipe, soil[n, 0], soil[n, 1], soil[n, 2], soil[n, 3], out factories, out factoryNodes);
                        }
                        else
                        {
                            if (forceDivisions && newPipe.NbDivisions < 2)
                            {
                                newPipe.NbDivisions = 2;
                            }
                            DivideElement(newPipe, maxLength, out factories, out factoryNodes);
                        }

                        // The pieces go into the parent's sub-element list and into the new model;
                        // the division nodes are added without a Contains check.
                        subPipes.AddRange(factories);
                        newModel.Elements.AddRange(factories);
                        newModel.Nodes.AddRange(factoryNodes);

                        // A pipeEnd different from finish is a generated node: it is added here,
                        // then linked back to finish. For branches the order is spring then branch
                        // piece, the mirror of the start.
                        if (pipeEnd != finish)
                        {
                            newModel.Nodes.Add(pipeEnd);

                            if (endTee.Branch == pipe)
                            {
                                InsertBranchSpring(newModel, endTee, pipe, false, ref pipeEnd, subPipes);
                                InsertBranch(newModel, endTee, pipe, false, ref pipeEnd, ref direction, ref length, subPipes);
                            }
                            else
                            {
                                InsertRunSpring(newModel, endTee, pipe, false, ref pipeEnd, subPipes);
                            }
                        }

                        if (startTee != null && endTee != null && pipe != endTee.Branch)
                        {
                            // When the end tee added a run spring last, the last pipe piece is the
                            // one before it.
                            lastElement = subPipes.Last() is Pipe ? subPipes.Last() : subPipes[subPipes.Count - 2];
                            // On a run pipe between two tees, the piece nearest the end tee points
                            // its reference axis along that tee's branch instead of the start
                            // tee's.
                            lastElement.XDir = endTee.Branch.DL;
                        }
                    }
                    else
                    {
                        // Without an active tee the source pipe itself is split, so no clone is
                        // made.
                        if (pipe.Soil != null && (pipe.Soil.Lk != 0 || pipe.Soil.Lf != 0))
                        {
                            DivideBuriedPipe(pipe, soil[n, 0], soil[n, 1], soil[n, 2], soil[n, 3], out pipes, out nodes);
                        }
                        else
                        {
                            DivideElement(pipe, maxLength, out pipes, out nodes);
                        }

                        newModel.Elements.AddRange(pipes);
                        newModel.Nodes.AddRange(nodes);

                        // Only a pipe actually split into several pieces is recorded as a parent.
                        if (pipes.Count > 1)
                        {
                            newModel.SubElements[element] = pipes;
                        }
                    }
                }
                else
                {
                    valve = element as Valve;

                    // A valve with a center point PB is split at that point; without PB it goes to
                    // the generic branch below as a single element.
                    if (valve != null && valve.PB != null)
                    {
                        valves = new List<Element>();
                        newModel.SubElements[element] = valves;

                        if (!newModel.Nodes.Contains(valve.PB))
                        {
                            newModel.Nodes.Add(valve.PB);
                        }

                        // The first half runs from start to the center with half the valve length
                        // and is set to plain ToCenter with no center points.
                        newValve = (Valve)valve.ShallowClone();
                        newValve.Node1 = start;
                        newValve.Node2 = valve.PB;
                        newValve.PB = null;
                        newValve.PC = null;
                        newValve.Type = ValveType.ToCenter;
                        newValve.DL = valve.DL / 2;
                        valves.Add(newValve);
                        newModel.Elements.Add(newValve);

                        if (valve.PC != null)
                        {
                            // With a stem, the valve mass moves to the stem piece, which is a
                            // fresh clone and so keeps the full Mass. For example, mass 100
                            // becomes 0 / 100 / 0 with a stem and 100 / 0 without.
                            newValve.Mass = 0;

                            if (!newModel.Nodes.Contains(valve.PC))
                            {
                                newModel.Nodes.Add(valve.PC);
                            }

                            newValve = (Valve)valve.ShallowClone();
                            newValve.Node1 = valve.PB;
                            newValve.Node2 = valve.PC;
                            newValve.PB = null;
                            newValve.PC = null;
                            newValve.Type = ValveType.Stem;
                            // The stem runs from the center PB to PC along BL.
                            newValve.DL = valve.BL;
                            newValve.IsStemEmpty = valve.IsStemEmpty;
                            valves.Add(newValve);
                            newModel.Elements.Add(newValve);
                        }

                        newValve = (Valve)valve.ShallowClone();
                        newValve.Node1 = valve.PB;
                        newValve.Node2 = finish;
                        newValve.PB = null;
                        newValve.PC = null;
                        newValve.Type = ValveType.FromCenter;
                        newValve.DL = valve.DL / 2;
                        // The second half never carries mass, so the valve mass is counted once.
                        newValve.Mass = 0;
                        valves.Add(newValve);
                        newModel.Elements.Add(newValve);
                    }
                    else
                    {
                        bend = element as Bend;

                        if (bend != null)
                        {
                            // The miter radius stays zero unless the bend is a miter with more
                            // than one cut.
                            miterRadius = 0;

                            if (bend.Miter && bend.NbDivisions > 1)
                            {
                                code = bend.PipingCode ?? (PipingCode)newModel.CalculationCode;
                                miterRadius = code.GetBendMiterRadius(bend);
                            }

                            // A single-cut miter is kept as the same object with no split.
                            if (bend.Miter && bend.NbDivisions == 1)
                            {
                                newModel.Elements.Add(bend);
                            }
                            else if (bend.Miter && bend.Radius > miterRadius)
                            {
                                // Reached for a multi-cut miter whose Radius exceeds the code's
                                // miter radius. Smooth bends and tighter miters take the
                                // DivideBend path instead.
                                miterElements = new List<Element>();
                                newModel.SubElements[element] = miterElements;

                                axis1 = bend.DL1;
                                axis2 = bend.DL2;
                                axis1.Normalize();
                                // Removes from DL2 its part along axis1, so axis1 and axis2 are
                                // orthonormal and span the bend plane; directions rotate from
                                // axis1 toward axis2.
                                axis2 -= Vector3D.DotProduct(axis2, axis1) * axis1;
                                axis2.Normalize();

                                segmentAngle = bend.Angle / bend.NbDivisions;
                                // halfLength is the tangent length of one cut on the bend radius
                                // and miterHalfLength the same on the miter radius. For example,
                                // 90° in 3 cuts gives 30° segments; with Radius 1.5 and miter
                                // radius 0.5, tan 15° ≈ 0.268 gives 0.402 and 0.134.
                                halfLength = bend.Radius * Math.Tan(segmentAngle / 2);
                                miterHalfLength = miterRadius * Math.Tan(segmentAngle / 2);

                                previousDir = axis2;
                                currentDir = axis1;
                                angle = 0;

                                previousNode = null;
                                currentNode = bend.Node1;

                                // N cuts give N+1 straight pipes with a single-cut bend after each
                                // pipe except the last; the loop leaves through the break on the
                                // last pass.
                                for (segment = 0; segment < bend.NbDivisions + 1; segment++)
                                {
                                    // The angle grows before use, so on pass k previousDir points
                                    // k segments around and currentDir one segment further.
                                    angle += bend.Angle / bend.NbDivisions;
                                    previousDir = currentDir;
                                    currentDir = Math.Cos(angle) * axis1 + Math.Sin(angle) * axis2;
                                    previousNode = currentNode;

                                    // End pipes take one tangent length and inner pipes two, each
                                    // minus the miter legs. In the example above, end pipes are
                                    // 0.268 and inner pipes 0.536.
                                    pipeLength = (segment == 0 || segment == bend.NbDivisions ? 1 : 2) * (halfLength - miterHalfLength);

                                    // Inner passes make a new node at the pipe's end, and the last
                                    // pipe ends on the bend's own Node2.
                                    if (segment < bend.NbDivisions)
                                    {
                                        currentNode = new Node(string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++))
                                        {
                                            Line = bend.Line,
                                            Coor = previousNode.Coor + pipeLength * previousDir,
                                            IsGenerated = true,
                                            Elements = new List<Element> { bend }
                                        };
                                        newModel.Nodes.Add(currentNode);
                                    }
                                    else
                                    {
                                        currentNode = bend.Node2;
                                    }

                                    // The straight piece copies only the listed bend properties;
                                    // its reference axis is the next segment's direction.
                                    miterPipe = new Pipe(bend.Line, previousNode, currentNode, pipeLength * previousDir,
                                        bend.Material, currentDir, bend.Section)
                                    {
                                        DesignCondition = bend.DesignCondition,
                                        PipingCode = bend.PipingCode,
                                        RoomTemperature = bend.RoomTemperature,
                                        Layer = bend.Layer,
                                        LongWeldType = bend.LongWeldType,
                                        LongWeldMismatch = bend.LongWeldMismatch,
                                        StressOff = bend.StressOff,
                                        Soil = bend.Soil
                                    };

                                    miterElements.Add(miterPipe);
                                    newModel.Elements.Add(miterPipe);

                                    if (segment == bend.NbDivisions)
                                    {
                                        break;
                                    }

                                    // The miter bend starts where this pipe ended.
                                    previousNode = currentNode;

                                    // The bend's far end is the sum of its two legs,
                                    // miterHalfLength along the old and the new direction.
                                    currentNode = new Node(string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++))
                                    {
                                        Line = bend.Line,
                                        Coor = previousNode.Coor + miterHalfLength * (previousDir + currentDir),
                                        IsGenerated = true,
                                        Elements = new List<Element> { bend }
                                    };
                                    newModel.Nodes.Add(currentNode);

                                    miterBend = (Bend)bend.ShallowClone();
                                    miterBend.Node1 = previousNode;
                                    miterBend.Node2 = currentNode;
                                    miterBend.DL1 = miterHalfLength * previousDir;
                                    miterBend.DL2 = miterHalfLength * currentDir;
                                    miterBend.DL = miterBend.DL1 + miterBend.DL2;
                                    miterBend.Radius = miterRadius;
                                    miterBend.Angle = segmentAngle;
                                    // Node3 marks the corner where the two legs meet; it is
                                    // unnamed and not added to the model's nodes.
                                    miterBend.Node3 = new Node("") { Coor = previousNode.Coor + miterBend.DL1 };
                                    // Set to one cut so the piece reads as a single-cut miter.
                                    miterBend.NbDivisions = 1;

                                    miterElements.Add(miterBend);
                                    newModel.Elements.Add(miterBend);
                                }
                            }
                            else
                            {
                                // Only smooth bends use the soil split; miters with soil go
                                // through DivideBend.
                                if (!bend.Miter && bend.Soil != null && (bend.Soil.Lk != 0 || bend.Soil.Lf != 0))
                                {
                                    DivideBuriedBend(bend, out bendElements, out bendNodes);
                                }
                                else
                                {
                                    DivideBend(bend, maxLength, out bendElements, out bendNodes);
                                }

                                // Only bends split into several pieces are recorded as parents.
                                if (bendElements.Count > 1)
                                {
                                    newModel.SubElements[element] = bendElements;
                                }

                                newModel.Elements.AddRange(bendElements);
                                newModel.Nodes.AddRange(bendNodes);
                            }
                        }
                        else
                        {
                            beam = element as Beam;

                            if (beam != null)
                            {
                                // A joint counts as flexible when any of its six stiffnesses
                                // differs from the anchor stiffness constants; a null joint is
                                // rigid.
                                flexibleJoint1 = beam.Joint1 != null &&
                                    (beam.Joint1.Kx != Model.ANCH_TSTIFF ||
                                     beam.Joint1.Ky != Model.ANCH_TSTIFF ||
                                     beam.Joint1.Kz != Model.ANCH_TSTIFF ||
                                     beam.Joint1.Krx != Model.ANCH_RSTIFF ||
                                     beam.Joint1.Kry != Model.ANCH_RSTIFF ||
                                     beam.Joint1.Krz != Model.ANCH_RSTIFF);

                                flexibleJoint2 = beam.Joint2 != null &&
                                    (beam.Joint2.Kx != Model.ANCH_TSTIFF ||
                                     beam.Joint2.Ky != Model.ANCH_TSTIFF ||
                                     beam.Joint2.Kz != Model.ANCH_TSTIFF ||
                                     beam.Joint2.Krx != Model.ANCH_RSTIFF ||
                                     beam.Joint2.Kry != Model.ANCH_RSTIFF ||
                                     beam.Joint2.Krz != Model.ANCH_RSTIFF);

                                if (flexibleJoint1 || flexibleJoint2)
                                {
                                    beamElements = new List<Element>();
                                    // The entry is keyed on the source beam, before the clone
                                    // below replaces the local variable.
                                    newModel.SubElements[element] = beamElements;

                                    // Cloning leaves the source beam's nodes untouched while the
                                    // copy is rewired to the joint nodes.
                                    beam = (Beam)beam.ShallowClone();
                                    // Axes at the beam start orient both joint springs.
                                    beam.GetLocalAxes(0, out localX, out localY, out localZ);

                                    if (flexibleJoint1)
                                    {
                                        // The joint node coincides with Node1, and the spring
                                        // between them carries Joint1's stiffnesses.
                                        joint1Node = new Node
                                        {
                                            Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++),
                                            IsGenerated = true,
                                            Coor = beam.Node1.Coor,
                                            Elements = new List<Element> { beam }
                                        };
                                        newModel.Nodes.Add(joint1Node);

                                        spring1 = new Spring(beam.Line, beam.Node1, joint1Node, localX, beam.Material, localZ, beam.Diameter)
                                        {
                                            Kx = beam.Joint1.Kx,
                                            Ky = beam.Joint1.Ky,
                                            Kz = beam.Joint1.Kz,
                                            Krx = beam.Joint1.Krx,
                                            Kry = beam.Joint1.Kry,
                                            Krz = beam.Joint1.Krz,
                                            RoomTemperature = beam.RoomTemperature,
                                            Layer = beam.Layer
                                        };

                                        beamElements.Add(spring1);
                                        newModel.Elements.Add(spring1);

                                        beam.Node1 = joint1Node;
                                    }

                                    if (flexibleJoint2)
                                    {
                                        // This node is added to the model only after the split, at
                                        // the check below.
                                        joint2Node = new Node
                                        {
                                            Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++),
                                            IsGenerated = true,
                                            Coor = beam.Node2.Coor,
                                            Elements = new List<Element> { beam }
                                        };

                                        beam.Node2 = joint2Node;
                                    }

                                    // The beam is split between the joint nodes, so the springs
                                    // stay whole.
                                    DivideElement(beam, maxLength, out jointElements, out beamNodes);

                                    beamElements.AddRange(jointElements);
                                    newModel.Elements.AddRange(jointElements);
                                    newModel.Nodes.AddRange(beamNodes);

                                    // Node2 differs from finish only when Joint2 was flexible.
                                    if (beam.Node2 != finish)
                                    {
                                        newModel.Nodes.Add(beam.Node2);

                                        spring2 = new Spring(beam.Line, beam.Node2, finish, localX, beam.Material, localZ, beam.Diameter)
                                        {
                                            Kx = beam.Joint2.Kx,
                                            Ky = beam.Joint2.Ky,
                                            Kz = beam.Joint2.Kz,
                                            Krx = beam.Joint2.Krx,
                                            Kry = beam.Joint2.Kry,
                                            Krz = beam.Joint2.Krz == 0 && beam.Joint1 != null && beam.Joint1.Krz == 0
                                                ? Model.ANCH_RSTIFF
                                                : beam.Joint2.Krz,
                                            RoomTemperature = beam.RoomTemperature,
                                            Layer = beam.Layer
                                        };

                                        beamElements.Add(spring2);
                                        newModel.Elements.Add(spring2);
                                    }
                                }
                                else
                                {
                                    // With rigid or no joints the beam is split directly, and only
                                    // a multi-piece result is recorded.
                                    DivideElement(beam, maxLength, out beamElements, out beamNodes);

                                    if (beamElements.Count > 1)
                                    {
                                        newModel.SubElements[element] = beamElements;
                                    }

                                    newModel.Elements.AddRange(beamElements);
                                    newModel.Nodes.AddRange(beamNodes);
                                }
                            }
                            else
                            {
                                // Other element types pass through unchanged as the same object.
                                newModel.Elements.Add(element);
                            }
                        }
                    }
                }

                // The end node is added here once, which is why the next element skips its start
                // node when it matches.
                if (!newModel.Nodes.Contains(finish))
                {
                    newModel.Nodes.Add(finish);
                }
            }

            // Builds the inverse map from each generated piece to its source element.
            foreach (KeyValuePair<Element, List<Element>> pair in newModel.SubElements)
            {
                foreach (Element subElement in pair.Value)
                {
                    newModel.SupElements[subElement] = pair.Key;
                }

                // For split beams, the end springs are skipped and the remaining pieces are cast
                // to Beam.
                if (pair.Key is Beam)
                {
                    firstIndex = 0;
                    lastIndex = pair.Value.Count - 1;

                    if (pair.Value[firstIndex] is Spring)
                    {
                        firstIndex++;
                    }

                    if (pair.Value[lastIndex] is Spring)
                    {
                        lastIndex--;
                    }

                    for (i = firstIndex; i <= lastIndex; i++)
                    {
                        subBeam = (Beam)pair.Value[i];

                        // Inner cuts lose end types, linked beams and joints; only the first and
                        // last pieces keep the source beam's end conditions.
                        if (i != firstIndex)
                        {
                            subBeam.Extremity1 = BeamExtremity.None;
                            subBeam.Extremity1Beam = null;
                            subBeam.Joint1 = null;
                        }

                        if (i != lastIndex)
                        {
                            subBeam.Extremity2 = BeamExtremity.None;
                            subBeam.Extremity2Beam = null;
                            subBeam.Joint2 = null;
                        }
                    }
                }
            }

            return newModel;
        }
    }
}
