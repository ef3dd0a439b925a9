/*
 * Lays out a graph as circles: nodes are grouped into partitions, each partition's nodes are
 * placed on a cycle by the cycle layouter, and the partitions are placed as a tree by the tree
 * layouter. ER is the entry point. With the single-circle style it runs the cycle layouter on the
 * whole graph; otherwise LayoutPartitions lays out each partition on its own, derives edge and
 * node angles, sorts and rotates the partitions, runs the tree layout, and then turns member
 * offsets into absolute positions. When labels or halos count, node sizes are enlarged before
 * layout and restored afterwards, and CompactCircle then pulls each circle inward until boxes come
 * too close. ER sets the graph and originalSizes fields, and every helper, including CFC, reads
 * them.
 */
namespace A
{
	/// <summary>
	/// Circular layout that places the nodes of each partition on a cycle and
	/// arranges the partitions as a tree.
	/// </summary>
	public class MFC : UJ
	{
		/// <summary>
		/// Used by ResizeToCover in circular mode: a square of side d·√2 contains the circle around
		/// a d×d square, so the enlarged box covers the content under any rotation about its
		/// centre.
		/// </summary>
		private static readonly double Sqrt2 = System.Math.Sqrt(2);

		/// <summary>
		/// Key used to register a data provider that receives the circle id of each node.
		/// </summary>
		public static readonly object OM = "y.layout.circular.CircularLayouter.CIRCLE_ID_HOLDER_DPKEY";

		public static readonly object NM = LIB.aas;

		/// <summary>
		/// Added before flooring in ResizeToCover, so a half size of 19.999999 from rounding
		/// becomes 20.000009 and floors to 20, not 19.
		/// </summary>
		private const double Epsilon = 1e-05;
		/// <summary>
		/// Distance of one fine step: the fine factor is 1 - 5/radius, so a node 100 units from the
		/// centre moves 5 units inward per step.
		/// </summary>
		private const int ShrinkMargin = 5;
		private const int FineShrinkIterations = 10;
		/// <summary>
		/// Twenty coarse steps of 0.9 would leave about 12% of the original offset, because 0.9^20
		/// ≈ 0.12.
		/// </summary>
		private const int CoarseShrinkIterations = 20;
		private const double CoarseShrinkFactor = 0.9;
		/// <summary>
		/// Raw partition style, exposed as YFC through SA; ER compares it with YFC.P and YL
		/// compares it with 2.
		/// </summary>
		private sbyte partitionStyle;
		/// <summary>
		/// Set by ER before any helper runs; helpers and CFC read it through this field, so they
		/// must only be used during or after ER.
		/// </summary>
		private OFC graph;
		/// <summary>
		/// Replaced by a new instance whenever MJ is set, so a reference obtained earlier through
		/// CJ then points to a discarded layouter.
		/// </summary>
		private EFC cycleLayouter;
		private SIB treeLayouter;
		private sbyte layoutStyle;
		/// <summary>
		/// Copied into both sublayouters at the start of ER, and read by BFC to decide on
		/// tie-breaking.
		/// </summary>
		private bool fromSketch;
		private bool considerNodeLabels;
		/// <summary>
		/// EnlargeNodes records every node's size here; RestoreNodeSizes casts each entry back, so
		/// EnlargeNodes must run before it.
		/// </summary>
		private OCC originalSizes;
		/// <summary>
		/// Defaults to true, so the partition routing branch of LayoutPartitions runs only after XZ
		/// is set to false.
		/// </summary>
		private bool skipPartitionRouting = true;

		/// <summary>
		/// Creates a new circular layout.
		/// </summary>
		public MFC()
		{
			// During construction layoutStyle still holds its default 0, so only case 0 runs and
			// cycleLayouter starts as a plain EFC; the BIB cases take effect only through the MJ
			// setter.
			switch (layoutStyle)
			{
				case 2:
					cycleLayouter = new BIB();
					((BIB) cycleLayouter).G(true);
					break;
				case 0:
					cycleLayouter = new EFC();
					break;
				case 1:
					cycleLayouter = new BIB();
					((BIB) cycleLayouter).G(false);
					break;
			}
			treeLayouter = new SIB();
			((VWC) KR).SA = IOC.M;
			// The routing stage is read once, and IEC is switched off only when it is an EFM.
			UFC routingStage = TR;
			if (routingStage is EFM)
			{
				((EFM) routingStage).IEC = false;
			}
		}

		public virtual bool YR
		{
			get { return considerNodeLabels; }

			set { considerNodeLabels = value; }
		}

		public virtual bool XZ
		{
			get { return skipPartitionRouting; }

			set { skipPartitionRouting = value; }
		}

		public virtual bool VZ
		{
			get { return fromSketch; }

			set { fromSketch = value; }
		}

		public virtual int GJ
		{
			// The getter passes the tree layouter's double through VSM.G; the setter widens the
			// int to double.
			get { return VSM.G(treeLayouter.G()); }

			set { treeLayouter.G((double) value); }
		}

		public virtual YFC SA
		{
			get { return (YFC) partitionStyle; }

			set { partitionStyle = (sbyte) value; }
		}

		public virtual EFC CJ
		{
			get { return cycleLayouter; }
		}

		public virtual TIB BJ
		{
			get { return treeLayouter; }
		}

		public virtual IFC MJ
		{
			get { return (IFC) layoutStyle; }

			set
			{
				// A value other than 0, IFC.M or IFC.I keeps the current cycle layouter. Every
				// accepted value creates a new object, so settings made on the old one through CJ
				// are lost.
				layoutStyle = (sbyte) value;
				if (layoutStyle == 0)
				{
					cycleLayouter = new EFC();
				}
				else if (value == IFC.M)
				{
					cycleLayouter = new BIB();
					((BIB) cycleLayouter).G(false);
				}
				else if (value == IFC.I)
				{
					cycleLayouter = new BIB();
					((BIB) cycleLayouter).G(true);
				}
			}
		}

		/// <summary>
		/// Specifies whether the given graph can be layouted by this layout algorithm.
		/// </summary>
		/// <returns>
		/// Always true.
		/// </returns>
		public override bool PR(OFC G)
		{
			return true;
		}

