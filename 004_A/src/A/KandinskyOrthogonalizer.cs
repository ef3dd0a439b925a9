/*
 * Builds a flow network with costs, capacities and supplies from the graph's nodes, faces and
 * angle data, solves it through awq.LR, and reads shapes and angle values back from the flow. WR
 * creates a source S and a sink T, plus vertex, angle, face, half and corner nodes, and registers
 * shared-capacity groups and the awm/awn arc rings. WR returns the total supply. MR runs the
 * solver, turns the flow on each edge's arcs into a shape string and a value, then merges shapes
 * at nodes with Kandinsky bend arcs. The arc maps filled by WR are released in MR, so MR must
 * follow WR on the same network.
 */
using System;
using System.Text;

namespace A
{
	internal class KandinskyOrthogonalizer : UQA
	{
		protected const int AngleUndefined = -1;
		protected const int Angle0 = 0;
		protected const int Angle90 = 1;
		protected const int Angle180 = 2;
		protected const int Angle270 = 3;
		protected const int BendNone = 0;
		protected const int BendRight = 1;
		protected const int BendLeft = 2;

		protected KRR nodeAngleData;
		protected BXR edgeCosts;
		protected bool optionEnabled;
		/// <summary>
		/// For each Kandinsky edge, holds the extra arc WR adds from a zero-angle edge node to a
		/// corner node. MR reads its flow.
		/// </summary>
		private NXR kandinskyArcs;
		/// <summary>
		/// Maps each node that has an angle with R() 0 to that angle's first edge. WR writes it and
		/// reads it in its corner pass, and MR reads it again.
		/// </summary>
		private KRR zeroAngleEdges;
		/// <summary>
		/// When set, SR passes it to S instead of building, filling and releasing a temporary map.
		/// </summary>
		private NXR initialEdgeMap;
		/// <summary>
		/// Edges treated as Kandinsky edges. When null, there are no bend kinds, no extra arcs and
		/// no shape merging in MR.
		/// </summary>
		private NXR kandinskyEdges;

		public KandinskyOrthogonalizer()
		{
			// The default cost provider charges 1 for any item until EdgeCosts replaces it.
			edgeCosts = new UnitCostProvider();
		}

		protected static readonly int? DefaultKind = 2;

		public virtual NXR InitialEdgeMap
		{
			set { initialEdgeMap = value; }
		}

		public virtual NXR KandinskyEdges
		{
			set { kandinskyEdges = value; }
		}

		public virtual BXR EdgeCosts
		{
			set { edgeCosts = value; }
		}

		public virtual KRR NodeAngleData
		{
			set { nodeAngleData = value; }
		}

		public virtual bool OptionEnabled
		{
			set { optionEnabled = value; }
		}

		public override void SR()
		{
			// Created fresh for each run and released at its end, so it exists only while S runs.
			zeroAngleEdges = awf.XL();
			if (initialEdgeMap != null)
			{
				S(initialEdgeMap);
			}
			else
			{
				NXR edgeMap = awf.RL();
				S(edgeMap);
				// The temporary map is filled by awg.R from the first edge of awf.GA() after S
				// returns, then released.
				awg.R(edgeMap, awf.GA().UR, AEA.bda);
				awf.LL(edgeMap);
			}
			awf.AL(zeroAngleEdges);
		}

		protected override void IR(VEA representation, NXR edgeMap)
		{
			// If no node has angle data with P false and representation.I is false for every node,
			// the base version is used unchanged.
			bool special = false;
			for (IRR nodes = awf.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				FXR angles = nodeAngleData == null ? null : (FXR)nodeAngleData.O(node);
				if ((angles != null && !angles.P) || representation.I(node))
				{
					special = true;
					break;
				}
			}
			if (!special)
			{
				base.IR(representation, edgeMap);
				return;
			}
			for (IRR nodes = awf.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				// Otherwise, only nodes with VR 4, representation.I false and no non-trivial
				// angles are touched. When their OR and GR have equal Z values, both are set to 2.
				if (node.VR != 4 || representation.I(node) || HasNonTrivialAngles(node, (BXR)nodeAngleData))
				{
					continue;
				}
				OXR first = node.OR;
				OXR second = node.GR;
				if (representation.Z(first) == representation.Z(second))
				{
					representation.L(first, 2);
					representation.L(second, 2);
				}
			}
		}

