/*
 * Prepares model elements for analysis. It checks the cold-modulus setting against the piping
 * code, works out an angle for each non-equal tee from element direction vectors, and splits pipes
 * and beams into shorter children joined by generated nodes. Buried pipes are split at points
 * stepped along their length by the soil's lateral and axial spacings, and a SoilSpring is
 * recorded in _soilSprings at each new node. Both division methods name new nodes from the shared
 * _nextNodeNumber counter, so the numbers keep rising across every element this solver divides.
 * Results of RegisterConnection, RateConnection and AccountCandidateMessage.WritePrototype decide
 * whether several steps run or a method returns early.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Obdanix.MetaPiping.Core;
using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution, IDisposable, IAnchorSolution, IJointSolution
    {
        /// <summary>
        /// Checks the cold modulus against the piping code and computes the angles of the tees
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckCodeAndTees(Model model)
        {
            // A true result from WritePrototype(160) ends the method before the code check and
            // before any tee angle is computed.
            if (AccountCandidateMessage.WritePrototype(160))
                return;

            // Only a PipingCode calculation code takes part in the modulus check; with any other
            // code the model's ColdModulus is left as it was.
            if (model.CalculationCode is PipingCode code)
            {
                if (RateConnection())
                    model.ColdModulus = false;
                else if (code.HotModulusAlways && model.ColdModulus)
                {
                    // When the code requires the hot modulus but the model asks for the cold one,
                    // a warning naming the code is added and the setting is turned off.
                    Warnings.Add(AccountCandidateMessage.HiddenString(2928) + code.Name);
                    model.ColdModulus = false;
                }
            }

            // dl3 and num are declared outside the loop, so they keep their values from one tee to
            // the next when a branch does not reassign them.
            Vector3D dl3 = default(Vector3D);
            double num = 0.0;
            foreach (KeyValuePair<Node, Tee> keyValuePair in model.Tees)
            {
                Node key = keyValuePair.Key;
                Tee tee = keyValuePair.Value;
                // Equal tees keep their current Angle; only other tee types get one computed here.
                if (tee.Type == TeeType.Equal)
                    continue;
                Vector3D dl1 = ((Element)tee.Run1).DL;
                Vector3D dl2 = ((Element)tee.Run2).DL;
                bool normalize = true;
                if (RegisterConnection())
                {
                    dl3 = ((Element)tee.Branch).DL;
                    normalize = RegisterConnection();
                }

                if (normalize)
                {
                    dl1.Normalize();
                    if (!RegisterConnection())
                    {
                        tee.Angle = Math.Acos(num);
                        continue;
                    }

                    dl2.Normalize();
                    dl3.Normalize();
                    // The absolute dot product of the two unit run vectors is the cosine of the
                    // angle between the runs; below 0.99863 a warning naming the tee's node is
                    // added.
                    num = Math.Abs(Vector3D.DotProduct(dl1, dl2));
                    if (num < 0.99863)
                        Warnings.Add(AccountCandidateMessage.HiddenString(2932) + key.Name);
                }

                // The larger absolute cosine between the branch and either run is used. With unit
                // vectors the result is the branch's angle to the nearer run, between 0 and pi/2.
                // Example: a branch perpendicular to both runs gives num 0 and Angle pi/2, and one
                // at 60 degrees to a run gives num 0.5 and Angle about 1.047.
                num = Math.Max(Math.Abs(Vector3D.DotProduct(dl1, dl3)), Math.Abs(Vector3D.DotProduct(dl2, dl3)));
                tee.Angle = Math.Acos(num);
            }
        }


        /// <summary>
        /// Get children of Pipe or Beam elements based on their length
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DivideElement(Element element, double maximumLength, out List<Element> children, out List<Node> nodes)
        {
            // The out lists stay null on the early returns that come before the lists are created.
            children = null;
            nodes = null;
            int val2;
            Vector3D dl1 = default(Vector3D);
            Node node = null;
            if (!RegisterConnection())
            {
                if (!RateConnection())
                    return;
                Element first = (Pipe)((Pipe)element).ShallowClone();
                first.Node1 = null;
                first.Node2 = null;
                first.DL = dl1;
                children.Add(first);
                return;
            }

            if (!AccountCandidateMessage.WritePrototype(164))
                return;

            children = new List<Element>();
            nodes = new List<Node>();
            int divisions;
            // The division count starts from the element's own NbDivisions; any element that is
            // not a Pipe is cast to Beam.
            if (element is Pipe pipe)
                divisions = pipe.NbDivisions;
            else
            {
                RateConnection();
                divisions = ((Beam)element).NbDivisions;
            }
            val2 = divisions;
            // A count below 1 is raised to 1, so there is at least one piece.
            if (val2 < 1)
                val2 = 1;
            Vector3D dl2 = element.DL;
            double num = dl2.Length;
            // Elements longer than maximumLength get enough pieces that none exceeds it. Example:
            // length 10 with maximumLength 3 gives Ceiling(3.33) = 4 pieces of 2.5, unless
            // NbDivisions is already larger.
            if (num > maximumLength)
                val2 = Math.Max(val2, (int)Math.Ceiling(num / maximumLength));

            bool withoutNodes = false;
            // With one piece, the element is either returned unchanged as its own child, or a null
            // placeholder goes into nodes and the loop runs with null end nodes.
            if (val2 == 1)
            {
                if (!RateConnection())
                {
                    children.Add(element);
                    return;
                }
                nodes.Add(null);
                withoutNodes = true;
            }
            else
            {
                // Each piece gets an equal share of DL, and the walk starts from the element's
                // Node1.
                dl1 = element.DL / val2;
                node = element.Node1;
            }

            int counter = 0;
            while (counter < val2)
            {
                Node node2;
                // The last piece ends at the original Node2, so only the interior points get new
                // nodes.
                if (withoutNodes)
                    node2 = null;
                else if (counter == val2 - 1)
                    node2 = element.Node2;
                else
                {
                    Node node3 = new Node();
                    // Generated nodes are numbered from the shared _nextNodeNumber counter, which keeps
                    // their names unique across elements.
                    node3.Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++);
                    node3.IsGenerated = true;
                    // Each interior node sits one dl1 step past the previous end node. With 4
                    // pieces the new nodes lie at one, two and three quarters of DL from Node1.
                    // Each lists the parent element, not the child.
                    node3.Coor = node.Coor + dl1;
                    node3.Elements = new List<Element>()
                    {
                        element
                    };
                    node2 = node3;
                    if (!RegisterConnection())
                        continue;
                    nodes.Add(node2);
                }

                Element child;
                // Children come from the parent's ShallowClone and then get their own end nodes
                // and DL.
                if (element is Pipe)
                    child = (Pipe)((Pipe)element).ShallowClone();
                else
                    child = (Beam)((Beam)element).ShallowClone();
                child.Node1 = node;
                child.Node2 = node2;
                child.DL = dl1;
                children.Add(child);
                // This piece's end node becomes the next piece's start node, which chains the
                // children from Node1 to Node2.
                node = node2;
                counter++;
            }
        }


        /// <summary>
        /// Splits a buried pipe and generates its soil springs based on the supplied parameters
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DivideBuriedPipe(Pipe member,
                                            double lateralStartLength,
                                            double lateralEndLength,
                                            double axialStartLength,
                                            double axialEndLength,
                                            out List<Element> generated,
                                            out List<Node> nodes)
        {
            generated = new List<Element>();
            nodes = new List<Node>();
            // A zero Nk or Nf falls back to DefaultCount as the divisor.
            int lateralCount = member.Soil.Nk != 0 ? member.Soil.Nk : DefaultCount;
            int axialCount = member.Soil.Nf != 0 ? member.Soil.Nf : DefaultCount;
            // Spacings are the soil lengths Lk and Lf divided by the counts; a zero spacing turns
            // that spring direction off for the rest of the method.
            double lateralStep = member.Soil.Lk / lateralCount;
            double axialStep = member.Soil.Lf / axialCount;
            Vector3D vector3D = member.DL;
            double length = vector3D.Length;
            double minimumStep = 0.0;
            if (lateralStep != 0.0)
            {
                // The spacing is rounded so a whole number of steps fits the pipe. Example: length
                // 10 and step 3 give Ceiling(3.33) = 4 steps of 2.5. minimumStep ends up as the
                // smaller nonzero spacing.
                lateralCount = (int)Math.Ceiling(length / lateralStep);
                lateralStep = length / lateralCount;
                minimumStep = lateralStep;
            }

            if (axialStep != 0.0)
            {
                axialCount = (int)Math.Ceiling(length / axialStep);
                axialStep = length / axialCount;
                if (lateralStep == 0.0 || axialStep < lateralStep)
                    minimumStep = axialStep;
            }

            // The first candidate point lies half a step in. If a direction has no spacing, or
            // both of its end zones are shorter than half a step, it needs no points; when neither
            // direction needs points, the pipe is returned whole.
            bool lateralShort = lateralStep == 0.0 || (lateralStartLength < lateralStep / 2.0 && lateralEndLength < lateralStep / 2.0);
            bool axialShort = axialStep == 0.0 || (axialStartLength < axialStep / 2.0 && axialEndLength < axialStep / 2.0);
            if (lateralShort && axialShort)
            {
                generated.Add(member);
                return;
            }

            Vector3D axis = member.DL;
            axis.Normalize();
            Node startNode = member.Node1;
            double previous = 0.0;
            // Candidates for each direction advance one step at a time from half a step in; with
            // step 2.5 they fall at 1.25, 3.75, 6.25 and 8.75.
            double nextLateral = lateralStep / 2.0;
            double nextAxial = axialStep / 2.0;
            double tolerance = minimumStep / 10.0;
            bool lateralSpring = false;
            bool axialSpring = false;
            while (true)
            {
                // A point is in range when it lies within the start zone measured from Node1 or
                // the end zone measured back from Node2; a zero zone length disables that side.
                bool lateralInRange = (lateralStartLength != 0.0 && nextLateral <= lateralStartLength)
                                      || (lateralEndLength != 0.0 && length - nextLateral <= lateralEndLength);
                bool axialInRange = (axialStartLength != 0.0 && nextAxial <= axialStartLength)
                                    || (axialEndLength != 0.0 && length - nextAxial <= axialEndLength);

                double position;
                // Lateral and axial candidates closer than a tenth of the smaller step merge into
                // one point at their midpoint and both advance, unless RateConnection returns
                // true, which ends the method before the closing segment is added.
                if (Math.Abs(nextLateral - nextAxial) < tolerance)
                {
                    position = (nextLateral + nextAxial) / 2.0;
                    lateralSpring = lateralInRange;
                    axialSpring = axialInRange;
                    nextLateral += lateralStep;
                    RegisterConnection();
                    if (RateConnection())
                        return;
                    nextAxial += axialStep;
                }
                else if (lateralStep != 0.0 && (axialStep == 0.0 || nextLateral < nextAxial))
                {
                    position = nextLateral;
                    lateralSpring = lateralInRange;
                    nextLateral += lateralStep;
                }
                else
                {
                    position = nextAxial;
                    axialSpring = axialInRange;
                    nextAxial += axialStep;
                }

                // A point within tolerance of the far end gets no node; the remaining length
                // becomes the last segment, ending at the original Node2.
                if (position >= length - tolerance)
                {
                    Pipe last = (Pipe)member.ShallowClone();
                    last.Node1 = startNode;
                    last.Node2 = member.Node2;
                    last.DL = (length - previous) * axis;
                    generated.Add(last);
                    return;
                }

                // A point with no spring in range still becomes a node when the soil's Dm is
                // nonzero and at least Dm has passed since the last node; otherwise it is skipped.
                if (!(lateralSpring | axialSpring))
                {
                    if (member.Soil.Dm == 0.0)
                        continue;
                    if (!(position - previous >= member.Soil.Dm))
                        continue;
                }

                // The node is placed along the unit axis, position minus previous beyond the last
                // node, and the segment between them is a clone of the member.
                Vector3D offset = (position - previous) * axis;
                Node node = new Node();
                node.Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++);
                node.IsGenerated = true;
                node.Coor = startNode.Coor + offset;
                node.Elements = new List<Element>()
                {
                    member
                };
                nodes.Add(node);

                Pipe segment = (Pipe)member.ShallowClone();
                segment.Node1 = startNode;
                segment.Node2 = node;
                segment.DL = offset;
                generated.Add(segment);
                startNode = node;
                previous = position;

                // Kh, Kd, Ku and Ff are scaled by the spacing the spring covers; Gh, Gd, Gu and Gf
                // are copied unchanged.
                SoilSpring spring = new SoilSpring() { Node = node, Axis = axis };
                if (lateralSpring | axialSpring)
                {
                    bool lateralApplied = lateralSpring;
                    if (lateralSpring)
                    {
                        lateralSpring = false;
                        spring.Kh = member.Soil.Kh * lateralStep;
                        spring.Kd = member.Soil.Kd * lateralStep;
                        spring.Ku = member.Soil.Ku * lateralStep;
                        spring.Gh = member.Soil.Gh;
                        spring.Gd = member.Soil.Gd;
                        spring.Gu = member.Soil.Gu;
                    }

                    if (axialSpring)
                    {
                        axialSpring = false;
                        spring.Ff = member.Soil.Ff * axialStep;
                        spring.Gf = member.Soil.Gf;
                        if (!lateralApplied)
                        {
                            // A node with only an axial spring gets -1.0 for Kh, Kd and Ku.
                            spring.Kh = -1.0;
                            spring.Kd = -1.0;
                            spring.Ku = -1.0;
                        }
                    }
                }
                else
                {
                    // A node made only by the Dm spacing rule gets -1.0 in all four stiffness
                    // fields and no G values.
                    spring.Kh = -1.0;
                    spring.Kd = -1.0;
                    spring.Ku = -1.0;
                    spring.Ff = -1.0;
                }

                // Springs go to the shared _soilSprings list in the order their nodes are created
                // along the pipe.
                _soilSprings.Add(spring);
            }
        }
    }
}