		/// <summary>
		/// Writes a circle id for each node into the provider registered under OM, when one is
		/// registered. With no partition graph every node gets 0; otherwise the nodes of each
		/// partition share one id, counted from 0 in partition order.
		/// </summary>
		private void AssignCircleIds(OFC targetGraph, LIB partitionGraph)
		{
			GCC idHolder = targetGraph.LC(OM);
			if (idHolder == null)
			{
				return;
			}

			// A CCC holder takes the int directly; any other provider is asked for a per-node
			// object, and only TOM objects receive the id.
			bool isNodeMap = idHolder is CCC;
			int circleId = 0;
			if (partitionGraph == null)
			{
				SCC cursor = targetGraph.AB();
				while (cursor.J)
				{
					DBC node = cursor.LC;
					if (isNodeMap)
					{
						((CCC) idHolder).Q(node, circleId);
					}
					else
					{
						object holder = idHolder.F(node);
						if (holder is TOM)
						{
							((TOM) holder).G = circleId;
						}
					}

					cursor.Q();
				}

				return;
			}

			// M() before the loop pairs with BC() after it, and each G(partition) pairs with
			// M(partition). Between them, the walk over targetGraph stamps the current id, so the
			// first partition visited gets 0, the next 1, and so on.
			partitionGraph.M();
			SCC partitions = partitionGraph.AB();
			while (partitions.J)
			{
				DBC partition = partitions.LC;
				partitionGraph.G(partition);
				SCC memberCursor = targetGraph.AB();
				while (memberCursor.J)
				{
					DBC member = memberCursor.LC;
					if (isNodeMap)
					{
						((CCC) idHolder).Q(member, circleId);
					}
					else
					{
						object holder = idHolder.F(member);
						if (holder is TOM)
						{
							((TOM) holder).G = circleId;
						}
					}

					memberCursor.Q();
				}

				circleId++;
				partitionGraph.M(partition);
				partitions.Q();
			}

			partitionGraph.BC();
		}

		/// <summary>
		/// Returns true at once when labels are considered; otherwise true only if some node has a
		/// provider value under LNC.G that is not null and differs from LNC.M.
		/// </summary>
		private bool HasEnlargedNodes(OFC targetGraph)
		{
			if (considerNodeLabels)
			{
				return true;
			}

			GCC provider = targetGraph.LC(LNC.G);
			if (provider == null)
			{
				return false;
			}

			SCC cursor = targetGraph.AB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				// Nodes without a value are skipped, so a provider holding only nulls or LNC.M
				// values yields false.
				LNC halo = (LNC) provider.F(node);
				if (halo != null)
				{
					if (!halo.Equals(LNC.M))
					{
						return true;
					}
				}

				cursor.Q();
			}

			return false;
		}

		/// <summary>
		/// Prepare the graph and its associated information appropriately.
		/// </summary>
		public override void ER(OFC G)
		{
			// Graphs whose BB is below 2 are returned untouched, and neither graph nor
			// originalSizes is set for that call.
			if (G.BB < 2)
			{
				return;
			}

			graph = G;
			cycleLayouter.FJ = fromSketch;
			treeLayouter.VZ = fromSketch;
			// The size map created here pairs with G.MM at the end of ER and covers both branches.
			originalSizes = G.CM();
			// Any partition style other than YFC.P goes through the partition-and-tree path; YFC.P
			// lays out all nodes as one circle.
			if (SA != YFC.P)
			{
				LayoutPartitions();
			}
			else
			{
				OCC labelBoxes;
				if (considerNodeLabels)
				{
					labelBoxes = CreateLabelBoxes();
				}
				else
				{
					labelBoxes = DNM.I();
				}

				// Nodes are enlarged before the cycle layout so that it spaces the grown boxes;
				// the result is tightened after the sizes are restored.
				if (HasEnlargedNodes(G))
				{
					EnlargeNodes(labelBoxes, true);
				}

				cycleLayouter.ER(G);
				// After the layout, sizes go back to the recorded ones while centres are kept, and
				// the circle is compacted. With a BIB only the nodes from U() move, but all nodes
				// still act as obstacles.
				if (HasEnlargedNodes(G))
				{
					RestoreNodeSizes();
					ABC nodes = new ABC(G.AB());
					ABC compactable = nodes;
					if (cycleLayouter is BIB)
					{
						compactable = ((BIB) cycleLayouter).U();
					}

					CompactCircle(compactable, nodes, labelBoxes);
				}

				AssignCircleIds(G, null);
			}

			G.MM(originalSizes);
		}

		/// <summary>
		/// Maps every node to a TGC of CFC boxes, possibly empty, one box for each label of the
		/// node that fails the RC test against the node bounds.
		/// </summary>
		private OCC CreateLabelBoxes()
		{
			OCC labelBoxes = DNM.I();
			SCC cursor = graph.AB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				KZ nodeBounds = graph.IY(node);
				AAC[] labels = graph.KM(node);
				TGC boxes = new TGC();
				for (int i = 0; i < labels.Length; i++)
				{
					AAC label = labels[i];
					KZ labelBounds = label.U;
					if (nodeBounds.RC(labelBounds))
					{
						continue;
					}

					// The CFC keeps the label's offset from the node centre, so the box follows
					// the node when compaction moves it.
					CFC box = new CFC(this, null, node, labelBounds);
					boxes.K(box);
				}

				labelBoxes.T(node, boxes);
				cursor.Q();
			}