		/// <summary>
		/// Returns false for no angle list or one with P set. Returns true when the list doesn't
		/// have exactly one angle, or when that angle's R() is not 3. Otherwise returns true only
		/// if the angle's first and last edges differ, so a single R() 3 angle over one edge gives
		/// false.
		/// </summary>
		private static bool HasNonTrivialAngles(VAR node, BXR angleData)
		{
			FXR angles = angleData == null ? null : (FXR)angleData.O(node);
			if (angles == null || angles.P)
			{
				return false;
			}
			if (angles.Count != 1)
			{
				return true;
			}
			NEA angle = (NEA)angles.UA(0);
			if (angle.R() != 3)
			{
				return true;
			}
			PXR edges = angle.S();
			OXR firstEdge = edges.UR;
			OXR lastEdge = edges.UR;
			for (edges.P(); edges.Q; edges.P())
			{
				lastEdge = edges.UR;
			}
			return firstEdge != lastEdge;
		}

		protected override int WR(zaldaNia.jalsaTro.Algorithms.Graph network, NXR costs, KRA capacities, VAR[] terminals, KRR labels, KRA groups)
		{
			// All per-edge arc maps are recreated here. They stay alive until the MR call that
			// follows releases them.
			awk = awf.RL();
			awl = awf.RL();
			awh = awf.RL();
			awi = awf.RL();
			awj = awf.RL();
			kandinskyArcs = awf.RL();
			NXR edgeNodes = awf.RL();
			PAL faceNodes = awg.P();
			awn = network.RL();
			awm = network.RL();
			VAR source = network.KR();
			labels.D(source, "S");
			VAR sink = network.KR();
			labels.D(sink, "T");
			terminals[0] = source;
			terminals[1] = sink;
			int supply = 0;
			NXR bendKinds = awf.RL();

			// Each Kandinsky edge gets a bend kind from the angle at edge.P whose first edge is
			// awg.G(edge). R() 0 gives 1 and R() 2 gives 2, matching BendRight and BendLeft by
			// number; any other value gives 0. This requires nodeAngleData to be set.
			if (kandinskyEdges != null)
			{
				for (PXR edges = awf.GA(); edges.Q; edges.P())
				{
					OXR edge = edges.UR;
					if (!kandinskyEdges.K(edge))
					{
						continue;
					}
					FXR angles = (FXR)nodeAngleData.O(edge.P);
					OXR reverse = awg.G(edge);
					for (ZY cell = angles.QR(); cell.Q; cell.P())
					{
						NEA angle = (NEA)cell.AR;
						if (angle.S().UR != reverse)
						{
							continue;
						}
						if (angle.R() == 0)
						{
							bendKinds.P(edge, 1);
						}
						else if (angle.R() == 2)
						{
							bendKinds.P(edge, 2);
						}
						else
						{
							bendKinds.P(edge, 0);
						}
					}
				}
			}

			// Nodes where awg.I holds get edge nodes instead of a vertex node. With an R() 0
			// angle, two steps of awg.K().O from its last edge each get a new node. Whichever of
			// these is the first edge draws 2 units from S, a capacity-1 link runs from the second
			// node to the first, and zeroAngleEdges records the first edge.
			for (IRR nodes = awf.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				if (!awg.I(node))
				{
					continue;
				}
				OXR lastEdge = null;
				OXR firstEdge = null;
				FXR angles = (FXR)nodeAngleData.O(node);
				for (ZY cell = angles.QR(); cell.Q; cell.P())
				{
					NEA angle = (NEA)cell.AR;
					if (angle.R() == 0)
					{
						PXR angleEdges = angle.S();
						firstEdge = angleEdges.UR;
						angleEdges.RR();
						lastEdge = angleEdges.UR;
					}
				}
				if (lastEdge != null)
				{
					VAR[] splitNodes = new VAR[2];
					OXR current = lastEdge;
					for (int i = 0; i < 2; i++)
					{
						splitNodes[i] = network.KR();
						edgeNodes.D(current, splitNodes[i]);
						if (current == firstEdge)
						{
							OXR supplyArc = network.GR(source, splitNodes[i]);
							costs.D(supplyArc, UQA.O);
							capacities.K(new WHA(supplyArc, 2));
							supply += 2;
						}
						current = awg.K().O(current);
					}
					OXR link = network.GR(splitNodes[1], splitNodes[0]);
					capacities.K(new WHA(link, 1));
					zeroAngleEdges.D(node, firstEdge);
				}
				else
				{
					VAR[] endNodes = new VAR[2];
					int index = 0;
					for (PXR nodeEdges = node.QR(); nodeEdges.Q; nodeEdges.P())
					{
						OXR nodeEdge = nodeEdges.UR;
						endNodes[index] = network.KR();
						OXR supplyArc = network.GR(source, endNodes[index]);
						costs.D(supplyArc, UQA.O);
						capacities.K(new WHA(supplyArc, 1));
						supply++;
						edgeNodes.D(nodeEdge, endNodes[index]);
						index++;
					}
				}
			}

			for (IRR nodes = awf.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				if (awg.I(node))
				{
					continue;
				}
				VAR vertexNode = network.KR();
				labels.D(vertexNode, "V(" + node + ")");
				// excess starts as 4 minus JR. For example, JR 3 leaves 1, supplied from S below,
				// while JR 6 leaves -2, sent to T with capacity 2.
				int excess = 4 - node.JR;
				if (nodeAngleData != null)
				{
					FXR angles = (FXR)nodeAngleData.O(node);
					for (ZY cell = angles.QR(); cell.Q; cell.P())
					{
						NEA angle = (NEA)cell.AR;
						VAR angleNode = network.KR();
						// Angle nodes link to the vertex node both ways at the angle's L() cost,
						// with capacity JR inward and 3 outward.
						OXR inArc = network.GR(angleNode, vertexNode);
						costs.D(inArc, angle.L());
						capacities.K(new WHA(inArc, node.JR));
						OXR outArc = network.GR(vertexNode, angleNode);
						costs.D(outArc, angle.L());
						capacities.K(new WHA(outArc, 3));
						// For example, R() 3 and U() 1 send 2 units from S to the angle node and
						// lower excess by 2. A negative difference becomes a demand arc to T
						// instead.
						int angleSupply = angle.R() - angle.U();
						excess -= angleSupply;
						if (angleSupply > 0)
						{
							OXR supplyArc = network.GR(source, angleNode);
							costs.D(supplyArc, UQA.O);
							capacities.K(new WHA(supplyArc, angleSupply));
							supply += angleSupply;
						}
						else if (angleSupply < 0)
						{
							OXR demandArc = network.GR(angleNode, sink);
							costs.D(demandArc, UQA.O);
							capacities.K(new WHA(demandArc, -angleSupply));
						}
						PXR angleEdges = angle.S();
						// The initializer calls P() once before the first test, so the angle's
						// first edge is not mapped here. Edges left unmapped fall back to the
						// vertex node in the next loop.
						for (angleEdges.P(); angleEdges.Q; angleEdges.P())
						{
							edgeNodes.D(angleEdges.UR, angleNode);
						}
					}
				}
				for (PXR nodeEdges = node.QR(); nodeEdges.Q; nodeEdges.P())
				{
					OXR nodeEdge = nodeEdges.UR;
					if (edgeNodes.O(nodeEdge) == null)
					{
						edgeNodes.D(nodeEdge, vertexNode);
					}
				}
				if (excess > 0)
				{
					OXR supplyArc = network.GR(source, vertexNode);
					costs.D(supplyArc, UQA.O);
					capacities.K(new WHA(supplyArc, excess));
					supply += excess;
				}
				if (excess < 0)
				{
					OXR demandArc = network.GR(vertexNode, sink);
					costs.D(demandArc, UQA.O);
					capacities.K(new WHA(demandArc, -excess));
				}
			}

			int faceIndex = 0;
			for (GAL faces = awg.F(); faces.Q; faces.P())
			{
				CAL face = faces.JR();
				VAR faceNode = network.KR();
				labels.D(faceNode, "F(" + faceIndex++ + ")");
				// A face other than awg.D() with LR below 4 gets 4 - LR from S, and one above 4
				// sends LR - 4 to T. For awg.D(), LR + 4 goes to T: with LR 3, that is a supply of
				// 1 for other faces but a demand of 7 for awg.D().
				if (face.R().LR < 4 && awg.D() != face)
				{
					OXR supplyArc = network.GR(source, faceNode);
					costs.D(supplyArc, UQA.O);
					capacities.K(new WHA(supplyArc, 4 - face.R().LR));
					supply += 4 - face.R().LR;
				}
				if (face.R().LR > 4 && awg.D() != face)
				{
					OXR demandArc = network.GR(faceNode, sink);
					costs.D(demandArc, UQA.O);
					capacities.K(new WHA(demandArc, face.R().LR - 4));
				}
				if (awg.D() == face)
				{
					OXR demandArc = network.GR(faceNode, sink);
					costs.D(demandArc, UQA.O);
					capacities.K(new WHA(demandArc, face.R().LR + 4));
				}
				// Every face must be in faceNodes before the next loop, which looks up the node of
				// each neighbouring face.
				faceNodes.RR(face, faceNode);
			}

			for (GAL faces = awg.F(); faces.Q; faces.P())
			{
				CAL face = faces.JR();
				VAR faceNode = (VAR)faceNodes.O(face);
				for (PXR faceEdges = face.R(); faceEdges.Q; faceEdges.P())
				{
					OXR faceEdge = faceEdges.UR;
					CAL neighbour = awg.Z(awg.G(faceEdge));
					VAR neighbourNode = (VAR)faceNodes.O(neighbour);
					// Each face edge gets an uncapped arc, priced by edgeCosts, to the face of
					// awg.G(edge). It also gets an arc from its edge node into this face with
					// capacity 3, or 0 when awg.T holds for its Q end.
					OXR bendArc = network.GR(faceNode, neighbourNode);
					costs.D(bendArc, edgeCosts.F(faceEdge));
					awh.D(faceEdge, bendArc);
					capacities.K(new WHA(bendArc, int.MaxValue));
					VAR edgeNode = (VAR)edgeNodes.O(faceEdge);
					OXR angleArc = network.GR(edgeNode, faceNode);
					costs.D(angleArc, UQA.O);
					if (!awg.T(faceEdge.Q))
					{
						capacities.K(new WHA(angleArc, 3));
					}
					else
					{
						capacities.K(new WHA(angleArc, 0));
					}
					awk.D(faceEdge, angleArc);
				}
			}

			NXR halfNodes = awf.RL();
			KRA cornerNodes = new KRA();
			for (IRR nodes = awf.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				// Half and corner nodes exist only for nodes where neither awg.T nor awg.I holds.
				// When awp is set, JR must also be above 4.
				if (IsAuxiliaryNode(node))
				{
					continue;
				}
				if (awp && node.JR <= 4)
				{
					continue;
				}
				PXR nodeEdges = node.QR();
				for (; nodeEdges.Q; nodeEdges.P())
				{
					OXR nodeEdge = nodeEdges.UR;
					VAR halfNode = network.KR();
					VAR edgeNode = (VAR)edgeNodes.O(nodeEdge);
					labels.D(halfNode, "H(" + node.Z + "," + labels.O(faceNodes.O(awg.Z(nodeEdge))) + ")");
					halfNodes.D(nodeEdge, halfNode);
					OXR halfArc = network.GR(halfNode, edgeNode);
					costs.D(halfArc, UQA.O);
					capacities.K(new WHA(halfArc, 1));
					awl.D(nodeEdge, halfArc);
				}
				// After XR, each WR step pairs the current edge and its face with the next edge
				// and that edge's face.
				nodeEdges.XR();
				OXR nextEdge = nodeEdges.UR;
				OXR edge = null;
				OXR previousLeftArc = null;
				OXR previousRightArc = null;
				OXR firstLeftArc = null;
				OXR firstRightArc = null;
				KRA group = new KRA();
				for (int i = 0; i < node.TR; i++)
				{
					nodeEdges.WR();
					edge = nextEdge;
					nextEdge = nodeEdges.UR;
					CAL nextFace = awg.Z(nextEdge);
					CAL face = awg.Z(edge);
					VAR leftNode = network.KR();
					VAR rightNode = network.KR();
					cornerNodes.K(leftNode);
					cornerNodes.K(rightNode);
					labels.D(leftNode, "NC-L (" + edge.P + "," + node + ")");
					labels.D(rightNode, "NC-R (" + edge.P + "," + node + ")");
					int cost = edgeCosts.F(edge);
					// Left and right corner arcs carry one unit at the edge's cost from the faces
					// of nextEdge and edge. Their two half arcs share a single WHA built with 1.
					OXR leftArc = network.GR((VAR)faceNodes.O(nextFace), leftNode);
					costs.P(leftArc, cost);
					capacities.K(new WHA(leftArc, 1));
					awj.D(edge, leftArc);
					OXR rightArc = network.GR((VAR)faceNodes.O(face), rightNode);
					costs.P(rightArc, cost);
					capacities.K(new WHA(rightArc, 1));
					awi.D(edge, rightArc);
					OXR leftHalfArc = network.GR(leftNode, (VAR)halfNodes.O(edge));
					costs.D(leftHalfArc, UQA.O);
					OXR rightHalfArc = network.GR(rightNode, (VAR)halfNodes.O(nextEdge));
					costs.D(rightHalfArc, UQA.O);
					// awm and awn link consecutive left half arcs in one direction and right half
					// arcs in the other. After the loop, first and last are joined, closing both
					// rings around the node.
					if (previousLeftArc != null)
					{
						awm.D(leftHalfArc, previousLeftArc);
						awn.D(previousLeftArc, leftHalfArc);
					}
					if (previousRightArc != null)
					{
						awn.D(rightHalfArc, previousRightArc);
						awm.D(previousRightArc, rightHalfArc);
					}
					previousRightArc = rightHalfArc;
					previousLeftArc = leftHalfArc;
					if (firstRightArc == null)
					{
						firstRightArc = previousRightArc;
					}
					if (firstLeftArc == null)
					{
						firstLeftArc = previousLeftArc;
					}
					WHA shared = new WHA(1);
					shared.L(rightHalfArc);
					shared.L(leftHalfArc);
					capacities.K(shared);
					group.K(shared);
					// For a Kandinsky edge whose P end satisfies awg.I, kind 2 picks the left
					// corner node and kind 1 the right one. Kind 0 adds nothing, and any other
					// value throws.
					if (kandinskyEdges != null && kandinskyEdges.K(edge) && awg.I(edge.P))
					{
						VAR cornerNode;
						int kind = bendKinds.F(edge);
						if (kind == 2)
						{
							cornerNode = leftNode;
						}
						else if (kind == 1)
						{
							cornerNode = rightNode;
						}
						else if (kind == 0)
						{
							cornerNode = null;
						}
						else
						{
							throw new Exception("Cannot assign kandinsky bend !!!!! " + edge);
						}
						// The extra arc starts at the edge node of awg.K().O of the recorded
						// zero-angle edge. Its cost is replaced in the next pass.
						if (cornerNode != null && zeroAngleEdges.O(edge.P) != null)
						{
							VAR edgeNode = (VAR)edgeNodes.O(awg.K().O((OXR)zeroAngleEdges.O(edge.P)));
							OXR bendArc = network.GR(edgeNode, cornerNode);
							costs.P(bendArc, cost);
							capacities.K(new WHA(bendArc, 1));
							kandinskyArcs.D(edge, bendArc);
						}
					}
				}
				groups.K(group);
				awm.D(firstLeftArc, previousLeftArc);
				awn.D(previousLeftArc, firstLeftArc);
				awn.D(firstRightArc, previousRightArc);
				awm.D(previousRightArc, firstRightArc);
			}

			for (IRR nodes = awf.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				if (!awg.I(node))
				{
					continue;
				}
				FXR angles = (FXR)nodeAngleData.O(node);
				// bendCost keeps this initial value unless an angle with R() 2 exists; otherwise
				// the last such angle's converted cost is used.
				int bendCost = 1073741823;
				for (ZY cell = angles.QR(); cell.Q; cell.P())
				{
					NEA angle = (NEA)cell.AR;
					int angleCost = DOL.L((IConvertible)angle.L());
					PXR angleEdges = angle.S();
					angleEdges.P();
					// Each angle's converted L() cost replaces the cost of the face angle arc of
					// the edge reached after one P() call.
					OXR angleArc = (OXR)awk.O(angleEdges.UR);
					costs.P(angleArc, angleCost);
					if (angle.R() == 2)
					{
						bendCost = angleCost;
					}
				}
				for (PXR nodeEdges = node.QR(); nodeEdges.Q; nodeEdges.P())
				{
					// Each Kandinsky arc stored under awg.G of one of this node's edges takes
					// bendCost.
					OXR bendArc = (OXR)kandinskyArcs.O(awg.G(nodeEdges.UR));
					if (bendArc != null)
					{
						costs.P(bendArc, bendCost);
					}
				}
			}

			for (int i = 0; i < cornerNodes.Count; i++)
			{
				VAR cornerNode = (VAR)cornerNodes.UA(i);
				// For corner nodes with JR and TR at most 1, a positive cost on KR moves onto a
				// zero-cost OR. For example, 5 and 0 become 0 and 5, so their sum is unchanged.
				if (cornerNode.JR <= 1 && cornerNode.TR <= 1 && costs.F(cornerNode.KR) > 0 && costs.F(cornerNode.OR) == 0)
				{
					costs.P(cornerNode.OR, costs.F(cornerNode.KR));
					costs.P(cornerNode.KR, 0);
				}
			}
			// Only the maps used while building are released here; the arc maps stay for MR.
			awf.LL(halfNodes);
			awf.LL(edgeNodes);
			awf.LL(bendKinds);
			// Each arc from S added its capacity here, so the result equals the total capacity
			// leaving S.
			return supply;
		}

