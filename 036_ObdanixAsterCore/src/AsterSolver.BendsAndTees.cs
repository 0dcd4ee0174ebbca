/*
 * Splits pipe bends into chains of shorter bend elements and inserts the extra elements a tee
 * needs: a short branch stub offset from the run, and spring elements at branch and run
 * connections. Each bend segment is a ShallowClone of the original bend with its own end nodes,
 * corner node (Node3), tangent vectors and angle. Generated intermediate nodes are numbered from
 * the shared _nextNodeNumber counter. Buried bends also append one SoilSpring per generated node
 * to _soilSprings. The Insert methods pass a node by ref and may replace it so the next element
 * connects onward, adding their nodes and elements to both the model and elementList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obdanix.MetaPiping.Core;
using Obdanix.Aster.Core.Messages;

namespace Obdanix.Aster.Core
{
    public partial class AsterSolver : IMechanicalSolution
    {
		#region Bend
        /// <summary>
        /// Splits the arc into equal-angle sub-bends, or returns the original bend unsplit when one
        /// division suffices; nodes receives only the generated interior nodes. If
        /// WritePrototype(168) is false, both out lists are null, not empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DivideBend(Bend bend, double maxLength, out List<Element> elements, out List<Node> nodes)
		{
			int divisions;
			double length, angle;
			Node previous, next;
			System.Windows.Media.Media3D.Vector3D xAxis, yAxis;
			double halfLength;
			System.Windows.Media.Media3D.Vector3D dl1, dl2;
			double phi;
			int i;
			Bend segment;
			if (AccountCandidateMessage.WritePrototype(168))
			{
				elements = new List<Element>();

				nodes = new List<Node>();

				if ((divisions = bend.NbDivisions) == 0)
					divisions = 1;

				// The arc length decides whether maxLength forces more pieces; NbDivisions only
				// sets a minimum. Example: Radius 1, Angle π/2 gives length 1.571; with maxLength
				// 0.5, Ceiling(3.14) raises divisions to 4.
				if ((length = bend.Radius * bend.Angle) > maxLength)
				{
					#region Set Element divisions.
					divisions = Math.Max(divisions, (int)Math.Ceiling(length / maxLength));
					#endregion
				}

				// In the single-division case the bend itself is returned and nodes stays empty.
				if (divisions == 1)
				{
					elements.Add(bend);
	
					return;
				}

				angle = bend.Angle / divisions;

				previous = ((Element)bend).Node1;

				xAxis = bend.DL1;
				yAxis = bend.DL2;

				// DL1 and DL2 become an orthonormal in-plane basis: x along the start tangent, and
				// y as DL2 with its x part removed, so the rotated tangent directions below stay
				// in the bend plane.
				xAxis.Normalize();
				yAxis -= System.Windows.Media.Media3D.Vector3D.DotProduct(yAxis, xAxis) * xAxis;
				yAxis.Normalize();

				// Tangent half-length of one sub-arc, R·tan(θ/2). For the example, θ = π/8 gives
				// 1·tan(π/16) ≈ 0.199.
				halfLength = bend.Radius * Math.Tan(angle / 2);
				dl2 = halfLength * xAxis;
				phi = 0;

				for (i = 0; i < divisions; i++)
				{
					// phi is the end angle of the current sub-arc. dl1 reuses the previous dl2, so
					// consecutive segments share the tangent direction at their common node.
					phi += angle;
					dl1 = dl2;
					dl2 = halfLength * Math.Cos(phi) * xAxis + halfLength * Math.Sin(phi) * yAxis;

					if (i != (divisions - 1))
					{
						#region create intermediate node
						Node intermediateNode = new Node();
						intermediateNode.Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++);
						intermediateNode.IsGenerated = true;
						// The next node is reached by walking out to the corner and then along the
						// outgoing tangent. Its Elements list holds the original bend, not the new
						// segment.
						intermediateNode.Coor = previous.Coor + dl1 + dl2;
						intermediateNode.Elements = new List<Element> { bend };
						next = intermediateNode;
						#endregion

						nodes.Add(next);
					}
					else
						next = ((Element)bend).Node2;

					segment = (Bend)bend.ShallowClone();
					((Element)segment).Node1 = previous;
					((Element)segment).Node2 = next;
					segment.DL1 = dl1;
					segment.DL2 = dl2;
					((Element)segment).DL = dl1 + dl2;
					segment.Angle = angle;
					#region create intermediate node coordinate
					// Node3 is the tangent intersection (corner) of this segment, one dl1 past its
					// start node.
					segment.Node3 = new Node("") { Coor = previous.Coor + dl1 };
					#endregion
					segment.NbDivisions = 1;
					elements.Add(segment);

					#region Previous.
					previous = next;
					#endregion
				}
			}
			else
			{
				elements = null;
				nodes = null;
			}
		}
		#endregion

		#region Bend
        /// <summary>
        /// Divides a buried bend to match soil spring spacing and creates a SoilSpring at every
        /// generated node. Unlike DivideBend, it always divides, and the first and last segments
        /// cover half the angle of the others. If WritePrototype(172) is false, both out lists are
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DivideBuriedBend(Bend bend, out List<Element> elements, out List<Node> nodes)
		{
			int stiffnessDivisions, frictionDivisions;
			double stiffnessLength, frictionLength, springLength;
			int count;
			double angle;
			Node previous, next;
			System.Windows.Media.Media3D.Vector3D xAxis, yAxis;
			double fullTangent, halfTangent;
			System.Windows.Media.Media3D.Vector3D direction1, direction2;
			double phi, segmentAngle, tangentLength;
			int i;
			Bend segment;
			SoilSpring soilSpring;

			if (AccountCandidateMessage.WritePrototype(172))
			{
				elements = new List<Element>();

				nodes = new List<Node>();

				#region Set the soil spring length.
				if ((stiffnessDivisions = ((Piping)bend).Soil.Nk) == 0)
					stiffnessDivisions = DefaultCount;

				if ((frictionDivisions = ((Piping)bend).Soil.Nf) == 0)
					frictionDivisions = DefaultCount;

				// A zero count falls back to DefaultCount before dividing.
				stiffnessLength = ((Piping)bend).Soil.Lk / stiffnessDivisions;

				frictionLength = ((Piping)bend).Soil.Lf / frictionDivisions;

				// The spring length is the smaller of the two per-division lengths, ignoring a
				// side whose length is zero.
				if (stiffnessLength != 0)
				{
					if (frictionLength != 0)
						springLength = Math.Min(stiffnessLength, frictionLength);
					else
						springLength = stiffnessLength;
				}
				else
					springLength = frictionLength;
				#endregion

				// The count is rounded up, then springLength is recomputed so the springs share
				// the arc evenly. Example: Radius 2, Angle π/2 (arc 3.142), Lk/Nk = 0.5, Lf/Nf = 1
				// → springLength 0.5, count 7, springLength 0.449, angle π/14.
				count = (int)Math.Ceiling(bend.Radius * bend.Angle / springLength);

				springLength = bend.Radius * bend.Angle / count;

				angle = bend.Angle / count;

				previous = ((Element)bend).Node1;

				xAxis = bend.DL1;
				yAxis = bend.DL2;

				xAxis.Normalize();
				yAxis -= System.Windows.Media.Media3D.Vector3D.DotProduct(yAxis, xAxis) * xAxis;
				yAxis.Normalize();

				fullTangent = bend.Radius * Math.Tan(angle / 2);
				// Tangent length for the half-angle end segments, R·tan(θ/4), is used alongside
				// the full segment's R·tan(θ/2).
				halfTangent = bend.Radius * Math.Tan(angle / 4);

				direction2 = xAxis;

				phi = 0;

				// The loop runs count+1 times. In the example, two end pieces of π/28 and six of
				// π/14 sum to π/2, and the count interior nodes each fall at the middle of a
				// full-angle span of arc.
				for (i = 0; i <= count; i++)
				{
					direction1 = direction2;

					if (i == 0 || i == count)
					{
						segmentAngle = angle / 2;
						tangentLength = halfTangent;
					}
					else
					{
						segmentAngle = angle;
						tangentLength = fullTangent;
					}

					phi += segmentAngle;

					direction2 = Math.Cos(phi) * xAxis + Math.Sin(phi) * yAxis;

					if (i != count)
					{
						#region Soil Node
						Node soilNode = new Node();
						soilNode.Name = string.Format(AccountCandidateMessage.HiddenString(2904), _nextNodeNumber++);
						soilNode.IsGenerated = true;
						// Both tangent vectors have unit length here, so scaling their sum by
						// tangentLength reaches the next node through the corner.
						soilNode.Coor = previous.Coor + tangentLength * (direction1 + direction2);
						soilNode.Elements = new List<Element> { bend };
						next = soilNode;
						#endregion

						nodes.Add(next);
					}
					else
						next = ((Element)bend).Node2;

					segment = (Bend)bend.ShallowClone();
					((Element)segment).Node1 = previous;
					((Element)segment).Node2 = next;
					segment.DL1 = tangentLength * direction1;
					segment.DL2 = tangentLength * direction2;
					((Element)segment).DL = segment.DL1 + segment.DL2;
					segment.Angle = segmentAngle;
					#region create intermediate node coordinate
					segment.Node3 = new Node("") { Coor = previous.Coor + segment.DL1 };
					#endregion
					segment.NbDivisions = 1;
					elements.Add(segment);

					#region Previous.
					previous = next;
					#endregion

					// One spring per generated node. Its axis is the arc tangent at that node.
					if (i < count)
					{
						#region create soil spring.
						soilSpring = new SoilSpring();

						#region Soil Definition
						soilSpring.Node = next;

						soilSpring.Axis = direction2;

						// Distributed soil values Kh, Kd, Ku and Ff are multiplied by the
						// tributary length springLength; the G values are copied unscaled.
						soilSpring.Kh = ((Piping)bend).Soil.Kh * springLength;
						soilSpring.Kd = ((Piping)bend).Soil.Kd * springLength;
						soilSpring.Ku = ((Piping)bend).Soil.Ku * springLength;

						soilSpring.Gh = ((Piping)bend).Soil.Gh;
						soilSpring.Gd = ((Piping)bend).Soil.Gd;
						soilSpring.Gu = ((Piping)bend).Soil.Gu;

						soilSpring.Ff = ((Piping)bend).Soil.Ff * springLength;
						soilSpring.Gf = ((Piping)bend).Soil.Gf;
						#endregion

						_soilSprings.Add(soilSpring);
						#endregion
					}
				}
			}
			else
			{
				elements = null;
				nodes = null;
			}
		}
		#endregion
		
		/// <summary>
		/// Shortens elength by the offset and adds a short Branch element along dl. The body runs
		/// only when WritePrototype(176) returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void InsertBranch(Model aModel, Tee tee, Pipe branch, bool fromStart, ref Node node, ref System.Windows.Media.Media3D.Vector3D dl, ref double elength, List<Element> elementList)
		{
			if (AccountCandidateMessage.WritePrototype(176))
			{ }
            else
            {
				// Half the run outside diameter divided by sin of the tee angle. Example: OD 0.2
				// gives 0.1 at 90° and about 0.141 at 45°.
				double offset = ((Piping)tee.Run1).OutsideDiameter / Math.Sin(tee.Angle) * 0.5;
				elength -= offset;

				Branch newBranch;

				// From the start, a new node is created offset past Node1 and node is replaced by
				// it. Otherwise the stub runs from the caller's node to Node2, and node is left
				// unchanged.
				if (fromStart)
				{
					#region Node
					node = new Node()
					{
						Name = ((Element)branch).Node1.Name + AccountCandidateMessage.HiddenString(2916),
						IsGenerated = true,
						Coor = ((Element)branch).Node1.Coor + dl * offset,
						Elements = new List<Element> { branch }
					};
					aModel.Nodes.Add(node);
					#endregion

					Branch startBranch;
                    newBranch = startBranch = new Branch(branch.Line, ((Element)branch).Node1, node, dl * offset, ((Element)branch).Material, ((Element)tee.Run1).DL, ((Piping)branch).Section);

                    startBranch.DesignCondition = ((Piping)branch).DesignCondition;

                    startBranch.PipingCode = ((Piping)branch).PipingCode;

                    startBranch.RoomTemperature = ((Element)branch).RoomTemperature;
                    startBranch.Layer = ((Element)branch).Layer;

                    startBranch.StressOff = ((Piping)branch).StressOff;
                }
                else
				{
					Branch endBranch;
                    newBranch = endBranch = new Branch(branch.Line, node, ((Element)branch).Node2, dl * offset, ((Element)branch).Material, ((Element)tee.Run1).DL, ((Piping)branch).Section);

                    endBranch.DesignCondition = ((Piping)branch).DesignCondition;

                    endBranch.PipingCode = ((Piping)branch).PipingCode;

                    endBranch.RoomTemperature = ((Element)branch).RoomTemperature;
                    endBranch.Layer = ((Element)branch).Layer;

                    endBranch.StressOff = ((Piping)branch).StressOff;
                }

				elementList.Add(newBranch);
				aModel.Elements.Add(newBranch);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public void InsertBranchSpring(Model aModel, Tee tee, Pipe branch, bool fromStart, ref Node node, List<Element> elementList)
		{
			// Adds a Spring between node and a new coincident node, then advances node to it,
			// unless every branch flexibility factor is infinite. In that case nothing is added
			// and node is unchanged.
			if (AccountCandidateMessage.WritePrototype(180))
			{
				double fif1 = 0.0;
				double fif2 = 0.0;
				double fif3 = 0.0;

				((branch.PipingCode != null) ?
					(PipingCode)branch.PipingCode : (PipingCode)aModel.CalculationCode).
					GetTeeBranchFIFs(tee, ref fif1, ref fif2, ref fif3);
				if (Double.IsInfinity(fif1) &&
						Double.IsInfinity(fif2) &&
						Double.IsInfinity(fif3))
				{ }
                else
                {
					Node node2;

					if (fromStart)
						node2 = new Node()
						{
							Name = ((Element)branch).Node1.Name + AccountCandidateMessage.HiddenString(2936),
							IsGenerated = true,
							Coor = node.Coor,
							Elements = new List<Element> { branch }
						};
					else
						node2 = new Node()
						{
							Name = ((Element)branch).Node2.Name + AccountCandidateMessage.HiddenString(2936),
							IsGenerated = true,
							Coor = node.Coor,
							Elements = new List<Element> { branch }
						};
					aModel.Nodes.Add(node2);

					Spring newSpring;
                    // The spring is oriented with Run1's DL. The three K terms get ANCH_TSTIFF and
                    // the three Kr terms get ANCH_RSTIFF.
                    newSpring = new Spring(branch.Line, node, node2, ((Element)tee.Run1).DL, ((Element)branch).Material, ((Element)branch).DL, ((Element)branch).Diameter)
                    {
                        Kx = Model.ANCH_TSTIFF,
                        Ky = Model.ANCH_TSTIFF,
                        Kz = Model.ANCH_TSTIFF,

                        Krx = Model.ANCH_RSTIFF,
                        Kry = Model.ANCH_RSTIFF,
                        Krz = Model.ANCH_RSTIFF,
                    };

                    newSpring.RoomTemperature = ((Element)branch).RoomTemperature;

                    newSpring.Layer = ((Element)branch).Layer;

                    Spring springElement = newSpring;

                    // The factors are stored keyed by the spring, in the order fif2, fif1, fif3.
                    this._springStiffnesses[springElement] = new Tuple<double, double, double>(fif2, fif1, fif3);

					elementList.Add(springElement);
					aModel.Elements.Add(springElement);

					node = node2;
				}
			}
		}

		/// <summary>
		/// Adds a Spring at a run end for the tee's run flexibility factors, skipping when all
		/// three are infinite. As with the branch, the run's own piping code takes precedence over
		/// the model's.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void InsertRunSpring(Model aModel, Tee tee, Pipe run, bool fromStart, ref Node node, List<Element> elementList)
		{
			if (AccountCandidateMessage.WritePrototype(184))
			{
				double fif1 = 0.0;
				double fif2 = 0.0;
				double fif3 = 0.0;

				((run.PipingCode != null) ?
					(PipingCode)run.PipingCode : (PipingCode)aModel.CalculationCode).
					GetTeeRunFIFs(tee, ref fif1, ref fif2, ref fif3);
				if (Double.IsInfinity(fif1) &&
						Double.IsInfinity(fif2) &&
						Double.IsInfinity(fif3))
				{ }
                else
                {
					Node node1, node2;

					// At the start, the spring links Node1 to a new coincident node, and the
					// incoming node value is ignored. At the end, it links the incoming node to
					// Node2 and no node is created.
					if (fromStart)
					{
						string nodeName;

						node1 = ((Element)run).Node1;

						// The name suffix differs depending on whether this run is the tee's Run1.
						nodeName = run == tee.Run1 ? node1.Name + AccountCandidateMessage.HiddenString(2924) : node1.Name + AccountCandidateMessage.HiddenString(2920);

						node2 = new Node()
						{
							Name = nodeName,
							IsGenerated = true,
							Coor = node1.Coor,
							Elements = new List<Element> { run }
						};

						aModel.Nodes.Add(node2);
					}
					else
					{
						node1 = node;
						node2 = ((Element)run).Node2;
					}

					// In both cases node ends as the spring's far node, so later elements attach
					// beyond the spring.
					node = node2;

					Spring newSpring;
                    // Run springs are oriented with the tee branch's DL, while branch springs use
                    // Run1's DL.
                    newSpring = new Spring(run.Line, node1, node2, ((Element)tee.Branch).DL, ((Element)run).Material, ((Element)run).DL, ((Element)run).Diameter)
                    {
                        Kx = Model.ANCH_TSTIFF,
                        Ky = Model.ANCH_TSTIFF,
                        Kz = Model.ANCH_TSTIFF,

                        Krx = Model.ANCH_RSTIFF,
                        Kry = Model.ANCH_RSTIFF,
                        Krz = Model.ANCH_RSTIFF
                    };

                    newSpring.RoomTemperature = ((Element)run).RoomTemperature;

                    newSpring.Layer = ((Element)run).Layer;

                    Spring springElement = newSpring;

                    // As for branch springs, the factors are stored in the order fif2, fif1, fif3.
                    this._springStiffnesses[springElement] = new Tuple<double, double, double>(fif2, fif1, fif3);

					elementList.Add(springElement);
					aModel.Elements.Add(springElement);
				}
			}
		}
    }
}