			return labelBoxes;
		}

		/// <summary>
		/// Pulls the nodes of one circle toward its centre in two passes: coarse 0.9 steps, then
		/// fine steps of about ShrinkMargin. Each pass stops at the first overlap, and each ends by
		/// undoing its last step.
		/// </summary>
		private void CompactCircle(ABC circleNodes, ABC allNodes, OCC labelBoxes)
		{
			// With fewer than two nodes there is no circle to shrink; this also keeps
			// GetCircleCenter from returning null here.
			if (circleNodes.Count < 2)
			{
				return;
			}

			OCC movable = DNM.I();
			SCC cursor = circleNodes.XB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				movable.Z(node, true);
				cursor.Q();
			}

			// The centre comes from the first two or three circle nodes, and the radius value from
			// that centre and the first node's position.
			SZ center = GetCircleCenter(circleNodes.XB(), graph);
			double radius = SZ.L(center, graph.XM(circleNodes.VB()));
			OCC previousPositions = DNM.I();
			// Each step scales every movable node's offset from the centre by 0.9 and then tests
			// for overlaps; the loop ends at the first overlap or after twenty steps.
			for (int i = 0; i < CoarseShrinkIterations; ++i)
			{
				if (ShrinkAndCheckOverlap(allNodes, movable, labelBoxes, center, CoarseShrinkFactor, previousPositions))
				{
					break;
				}
			}

			// previousPositions holds the positions from before the latest step, so this undoes
			// that step whether the loop stopped on an overlap or ran out of iterations.
			RestorePositions(circleNodes, previousPositions);
			// For a radius value of 100 the factor is 1 - 5/100 = 0.95, so a node 100 units out
			// moves to 95.
			double fineFactor = 1 - ShrinkMargin / radius;
			for (int i = 0; i < FineShrinkIterations; ++i)
			{
				if (ShrinkAndCheckOverlap(allNodes, movable, labelBoxes, center, fineFactor, previousPositions))
				{
					break;
				}
			}

			RestorePositions(circleNodes, previousPositions);
		}

		/// <summary>
		/// Expects an entry for every node in the list; the movable set of CompactCircle guarantees
		/// this for the circle nodes.
		/// </summary>
		private void RestorePositions(ABC nodes, OCC positions)
		{
			SCC cursor = nodes.XB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				SZ position = (SZ) positions.F(node);
				graph.PY(node, position);
				cursor.Q();
			}
		}

		/// <summary>
		/// Grows a rectangle by margin on every side; for example (10, 10, 20, 5) with margin 2
		/// becomes (8, 8, 24, 9).
		/// </summary>
		private static KZ Enlarge(KZ bounds, double margin)
		{
			return new KZ(bounds.HB - margin, bounds.SB - margin, bounds.ZC + 2 * margin, bounds.JC + 2 * margin);
		}

		/// <summary>
		/// Scales the movable nodes once about the centre, then collects node and label boxes of
		/// all nodes as obstacles and reports whether any pair violates the distances. Positions
		/// before the move are written to previousPositions.
		/// </summary>
		private bool ShrinkAndCheckOverlap(ABC nodes, OCC movable, OCC labelBoxes, SZ center, double factor, OCC previousPositions)
		{
			double nodeDistance = cycleLayouter.ED;
			// Label spacing uses the node distance but never more than 2.
			double labelDistance = System.Math.Min(nodeDistance, 2);
			TGC obstacles = new TGC();
			SCC cursor = nodes.XB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				if (movable.K(node))
				{
					SZ position = graph.XM(node);
					// Recorded before the move so that RestorePositions can undo exactly this
					// step.
					previousPositions.T(node, position);
					double centerX = center.P;
					double centerY = center.U;
					// New position = centre + (position - centre) × factor; with centre (0,0),
					// position (100,0) and factor 0.9 the node goes to (90,0).
					SZ shrunk = new SZ((position.P - centerX) * factor + centerX, (position.U - centerY) * factor + centerY);
					graph.PY(node, shrunk);
				}

				// Fixed nodes are obstacles as well, so moving nodes are checked against them.
				KZ bounds = LNC.F(graph, node);
				// Each box grows by half the required distance, so two enlarged rectangles meet
				// once the gap between the raw boxes drops below that distance.
				obstacles.K(new GFC(Enlarge(bounds, nodeDistance * 0.5), bounds, node, GFC.NodeType));
				TGC boxes = (TGC) labelBoxes.F(node);
				if (boxes != null)
				{
					JT boxCursor = boxes.TC();
					while (boxCursor.J)
					{
						KZ boxBounds = ((CFC) boxCursor.YC).GetAbsoluteBounds();
						obstacles.K(new GFC(Enlarge(boxBounds, labelDistance * 0.5), boxBounds, node, GFC.LabelType));
						boxCursor.Q();
					}
				}

				cursor.Q();
			}

			// YZ.M gets the obstacles and the detector; only the detector's flag is returned.
			VDC detector = new VDC(nodeDistance, labelDistance, movable);
			YZ.M(obstacles, detector);
			return detector.HasOverlap();
		}

		/// <summary>
		/// With fewer than two positions it returns null. Two nodes give SZ.D of their positions;
		/// three or more use only the first three, combining SZ.D and OZ.K values of two
		/// consecutive pairs through TT.S.
		/// </summary>
		private static SZ GetCircleCenter(SCC cursor, OFC layoutGraph)
		{
			if (cursor.IC < 2)
			{
				return null;
			}

			if (cursor.IC == 2)
			{
				SZ first = layoutGraph.XM(cursor.LC);
				cursor.Q();
				SZ second = layoutGraph.XM(cursor.LC);
				return SZ.D(first, second);
			}

			SZ p1 = layoutGraph.XM(cursor.LC);
			cursor.Q();
			SZ p2 = layoutGraph.XM(cursor.LC);
			cursor.Q();
			SZ p3 = layoutGraph.XM(cursor.LC);
			return
				TT.S(SZ.D(p1, p2), OZ.K(new OZ(p1, p2)),
					SZ.D(p2, p3), OZ.K(new OZ(p2, p3)));
		}

		/// <summary>
		/// Builds a partition graph over the graph, lays out each partition on a cycle with member
		/// coordinates relative to the partition, places the partitions with the tree layouter
		/// after computing and aligning angles, optionally compacts and routes, and finally
		/// converts member offsets to absolute positions.
		/// </summary>
		internal virtual void LayoutPartitions()
		{
			UNC.J(graph);
			UNC.RC(graph);
			LIB partitionGraph = new LIB(graph);
			partitionGraph.G(partitionStyle);
			AssignCircleIds(graph, partitionGraph);
			OCC labelBoxes;
			if (considerNodeLabels)
			{
				labelBoxes = CreateLabelBoxes();
			}
			else
			{
				labelBoxes = DNM.I();
			}

			if (HasEnlargedNodes(graph))
			{
				EnlargeNodes(labelBoxes, true);
			}

			DBC root = partitionGraph.R();
			MCC sketchAngles = partitionGraph.BM();
			if (fromSketch)
			{
				CalculateSketchAngles(partitionGraph, sketchAngles);
			}

			// Holds, per partition, the nodes that the BIB layouter reports through U();
			// partitions without an entry compact all their members.
			OCC compactableNodes = partitionGraph.CM();
			partitionGraph.M();
			SCC partitions = partitionGraph.AB();
			while (partitions.J)
			{
				DBC partition = partitions.LC;
				partitionGraph.G(partition);
				// Partitions with at most one member skip the cycle layout. A single node gives
				// its size to the partition and sits at offset (0,0); an empty partition becomes
				// 1×1.
				if (graph.CB <= 1)
				{
					if (graph.CB == 1)
					{
						DBC singleNode = graph.RB;
						partitionGraph.EY(partition, graph.YY(singleNode));
						graph.PY(singleNode, 0, 0);
					}
					else
					{
						partitionGraph.EY(partition, 1, 1);
					}
				}
				else
				{
					// A BIB layouter is set up per partition with partitionGraph.I(partition)
					// before it runs.
					if (cycleLayouter is BIB)
					{
						((BIB) cycleLayouter).G(partitionGraph.I(partition));
					}

					if (fromSketch)
					{
						if (partition != root)
						{
							// The normalised angle a of the partition's incoming tree edge becomes
							// π - a; for a = π/2 the start angle is π/2, and for a = 3π/2 it is
							// -π/2. After normalising, the else branch is reached only for a = 0,
							// which gives -π.
							double startAngle = NormalizeAngle(sketchAngles.O(partition.AC));
							if (startAngle > 0)
							{
								startAngle = System.Math.PI - startAngle;
							}
							else
							{
								startAngle = -System.Math.PI - startAngle;
							}

							cycleLayouter.DJ(startAngle);
						}
						else
						{
							cycleLayouter.DJ(0);
						}
					}

					// The step is π divided by the partition's node count, for example π/6 for six
					// nodes.
					double angleStep = System.Math.PI / graph.CB;
					cycleLayouter.HJ = angleStep;
					cycleLayouter.ER(graph);
					QZ size = graph.NM();
					// The partition node takes the size of the laid-out partition, which is what
					// the tree layouter spaces.
					partitionGraph.EY(partition, size.P, size.I);
					if (cycleLayouter is BIB)
					{
						compactableNodes.T(partition, ((BIB) cycleLayouter).U());
					}
				}

				partitionGraph.M(partition);
				partitions.Q();
			}

			partitionGraph.BC();
			OCC nodeAngles = partitionGraph.CM();
			MCC edgeAngles = partitionGraph.BM();
			// Tree angles read member offsets, so they must follow the per-partition cycle
			// layouts. SortEdges orders each node's edges by these angles before AlignRoot turns
			// the root and re-sorts it.
			CalculateTreeAngles(partitionGraph, edgeAngles, nodeAngles);
			SortEdges(partitionGraph, edgeAngles, sketchAngles, root);
			double rotation = AlignRoot(partitionGraph, root, edgeAngles, sketchAngles);
			treeLayouter.G(edgeAngles, nodeAngles);
			if (fromSketch)
			{
				treeLayouter.G(sketchAngles);
			}

			treeLayouter.ER(partitionGraph);
			// After the tree layout, each child partition's members are turned toward its parent;
			// this acts on the relative member coordinates.
			RotateSubtrees(partitionGraph, root, nodeAngles);
			// With a sketch, both graphs are shifted so the root's members are centred at the
			// origin, turned by -rotation, and shifted back.
			if (fromSketch && rotation != 0)
			{
				JZ center = UNC.EC(graph, partitionGraph.R(root).XB());
				double centerX = center.UC;
				double centerY = center.RC;
				KJM rotator = new KJM();
				KJM.YSC(graph, -centerX, -centerY);
				KJM.YSC(partitionGraph, -centerX, -centerY);
				rotator.UHC = FJM.I;
				rotator.RHC = -rotation;
				rotator.ER(graph);
				rotator.ER(partitionGraph);
				KJM.YSC(graph, centerX, centerY);
				KJM.YSC(partitionGraph, centerX, centerY);
			}

			// Compaction runs on the restored sizes; FitPartitionsToMembers then sizes each
			// partition to its compacted members.
			if (HasEnlargedNodes(graph))
			{
				RestoreNodeSizes();
				SCC partitionCursor = partitionGraph.AB();
				while (partitionCursor.J)
				{
					DBC partitionNode = partitionCursor.LC;
					ABC members = partitionGraph.R(partitionNode);
					if (members.Count > 1)
					{
						ABC compactable;
						if (compactableNodes.F(partitionNode) != null)
						{
							compactable = (ABC) compactableNodes.F(partitionNode);
						}
						else
						{
							compactable = members;
						}

						CompactCircle(compactable, members, labelBoxes);
					}

					partitionCursor.Q();
				}

				FitPartitionsToMembers(partitionGraph);
			}

			partitionGraph.MM(compactableNodes);
			// Until here member coordinates are offsets from the partition centre, and
			// RotatePartition turns them about the origin. This adds the partition centre once, so
			// it must come after every rotation and compaction.
			SCC centerCursor = partitionGraph.AB();
			while (centerCursor.J)
			{
				DBC partitionCenter = centerCursor.LC;
				SZ offset = partitionGraph.XM(partitionCenter);
				SCC memberCursor = partitionGraph.R(partitionCenter).XB();
				while (memberCursor.J)
				{
					DBC member = memberCursor.LC;
					graph.PY(member, offset.P + graph.JM(member), offset.U + graph.QM(member));
					memberCursor.Q();
				}

				centerCursor.Q();
			}

			// Optional routing of partition edges. The partitions are grown to cover their
			// members, obstacles and segments are handed to the router through data providers, and
			// members then follow any partition the router moved.
			if (!skipPartitionRouting)
			{
				bool enlargedNodes = LNC.S(graph);
				if (enlargedNodes)
				{
					EnlargeNodes(null, false);
				}

				// Partition positions before routing, used afterwards to work out how far each
				// partition was moved.
				OCC oldPositions = partitionGraph.CM();
				SCC positionCursor = partitionGraph.AB();
				while (positionCursor.J)
				{
					DBC positionNode = positionCursor.LC;
					oldPositions.T(positionNode, partitionGraph.XM(positionNode));
					positionCursor.Q();
				}

				OCC routedFlags = partitionGraph.CM();
				partitionGraph.EM(CPB.S, routedFlags);
				OCC obstacles = partitionGraph.CM();
				partitionGraph.EM(CPB.D, obstacles);
				SCC flagCursor = partitionGraph.AB();
				while (flagCursor.J)
				{
					DBC flagNode = flagCursor.LC;
					// A partition is marked 1 for the router when halos were enlarged or it has
					// more than one member, and it is first grown to cover all its members.
					if (enlargedNodes || partitionGraph.R(flagNode).Count > 1)
					{
						EnsureCoversMembers(flagNode, partitionGraph, graph);
						routedFlags.Q(flagNode, 1);
					}
					else
					{
						routedFlags.Q(flagNode, 0);
					}

					// Every partition gets an obstacle list, even an empty one, so the label loop
					// can cast the stored value without a null check.
					obstacles.T(flagNode, new TGC());
					flagCursor.Q();
				}

				MCC edgeSegments = partitionGraph.BM();
				partitionGraph.EM(CPB.F, edgeSegments);
				VGC edgeCursor = partitionGraph.KB();
				while (edgeCursor.J)
				{
					KGC edge = edgeCursor.EC;
					XGC originalEdges = partitionGraph.G(edge);
					if (originalEdges != null && !originalEdges.Q)
					{
						KGC firstEdge = originalEdges.JB();
						// Picks the end of the original edge that P maps to edge.J as source and
						// the other as target, so the segment runs in the direction of the
						// partition edge.
						DBC source = edge.J == partitionGraph.P(firstEdge.J) ? firstEdge.J : firstEdge.Q;
						DBC target = edge.Q == partitionGraph.P(firstEdge.Q) ? firstEdge.Q : firstEdge.J;
						partitionGraph.QY(edge, graph.XM(source));
						partitionGraph.XY(edge, graph.XM(target));
						TGC segments = new TGC();
						VGC originalCursor = originalEdges.WB();
						while (originalCursor.J)
						{
							KGC originalEdge = originalCursor.EC;
							DBC segmentSource = edge.J == partitionGraph.P(originalEdge.J) ? originalEdge.J : originalEdge.Q;
							DBC segmentTarget = edge.Q == partitionGraph.P(originalEdge.Q) ? originalEdge.Q : originalEdge.J;
							segments.K(new CPB.VIB(edge, graph.XM(segmentSource), graph.XM(segmentTarget)));
							originalCursor.Q();
						}

						edgeSegments.T(edge, segments);
					}

					edgeCursor.Q();
				}

				// Label boxes become obstacles of the owning partition, stored relative to its
				// centre.
				if (considerNodeLabels)
				{
					SCC labelCursor = graph.AB();
					while (labelCursor.J)
					{
						DBC labeledNode = labelCursor.LC;
						TGC boxes = (TGC) labelBoxes.F(labeledNode);
						if (boxes != null)
						{
							DBC owningPartition = partitionGraph.P(labeledNode);
							SZ ownerCenter = partitionGraph.XM(owningPartition);
							JT boxCursor = boxes.TC();
							while (boxCursor.J)
							{
								CFC box = (CFC) boxCursor.YC;
								KZ absolute = box.GetAbsoluteBounds();
								KZ relative = new KZ(absolute.HB - ownerCenter.P, absolute.SB - ownerCenter.U, absolute.ZC, absolute.JC);
								((TGC) obstacles.F(owningPartition)).K(relative);
								boxCursor.Q();
							}
						}

						labelCursor.Q();
					}
				}

				RouteEdges(partitionGraph, treeLayouter);
				// Each member moves by its partition's displacement, newPosition - oldPosition, so
				// the circles follow the router.
				SCC moveCursor = partitionGraph.AB();
				while (moveCursor.J)
				{
					DBC movedPartition = moveCursor.LC;
					SZ oldPosition = (SZ) oldPositions.F(movedPartition);
					double dx = partitionGraph.JM(movedPartition) - oldPosition.P;
					double dy = partitionGraph.QM(movedPartition) - oldPosition.U;
					SCC movedMembers = partitionGraph.R(movedPartition).XB();
					while (movedMembers.J)
					{
						DBC movedMember = movedMembers.LC;
						graph.PY(movedMember, dx + graph.JM(movedMember), dy + graph.QM(movedMember));
						movedMembers.Q();
					}

					moveCursor.Q();
				}

				if (enlargedNodes)
				{
					RestoreNodeSizes();
				}

				// Every provider and map created for routing is released again, each in turn.
				partitionGraph.MM(oldPositions);
				partitionGraph.UM(CPB.S);
				partitionGraph.MM(routedFlags);
				partitionGraph.UM(CPB.D);
				partitionGraph.MM(obstacles);
				partitionGraph.UM(CPB.F);
				partitionGraph.YM(edgeSegments);
			}

			partitionGraph.Q();
		}

		/// <summary>
		/// Grows the partition node so its sides are at least twice the largest distance from its
		/// centre to a member corner, then puts the centre back; a corner 30 away gives at least
		/// 60×60.
		/// </summary>
		private static void EnsureCoversMembers(DBC partition, LIB partitionGraph, OFC layoutGraph)
		{
			SZ center = partitionGraph.XM(partition);
			double maxDistance = 0;
			SCC cursor = partitionGraph.R(partition).XB();
			while (cursor.J)
			{
				DBC member = cursor.LC;
				maxDistance = System.Math.Max(maxDistance, MaxCornerDistance(layoutGraph.IY(member), center));
				cursor.Q();
			}

			partitionGraph.EY(partition, System.Math.Max(partitionGraph.BY(partition), 2 * maxDistance), System.Math.Max(partitionGraph.MY(partition), 2 * maxDistance));
			partitionGraph.PY(partition, center);
		}

		/// <summary>
		/// Returns the largest SZ.L value between the point and the four corners of the rectangle.
		/// </summary>
		private static double MaxCornerDistance(KZ bounds, SZ point)
		{
			SZ topLeft = bounds.LB;
			SZ bottomRight = new SZ(bounds.HB + bounds.ZC, bounds.SB + bounds.JC);
			SZ bottomLeft = new SZ(bounds.HB, bounds.SB + bounds.JC);
			SZ topRight = new SZ(bounds.HB + bounds.ZC, bounds.SB);
			double distance = SZ.L(point, topLeft);
			distance = System.Math.Max(distance, SZ.L(point, bottomRight));
			distance = System.Math.Max(distance, SZ.L(point, bottomLeft));
			distance = System.Math.Max(distance, SZ.L(point, topRight));
			return distance;
		}

		/// <summary>
		/// For each node, unions the halo bounds with any label boxes, records the current size in
		/// originalSizes and, when the union differs in width or height, resizes the node around
		/// its centre. Circular mode makes the result a square.
		/// </summary>
		private void EnlargeNodes(OCC labelBoxes, bool circular)
		{
			SCC cursor = graph.AB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				KZ bounds = LNC.F(graph, node);
				if (labelBoxes != null && labelBoxes.F(node) != null)
				{
					TGC boxes = (TGC) labelBoxes.F(node);
					QQ boxCursor = boxes.ZC();
					while (boxCursor.S)
					{
						CFC box = (CFC) boxCursor.D();
						bounds = OYB.G(bounds, box.GetAbsoluteBounds());
					}
				}

				LZ size = graph.YY(node);
				// Every node is recorded, even when it is not resized, because RestoreNodeSizes
				// reads an entry for each node.
				originalSizes.T(node, size);
				if (bounds.ZC != size.ZC || bounds.JC != size.JC)
				{
					ResizeToCover(node, bounds, graph, circular);
				}

				cursor.Q();
			}
		}

		/// <summary>
		/// Example: centre (10,10), bounds (0,4,30,12). halfWidth = floor(max(10, 20) + ε) = 20 and
		/// halfHeight = floor(max(6, 6) + ε) = 6, giving 40×12, or in circular mode a square of √2
		/// × 40 ≈ 56.57.
		/// </summary>
		private static void ResizeToCover(DBC node, KZ bounds, OFC layoutGraph, bool circular)
		{
			SZ center = layoutGraph.XM(node);
			double halfWidth = System.Math.Floor(System.Math.Max(center.P - bounds.HB, bounds.HB + bounds.ZC - center.P) + Epsilon);
			double halfHeight = System.Math.Floor(System.Math.Max(center.U - bounds.SB, bounds.SB + bounds.JC - center.U) + Epsilon);
			if (!circular)
			{
				layoutGraph.EY(node, halfWidth * 2, halfHeight * 2);
			}
			else
			{
				double diameter = System.Math.Max(halfWidth, halfHeight) * 2;
				layoutGraph.EY(node, Sqrt2 * diameter, Sqrt2 * diameter);
			}

			// The centre read before resizing is set again, so the node grows around its centre.
			layoutGraph.PY(node, center);
		}

		/// <summary>
		/// Puts back the sizes recorded by EnlargeNodes while keeping each node's current centre.
		/// </summary>
		private void RestoreNodeSizes()
		{
			SCC cursor = graph.AB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				SZ center = graph.XM(node);
				graph.EY(node, (LZ) originalSizes.F(node));
				graph.PY(node, center);
				cursor.Q();
			}
		}

		/// <summary>
		/// Resizes each partition with members to the union of its members' bounds and moves it
		/// there, then shifts the member offsets by (old centre - new centre) so their absolute
		/// places stay the same.
		/// </summary>
		private void FitPartitionsToMembers(LIB partitionGraph)
		{
			SCC cursor = partitionGraph.AB();
			while (cursor.J)
			{
				DBC partition = cursor.LC;
				SZ center = partitionGraph.XM(partition);
				ABC members = partitionGraph.R(partition);
				if (!members.Q)
				{
					KZ bounds = null;
					SCC memberCursor = members.XB();
					while (memberCursor.J)
					{
						DBC member = memberCursor.LC;
						// Members hold offsets, so their bounds are shifted by the partition
						// centre to get absolute rectangles.
						KZ memberBounds = GetMemberBounds(member, center);
						bounds = OYB.G(bounds, memberBounds);
						memberCursor.Q();
					}

					partitionGraph.EY(partition, (LZ) bounds);
					partitionGraph.UY(partition, bounds.LB);
					double dx = center.P - partitionGraph.JM(partition);
					double dy = center.U - partitionGraph.QM(partition);
					SCC moveCursor = members.XB();
					while (moveCursor.J)
					{
						DBC movedMember = moveCursor.LC;
						SZ position = graph.XM(movedMember);
						graph.PY(movedMember, position.P + dx, position.U + dy);
						moveCursor.Q();
					}
				}

				cursor.Q();
			}
		}

		private KZ GetMemberBounds(DBC node, SZ offset)
		{
			KZ bounds = graph.IY(node);
			return new KZ(offset.P + bounds.HB, offset.U + bounds.SB, bounds.ZC, bounds.JC);
		}

		/// <summary>
		/// Configures a CPB router with the tree layouter's IIC and ED settings and runs it on the
		/// partition graph.
		/// </summary>
		private void RouteEdges(LIB partitionGraph, SIB settings)
		{
			CPB router = new CPB();
			router.M(settings.IIC);
			router.G(settings.ED);
			router.YL(partitionGraph);
			router.YL(partitionGraph);
		}

		/// <summary>
		/// Assigns each tree edge the angle from its source partition's position to its target's,
		/// measured from the direction toward the source's parent. A partition's position is the
		/// mean of its members; an empty partition takes the mean of its neighbours' positions.
		/// </summary>
		private void CalculateSketchAngles(LIB partitionGraph, MCC angles)
		{
			SZ[] positions = new SZ[partitionGraph.CB];
			SCC cursor = partitionGraph.AB();
			while (cursor.J)
			{
				DBC partition = cursor.LC;
				ABC members = partitionGraph.R(partition);
				// positions is indexed by partition.Z and sized to CB, so the indices must lie
				// below the partition count.
				if (positions[partition.Z] == null)
				{
					if (members.Count > 0)
					{
						positions[partition.Z] = GetCenter(members);
					}
					else
					{
						int count = 0;
						double sumX = 0;
						double sumY = 0;
						VGC edgeCursor = partition.NC();
						while (edgeCursor.J)
						{
							KGC edge = edgeCursor.EC;
							DBC neighbor = edge.V(partition);
							if (positions[neighbor.Z] == null)
							{
								positions[neighbor.Z] = GetCenter(partitionGraph.R(neighbor));
							}

							sumX += positions[neighbor.Z].P;
							sumY += positions[neighbor.Z].U;
							edgeCursor.Q();
							count++;
						}

						sumX /= count;
						sumY /= count;
						positions[partition.Z] = new SZ(sumX, sumY);
					}
				}

				cursor.Q();
			}

			SCC nodeCursor = partitionGraph.AB();
			while (nodeCursor.J)
			{
				DBC node = nodeCursor.LC;
				double x = positions[node.Z].P;
				double y = positions[node.Z].U;
				KGC outEdge = node.FC;
				while (outEdge != null)
				{
					SZ parentPosition = null;
					if (node.SC > 0)
					{
						parentPosition = positions[node.AC.J.Z];
					}

					// Without a parent the reference is π. Angles below the reference get 2π
					// added, so they count onward from the parent's direction.
					double referenceAngle = System.Math.PI;
					if (parentPosition != null)
					{
						referenceAngle = System.Math.Atan2(parentPosition.U - y, parentPosition.P - x);
					}

					double targetX = positions[outEdge.Q.Z].P;
					double targetY = positions[outEdge.Q.Z].U;
					double angle = System.Math.Atan2(targetY - y, targetX - x);
					// With a reference of π/2, a child at 0 becomes 2π while one at 3π/4 stays, so
					// the second sorts first.
					if (angle < referenceAngle)
					{
						angle += 2 * System.Math.PI;
					}

					angles.J(outEdge, angle);
					outEdge = outEdge.YC;
				}

				nodeCursor.Q();
			}
		}

		/// <summary>
		/// Sorts the edges of every node in the given graph with BFC, using the edge angles first
		/// and the sketch angles for ties.
		/// </summary>
		internal virtual void SortEdges(zaldaNia.jalsaTro.Algorithms.Graph targetGraph, MCC edgeAngles, MCC sketchAngles, DBC root)
		{
			System.Collections.IComparer comparer = new BFC(this, edgeAngles, sketchAngles, root);
			SCC cursor = targetGraph.AB();
			while (cursor.J)
			{
				DBC node = cursor.LC;
				node.BB(comparer);
				cursor.Q();
			}
		}

		/// <summary>
		/// If the root has more than one member, finds the largest gap between consecutive edge
		/// angles, counted from 0 to 360, and turns the root so that the gap's middle becomes the
		/// new zero. Edge angles are shifted to match, the root's edges are re-sorted, and the turn
		/// is returned; otherwise 0.
		/// </summary>
		internal virtual double AlignRoot(LIB partitionGraph, DBC root, MCC angles, MCC sketchAngles)
		{
			if (partitionGraph.R(root).Count > 1)
			{
				double previousAngle = 0;
				double largestGap = 0;
				double gapCenter = 0;
				VGC cursor = root.TC();
				while (cursor.J)
				{
					KGC edge = cursor.EC;
					double angle = angles.O(edge);
					if (angle - previousAngle > largestGap)
					{
						largestGap = angle - previousAngle;
						gapCenter = (previousAngle + angle) / 2;
					}

					previousAngle = angle;
					cursor.Q();
				}

				// Example: angles 30, 90, 200 give gaps 30, 60 and 110 (middle 145); the closing
				// gap 360-200 = 160 is larger, so the middle is 280, and the angles become 110,
				// 170 and 280.
				if (360 - previousAngle > largestGap)
				{
					gapCenter = (360 + previousAngle) / 2;
				}

				RotatePartition(partitionGraph, root, gapCenter);
				VGC updateCursor = root.TC();
				while (updateCursor.J)
				{
					KGC edge = updateCursor.EC;
					double angle = angles.O(edge) - gapCenter;
					while (angle < 0)
					{
						angle += 360;
					}

					angles.J(edge, angle);
					if (fromSketch)
					{
						sketchAngles.J(edge, sketchAngles.O(edge) - gapCenter);
					}

					updateCursor.Q();
				}

				root.BB(new BFC(this, angles, sketchAngles, root));
				return gapCenter;
			}

			return 0;
		}

		/// <summary>
		/// Depth-first: each child partition is turned by the TT.H value of the direction from
		/// parent centre to child centre plus the child's node angle, and then its own children
		/// follow.
		/// </summary>
		internal virtual void RotateSubtrees(LIB partitionGraph, DBC node, OCC nodeAngles)
		{
			SZ center = partitionGraph.XM(node);
			VGC cursor = node.TC();
			while (cursor.J)
			{
				KGC edge = cursor.EC;
				DBC child = edge.Q;
				SZ childCenter = partitionGraph.XM(child);
				double dx = childCenter.P - center.P;
				double dy = childCenter.U - center.U;
				double angle = TT.H(System.Math.Atan2(dy, dx));
				if (nodeAngles.F(child) != null)
				{
					angle += nodeAngles.O(child);
				}

				RotatePartition(partitionGraph, child, angle);
				RotateSubtrees(partitionGraph, child, nodeAngles);
				cursor.Q();
			}
		}

		/// <summary>
		/// Turns the member offsets of a partition about the origin by TT.L(angle); the origin is
		/// the partition centre because members are still relative. With a TT.L value of π/2, (3,1)
		/// maps to (-1,3).
		/// </summary>
		internal virtual void RotatePartition(LIB partitionGraph, DBC partition, double angle)
		{
			angle = TT.L(angle);
			ABC members = partitionGraph.R(partition);
			// A single member sits at the centre, so turning it would change nothing.
			if (members.Count <= 1)
			{
				return;
			}

			SCC cursor = members.XB();
			while (cursor.J)
			{
				DBC member = cursor.LC;
				double x = graph.JM(member);
				double y = graph.QM(member);
				double cos = System.Math.Cos(angle);
				double sin = System.Math.Sin(angle);
				double rotatedX = x * cos - sin * y;
				double rotatedY = x * sin + cos * y;
				graph.PY(member, rotatedX, rotatedY);
				cursor.Q();
			}
		}

		/// <summary>
		/// Builds a lookup from each node's Z to its partition's Z, then computes edge and node
		/// angles recursively from the root partition.
		/// </summary>
		internal virtual void CalculateTreeAngles(LIB partitionGraph, MCC edgeAngles, OCC nodeAngles)
		{
			int[] partitionIndex = new int[graph.BB];
			SCC partitions = partitionGraph.AB();
			while (partitions.J)
			{
				DBC partition = partitions.LC;
				ABC members = partitionGraph.R(partition);
				SCC memberCursor = members.XB();
				while (memberCursor.J)
				{
					DBC member = memberCursor.LC;
					partitionIndex[member.Z] = partition.Z;
					memberCursor.Q();
				}

				partitions.Q();
			}

			DBC root = partitionGraph.R();
			CalculateTreeAngles(partitionGraph, root, partitionIndex, edgeAngles, nodeAngles);
		}

		/// <summary>
		/// For each tree edge, sums the negated x and the y of the member-side and child-side ends
		/// of its original edges, and takes TT.H of atan2 of each sum: the member side minus this
		/// node's angle becomes the edge angle, and the child side becomes the child's node angle.
		/// </summary>
		internal virtual void CalculateTreeAngles(LIB partitionGraph, DBC node, int[] partitionIndex, MCC edgeAngles, OCC nodeAngles)
		{
			int index = node.Z;
			double nodeAngle = nodeAngles.O(node);
			VGC cursor = node.TC();
			while (cursor.J)
			{
				KGC edge = cursor.EC;
				XGC originalEdges = partitionGraph.G(edge);
				int childSize = partitionGraph.R(edge.Q).Count;
				// When the child has more than five members and exactly as many original edges,
				// IB(0) is called on the edge list before the sums.
				if (childSize > 5 && originalEdges.Count == childSize)
				{
					originalEdges.IB(0);
				}

				double childX = 0;
				double childY = 0;
				double parentX = 0;
				double parentY = 0;
				VGC originalCursor = originalEdges.WB();
				while (originalCursor.J)
				{
					KGC originalEdge = originalCursor.EC;
					DBC inner;
					DBC outer;
					if (partitionIndex[originalEdge.J.Z] == index)
					{
						inner = originalEdge.J;
						outer = originalEdge.Q;
					}
					else
					{
						inner = originalEdge.Q;
						outer = originalEdge.J;
					}

					parentX -= graph.JM(inner);
					parentY += graph.QM(inner);
					childX -= graph.JM(outer);
					childY += graph.QM(outer);
					originalCursor.Q();
				}

				// A zero sum leaves the angle unset, so an edge or child whose ends cancel out
				// keeps whatever the map held.
				if (parentX != 0 || parentY != 0)
				{
					double edgeAngle = TT.H(System.Math.Atan2(parentY, parentX)) - nodeAngle;
					while (edgeAngle < 0)
					{
						edgeAngle += 360;
					}

					edgeAngles.J(edge, edgeAngle);
				}

				if (childX != 0 || childY != 0)
				{
					double childAngle = TT.H(System.Math.Atan2(childY, childX));
					if (childAngle < 0)
					{
						childAngle += 360;
					}

					// Stored before the recursive call, which reads it back as that child's
					// nodeAngle.
					nodeAngles.J(edge.Q, childAngle);
				}

				CalculateTreeAngles(partitionGraph, edge.Q, partitionIndex, edgeAngles, nodeAngles);
				cursor.Q();
			}
		}

		/// <summary>
		/// With a sketch, a VFC router gets the DKC.Z and DKC.J flags. For partition style 2,
		/// routing runs through a WYB wrapper while the cycle layouter's IR is off; both are
		/// restored after base.YL returns.
		/// </summary>
		public override void YL(OFC G)
		{
			if (fromSketch && IR && NR is VFC)
			{
				((VFC) NR).AQ = DKC.Z | DKC.J;
			}

			if (IR && partitionStyle == 2)
			{
				UFC originalRouter = NR;
				bool cycleFlag = cycleLayouter.IR;
				WYB wrapper = new WYB(originalRouter);
				wrapper.G(true);
				NR = wrapper;
				cycleLayouter.IR = false;
				base.YL(G);
				cycleLayouter.IR = cycleFlag;
				NR = originalRouter;
			}
			else
			{
				base.YL(G);
			}
		}

		/// <summary>
		/// Mean position of the nodes; an empty list gives (0,0). (0,0) and (4,2) give (2,1).
		/// </summary>
		internal virtual SZ GetCenter(ABC nodes)
		{
			double x = 0;
			double y = 0;
			if (nodes.Count > 0)
			{
				SCC cursor;
				for (cursor = nodes.XB(); cursor.J; cursor.Q())
				{
					DBC node = cursor.LC;
					x += graph.JM(node);
					y += graph.QM(node);
				}

				x /= nodes.Count;
				y /= nodes.Count;
			}

			SZ center = new SZ(x, y);
			return center;
		}

		/// <summary>
		/// Wraps an angle into [0, 2π): -π/2 becomes 3π/2, and 5π becomes π.
		/// </summary>
		internal static double NormalizeAngle(double angle)
		{
			while (angle < 0)
			{
				angle += 2 * System.Math.PI;
			}

			while (angle >= 2 * System.Math.PI)
			{
				angle -= 2 * System.Math.PI;
			}

			return angle;
		}

		/// <summary>
		/// Detects overlaps between node and label boxes that involve at least
		/// one movable node.
		/// </summary>
		internal class VDC
			: YZ.QT
		{
			internal VDC(double nodeDistance, double labelDistance, OCC movableNodes)
			{
				this.nodeDistance = nodeDistance;
				this.labelDistance = labelDistance;
				this.movableNodes = movableNodes;
			}

			/// <summary>
			/// Checks two boxes of different nodes for a distance below the
			/// required minimum.
			/// </summary>
			public virtual void H(object G, object M)
			{
				GFC first = (GFC) G;
				GFC second = (GFC) M;
				// Boxes of the same node never conflict with each other.
				if (first.GetNode() != second.GetNode())
				{
					bool firstMovable = movableNodes.K(first.GetNode());
					bool secondMovable = movableNodes.K(second.GetNode());
					// Pairs in which neither node moves are ignored, since compaction cannot
					// change them.
					if (firstMovable || secondMovable)
					{
						double distance = OYB.M(first.GetBounds(), second.GetBounds());
						// Two node boxes must be at least nodeDistance apart; any pair involving a
						// label box uses labelDistance. The value compared is OYB.M of the raw,
						// unenlarged bounds.
						if (first.IsNodeBox() && second.IsNodeBox())
						{
							if (distance < nodeDistance)
							{
								overlapFound = true;
							}
						}
						else if (distance < labelDistance)
						{
							overlapFound = true;
						}
					}
				}
			}

			/// <summary>
			/// Returns whether an overlap was found.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool HasOverlap()
			{
				return overlapFound;
			}

			/// <summary>
			/// Once set, the flag stays true for the detector's lifetime; a fresh detector is made
			/// for each shrink step.
			/// </summary>
			private bool overlapFound;
			private double nodeDistance;
			private double labelDistance;
			private OCC movableNodes;
		}

		/// <summary>
		/// An obstacle for overlap detection: Z exposes the enlarged rectangle, while GetBounds
		/// keeps the raw one for the exact distance test.
		/// </summary>
		internal class GFC : IZ
		{
			internal GFC(KZ enlargedBounds, KZ bounds, DBC node, sbyte type)
			{
				this.enlargedBounds = enlargedBounds;
				this.bounds = bounds;
				this.node = node;
				this.type = type;
			}

			internal const sbyte NodeType = 0;
			internal const sbyte LabelType = 1;

			[System.Runtime.CompilerServices.SpecialName]
			public virtual DBC GetNode()
			{
				return node;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual bool IsNodeBox()
			{
				return type == NodeType;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual KZ GetBounds()
			{
				return bounds;
			}

			public virtual KZ Z
			{
				get { return enlargedBounds; }
			}

			private KZ enlargedBounds;
			private KZ bounds;
			private DBC node;
			private sbyte type;
		}

		/// <summary>
		/// A label box stored as an offset from its node's centre. For a centre (50,50) and a label
		/// (60,40,20,10) the offset is (10,-10,20,10); once the node moves to (100,0), the absolute
		/// box is (110,-10,20,10).
		/// </summary>
		internal class CFC
		{
			private readonly MFC owner;
			private KZ relativeBounds;
			private DBC parent;
			private DBC node;

			public CFC(MFC owner, DBC parent, DBC node, KZ bounds)
			{
				this.owner = owner;
				this.parent = parent;
				this.node = node;
				SZ center = this.owner.graph.XM(node);
				relativeBounds = new KZ(bounds.HB - center.P, bounds.SB - center.U, bounds.ZC, bounds.JC);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual DBC GetNode()
			{
				return node;
			}

			/// <summary>
			/// Returns the rectangle relative to the node's center.
			/// </summary>
			/// <returns> the rectangle relative to the node's center.
			/// </returns>
			[System.Runtime.CompilerServices.SpecialName]
			public virtual KZ GetRelativeBounds()
			{
				return relativeBounds;
			}

			/// <summary>
			/// Returns the absolute rectangle.
			/// </summary>
			/// <returns> the absolute rectangle.
			/// </returns>
			[System.Runtime.CompilerServices.SpecialName]
			public virtual KZ GetAbsoluteBounds()
			{
				SZ center = owner.graph.XM(node);
				KZ bounds = new KZ(center.P + relativeBounds.HB, center.U + relativeBounds.SB, relativeBounds.ZC, relativeBounds.JC);
				return bounds;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public virtual DBC GetParent()
			{
				return parent;
			}
		}

		/// <summary>
		/// Orders edges by angle. For equal angles with a sketch, it compares sketch angles, and
		/// for edges leaving center it first rebases them to start opposite the first edge's angle.
		/// </summary>
		internal class BFC : System.Collections.IComparer
		{
			private readonly MFC owner;
			internal MCC angles;
			internal MCC sketchAngles;
			internal DBC center;

			internal BFC(MFC owner, MCC angles, MCC sketchAngles, DBC center)
			{
				this.owner = owner;
				this.angles = angles;
				this.sketchAngles = sketchAngles;
				this.center = center;
			}

			/// <summary>
			/// Orders edges by their angle; ties are broken by the sketch angle
			/// when the layout starts from a sketch.
			/// </summary>
			public virtual int Compare(object o1, object o2)
			{
				KGC first = (KGC) o1;
				KGC second = (KGC) o2;
				int result = HPC.S(angles.O(first), angles.O(second));
				if (result != 0)
				{
					return result;
				}

				if (!owner.fromSketch)
				{
					return 0;
				}

				double firstAngle = sketchAngles.O(first);
				double secondAngle = sketchAngles.O(second);
				if (first.J == center)
				{
					// The reference lies opposite the first edge's TT.L angle. With a reference of
					// 3π/2, a sketch angle of π/2 becomes 5π/2, so it sorts after angles at or
					// above 3π/2.
					double reference = NormalizeAngle(TT.L(angles.O(first)) + System.Math.PI);
					firstAngle = NormalizeAngle(firstAngle);
					secondAngle = NormalizeAngle(secondAngle);
					if (firstAngle < reference)
					{
						firstAngle += 2 * System.Math.PI;
					}

					if (secondAngle < reference)
					{
						secondAngle += 2 * System.Math.PI;
					}
				}

				if (firstAngle > secondAngle)
				{
					return 1;
				}

				return secondAngle > firstAngle ? -1 : 0;
			}
		}
	}
}