		protected override double MR(zaldaNia.jalsaTro.Algorithms.Graph network, int supply, NXR costs, VAR[] terminals, KRA capacities, KRA groups, NXR shapes, KRR labels)
		{
			USA timer = new USA();
			NXR flow = network.RL();
			// The solver gets S and T from terminals, the supply from WR, the groups and the
			// awm/awn rings, and fills flow per arc.
			double result = awq.LR(network, terminals[0], terminals[1], costs, flow, supply, capacities, groups, awm, awn);
			timer.V();
			for (PXR edges = awf.GA(); edges.Q; edges.P())
			{
				OXR edge = edges.UR;
				OXR reverse = awg.G(edges.UR);
				// A missing corner arc counts as 0 flow. Bend flow is read for both the edge and
				// its reverse, so one shape spans both directions.
				StringBuilder shape = new StringBuilder();
				object leftArc = awj.O(edge);
				object rightArc = awi.O(edge);
				int leftFlow = leftArc == null ? 0 : flow.F(leftArc);
				int rightFlow = rightArc == null ? 0 : flow.F(rightArc);
				UQA.R(shape, rightFlow, '<');
				UQA.R(shape, leftFlow, '>');
				int forwardBends = flow.F(awh.O(edge));
				int backwardBends = flow.F(awh.O(reverse));
				UQA.R(shape, backwardBends, '>');
				UQA.R(shape, forwardBends, '<');
				leftArc = awj.O(reverse);
				rightArc = awi.O(reverse);
				leftFlow = leftArc == null ? 0 : flow.F(leftArc);
				rightFlow = rightArc == null ? 0 : flow.F(rightArc);
				UQA.R(shape, leftFlow, '<');
				UQA.R(shape, rightFlow, '>');
				// awo sums every edge's shape length and is halved after the node pass.
				awo += shape.Length;
				shapes.D(edge, shape.ToString());
				int angleFlow = flow.F(awk.O(edge));
				int halfFlow = 0;
				if (!IsAuxiliaryNode(edge.Q))
				{
					halfFlow = flow.F(awl.O(edge));
				}
				// The value is angle arc flow minus half arc flow plus 1; for example, 2 and 1
				// give 2. Half flow stays 0 at awg.T or awg.I ends, where WR made no half arcs.
				awg.L(edge, angleFlow - halfFlow + 1);
			}

			for (IRR nodes = awf.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				if (!awg.I(node))
				{
					continue;
				}
				for (PXR nodeEdges = node.QR(); nodeEdges.Q; nodeEdges.P())
				{
					OXR incoming = awg.G(nodeEdges.UR);
					if (kandinskyEdges == null || !kandinskyEdges.K(incoming))
					{
						continue;
					}
					// Only Kandinsky edges whose bend arc carried flow reshape the node. The bend
					// flow is added to the value of the node's zero-angle edge.
					OXR zeroEdge = (OXR)zeroAngleEdges.O(node);
					OXR bendArc = (OXR)kandinskyArcs.O(incoming);
					if (bendArc == null)
					{
						continue;
					}
					int bendFlow = flow.F(bendArc);
					if (bendFlow <= 0)
					{
						continue;
					}
					awg.L(zeroEdge, awg.V(zeroEdge) + bendFlow);
					OXR outgoing = awg.G(incoming);
					string incomingShape = (string)shapes.O(incoming);
					string outgoingShape = (string)shapes.O(outgoing);
					// The incoming shape is prefixed to the edge one WR step from outgoing, and
					// the outgoing shape is appended to that edge's reverse. Both source shapes
					// are then emptied, so each bend sequence appears once.
					PXR cursor = node.QR(outgoing);
					cursor.WR();
					OXR previous = cursor.UR;
					OXR previousReverse = awg.G(cursor.UR);
					string previousShape = (string)shapes.O(previous);
					string previousReverseShape = (string)shapes.O(previousReverse);
					shapes.D(previous, incomingShape + previousShape);
					shapes.D(previousReverse, previousReverseShape + outgoingShape);
					shapes.D(incoming, string.Empty);
					shapes.D(outgoing, string.Empty);
				}
			}

			awo /= 2;
			awf.LL(awk);
			awf.LL(awl);
			awf.LL(awh);
			awf.LL(awi);
			awf.LL(awj);
			awf.LL(kandinskyArcs);
			network.LL(flow);
			network.LL(awn);
			network.LL(awm);
			return result;
		}

		/// <summary>
		/// Nodes where this holds get no half or corner nodes in WR and no half flow in MR.
		/// </summary>
		private bool IsAuxiliaryNode(VAR node)
		{
			return awg.T(node) || awg.I(node);
		}

		private sealed class UnitCostProvider : UB
		{
			public UnitCostProvider()
			{
			}

			public override int F(object item)
			{
				return 1;
			}
		}
	}
}
