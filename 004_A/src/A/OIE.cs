/*
 * Lays out a graph on circles. In one mode every node goes on a single circle; otherwise SPS
 * splits the graph into parts, the circle layouter lays out each part around the origin, and NPS
 * places the parts as nodes of a tree. TK is the entry point: it sets the graph field, which the
 * instance helpers and NodeLabelBox read, and it gives back the size map at the end. When labels
 * or halos count, nodes are first enlarged to cover them, laid out, and shrunk back, and
 * CompactCircle then pulls each circle inward until boxes come too close. Tree edge angles come
 * from where the connecting nodes sit on each circle, and each child circle is turned to face its
 * parent; an optional pass compacts the tree with the HPS router and moves each circle with its
 * center.
 */
using System;
using System.Collections;

namespace A
{
	/// <summary>
	/// Places nodes on circles: either all nodes on a single circle or one circle
	/// per partition, with the partitions arranged as a tree.
	/// </summary>
	public class OIE:NO
	{
		/// <summary>
		/// Key under which TK and LayoutPartitions look up a data provider for circle ids; when one
		/// is registered, AssignCircleIds writes one id per node into it.
		/// </summary>
		public static readonly System.Object MC = "y.layout.circular.CircularLayouter.CIRCLE_ID_HOLDER_DPKEY";
		public static readonly System.Object DC = SPS.aas;

		/// <summary>
		/// Tolerance added before rounding node box extents down.
		/// </summary>
		private const double Epsilon = 1e-05;
		
		/// <summary>
		/// Circles with more nodes than this are connected through a single edge only.
		/// </summary>
		private const int LargeCircleThreshold = 5;
		/// <summary>
		/// Maximal number of fine shrinking steps CompactCircle makes after the coarse ones.
		/// </summary>
		private const int MaxFineSteps = 10;
		
		/// <summary>
		/// Maximal number of coarse shrinking steps.
		/// </summary>
		private const int MaxCoarseSteps = 20;
		
		/// <summary>
		/// Factor a circle is shrunk by in each coarse step.
		/// </summary>
		private const double CoarseShrinkFactor = 0.9;
		/// <summary>
		/// Value of layoutStyle for which PF wraps the layout stage in a VNS before running.
		/// </summary>
		private const sbyte GroupsLayoutStyle = 2;
		private static readonly double Sqrt2 = System.Math.Sqrt(2);
		/// <summary>
		/// Stored as sbyte and cast to and from GIE by AQ; it is handed to SPS in LayoutPartitions
		/// and compared with GroupsLayoutStyle in PF.
		/// </summary>
		private sbyte layoutStyle;
		private FZE graph;
		private BZE cycleLayouter;
		private NPS treeLayouter;
		/// <summary>
		/// Raw value behind CO; its setter also replaces cycleLayouter to match it.
		/// </summary>
		private sbyte partitionStyle;
		private bool fromSketch;
		private bool considerNodeLabels;
		/// <summary>
		/// Map from node to its size before ApplyNodeBoxes resized it; RestoreNodeSizes reads it,
		/// so a restore must follow an apply.
		/// </summary>
		private IEE originalSizes;
		/// <summary>
		/// When true, which is the default, LayoutPartitions skips the tree compaction pass with
		/// the HPS router.
		/// </summary>
		private bool skipTreeCompaction = true;
		
		/// <summary>
		/// Picks the circle layouter from the partition style the same way the CO setter does,
		/// creates the tree layouter, sets AQ on MK and, when UK is a WIC, turns its PTE off.
		/// </summary>
		public OIE()
		{
			if ((WIE) partitionStyle == default(WIE))
			{
				cycleLayouter = new BZE();
			}
			else
			{
				if ((WIE) partitionStyle == WIE.P)
				{
					cycleLayouter = new UNS();
					((UNS) cycleLayouter).S(false);
				}
				else if ((WIE) partitionStyle == WIE.L)
				{
					cycleLayouter = new UNS();
					((UNS) cycleLayouter).S(true);
				}
			}
			treeLayouter = new NPS();
			((JHE) MK).AQ = WME.P;
			EZE e = UK;
			if ((e) is WIC)
			{
				((WIC) e).PTE = false;
			}
		}
		
		public virtual bool NK
		{
			get
			{
				return considerNodeLabels;
			}
			
			set
			{
				considerNodeLabels = value;
			}
		}
		
		public virtual bool WY
		{
			get
			{
				return skipTreeCompaction;
			}
			
			set
			{
				skipTreeCompaction = value;
			}
		}
		
		public virtual bool XY
		{
			get
			{
				return fromSketch;
			}
			
			set
			{
				fromSketch = value;
			}
		}
		
		/// <summary>
		/// The getter converts the tree layouter's value with MAC.S and casts the result to int;
		/// the setter stores the int as a double.
		/// </summary>
		public virtual int BO
		{
			get
			{
				return (int) MAC.S(treeLayouter.S());
			}
			
			set
			{
				treeLayouter.S((double) value);
			}
		}
		
		public virtual GIE AQ
		{
			get
			{
				return (GIE) layoutStyle;
			}
			
			set
			{
				layoutStyle = (sbyte) value;
			}
		}
		
		public virtual BZE EO
		{
			get
			{
				return cycleLayouter;
			}
			
		}
		
		public virtual APS SO
		{
			get
			{
				return treeLayouter;
			}
			
		}
		
		public virtual WIE CO
		{
			get
			{
				return (WIE) partitionStyle;
			}
			
			// The setter creates a new instance, so settings made earlier on the object returned
			// by EO are not carried over; configure EO after setting CO. Values other than the
			// default, P and L leave the current layouter in place.
			set
			{
				partitionStyle = (sbyte) value;
				if (value == default(WIE))
				{
					cycleLayouter = new BZE();
				}
				else
				{
					if (WIE.P.Equals(value))
					{
						cycleLayouter = new UNS();
						((UNS) cycleLayouter).S(false);
					}
					else if (WIE.L.Equals(value))
					{
						cycleLayouter = new UNS();
						((UNS) cycleLayouter).S(true);
					}
				}
				return ;
			}
			
		}
		
		/// <summary>
		/// Accepts every graph; TK itself returns early when BS is below 2.
		/// </summary>
		public override bool LK(FZE layoutGraph)
		{
			return true;
		}
		
		public override void TK(FZE layoutGraph)
		{
			// Such graphs are left untouched: originalSizes is not refreshed and nothing is
			// restored.
			if (layoutGraph.BS < 2)
			{
				return ;
			}
			
			graph = layoutGraph;

			// When fromSketch is set, both layouters start from the current drawing.
			cycleLayouter.ZO = fromSketch;
			treeLayouter.XY = fromSketch;

			originalSizes = layoutGraph.XS();

			// Every style except GIE.T goes through partitions; GIE.T puts all nodes on one
			// circle.
			if (AQ != GIE.T)
			{
				LayoutPartitions();
			}
			else
			{
				IEE labelBoxes = null;
				if (considerNodeLabels)
				{
					labelBoxes = CollectLabelBoxes();
				}
				else
				{
					labelBoxes = TJC.L();
				}

				// Nodes are enlarged to round boxes covering halos and outside labels before the
				// circle layout, so the spacing accounts for them. After the layout they are
				// shrunk back and the circle is compacted.
				if (NeedsNodeBoxes(layoutGraph))
				{
					ApplyNodeBoxes(labelBoxes, true);
				}

				cycleLayouter.TK(layoutGraph);

				if (NeedsNodeBoxes(layoutGraph))
				{
					RestoreNodeSizes();
					VSE allNodes = new VSE(layoutGraph.IS());
					VSE circleNodes = allNodes;
					// A UNS layouter reports its circle order through R. Only those nodes move
					// during compaction, while all nodes are checked for overlaps.
					if ((cycleLayouter) is UNS)
					{
						circleNodes = ((UNS) cycleLayouter).R();
					}
					CompactCircle(circleNodes, allNodes, labelBoxes);
				}
				// Without a partition, every node gets circle id 0.
				AssignCircleIds(layoutGraph, null);
			}
			// Gives back the node map obtained from XS at the start of this run.
			layoutGraph.EC(originalSizes);
			return ;
		}
		
		/// <summary>
		/// Collects the label boxes of each node that are not contained in the node itself.
		/// </summary>
		private IEE CollectLabelBoxes()
		{
			// Gives every node a list, possibly empty, of label boxes. Labels whose bounds lie
			// inside the node (TE) are skipped, since the node box already covers them. This must
			// run after graph is set, because NodeLabelBox reads node positions.
			IEE result = TJC.L();
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				AY nodeBounds = graph.PN(node);
				RQE[] labels = graph.QC(node);
				MBE boxes = new MBE();
				
				for (int i = 0; i < labels.Length; i++)
				{
					RQE label = labels[i];
					AY labelBounds = label.R;
					if (nodeBounds.TE(labelBounds))
					{
						continue;
					}

					OIE.NodeLabelBox box = new OIE.NodeLabelBox(this, null, node, labelBounds);
					boxes.M(box);
				}

				result.H(node, boxes);
				nodes.G();
			}
			return result;
		}
		
		/// <summary>
		/// Returns true when labels are considered, or when the provider under CJE.S gives some
		/// node a halo that is neither null nor equal to CJE.P; the scan stops at the first such
		/// node.
		/// </summary>
		private bool NeedsNodeBoxes(FZE layoutGraph)
		{
			if (considerNodeLabels)
			{
				return true;
			}

			OBE haloProvider = layoutGraph.RE(CJE.S);
			if(haloProvider == null) return false;
			
			REE nodes = layoutGraph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;

				CJE halo = (CJE) haloProvider.Q(node);
				if (halo == null || halo.Equals(CJE.P))
				{
					nodes.G();
				}
				else
				{
					return true;
				}
			}
			return false;
		}
		
		internal virtual void LayoutPartitions()
		{
			EJE.O(graph);
			EJE.TE(graph);
			
			SPS partition = new SPS(graph);
			partition.S(layoutStyle);
			
			// Ids are written before any layout, one per part, in part iteration order.
			AssignCircleIds(graph, partition);
			
			IEE labelBoxes = null;
			if (considerNodeLabels)
			{
				labelBoxes = CollectLabelBoxes();
			}
			else
			{
				labelBoxes = TJC.L();
			}
			if (NeedsNodeBoxes(graph))
			{
				ApplyNodeBoxes(labelBoxes, true);
			}
			
			KSE root = partition.K();
			XBE sketchAngles = partition.BC();
			// Sketch angles are measured from node positions before any part is laid out, so this
			// must come before the loop below.
			if (fromSketch)
			{
				ComputeSketchAngles(partition, sketchAngles);
			}
			
			//lay out each partition on its own circle
			IEE cycleOrders = partition.XS();
			// P() and BE() bracket the loop, and S(part) with P(part) bracket each pass. While a
			// part is selected, graph.XE is treated as the part's node count and graph.TS as its
			// single node.
			partition.P();
			REE parts = partition.IS();
			while (parts.O)
			{
				KSE part = parts.RE;
				partition.S(part);
				// A part with no node gets a 1 by 1 box. A part with one node takes that node's
				// size, and the node is put at the origin, so its coordinates are relative to the
				// part like the circle members.
				if (graph.XE <= 1)
				{
					if (graph.XE != 1)
					{
						partition.TN(part, 1d, 1d);
					}
					else
					{
						KSE single = graph.TS;
						partition.TN(part, graph.NN(single));
						graph.LN(single, 0d, 0d);
					}
				}
				else
				{
					if ((cycleLayouter) is UNS)
					{
						((UNS) cycleLayouter).S(partition.L(part));
					}
					if (fromSketch)
					{
						if (part != root)
						{
							// Turns the direction of the incoming tree edge into a circle
							// rotation. After normalizing to [0, 2π), r = π/2 gives π − π/2 = π/2,
							// while r = 0 falls to the else branch and gives −π.
							double rotation = NormalizeAngle(sketchAngles.D(part.IE));
							if (rotation > 0d)
							{
								rotation = Math.PI - rotation;
							}
							else
							{
								rotation = -Math.PI - rotation;
							}
							cycleLayouter.IO(rotation);
						}
						else
						{
							cycleLayouter.IO(0d);
						}
					}
					// For example, a part of 6 nodes sets VO to π/6.
					cycleLayouter.VO = Math.PI / graph.XE;
					cycleLayouter.TK(graph);
					HY size = graph.DC();
					// The part's tree node takes the circle's size, so NPS can space the circles.
					partition.TN(part, (double) size.T, (double) size.L);
					if ((cycleLayouter) is UNS)
					{
						cycleOrders.H(part, ((UNS) cycleLayouter).R());
					}
				}
				partition.P(part);
				parts.G();
			}
			// Member coordinates are still relative to their circle here. They are shifted to
			// absolute places only after the tree layout and the rotations.
			partition.BE();
			
			//arrange the circles as a tree
			IEE nodeAngles = partition.XS();
			XBE edgeAngles = partition.BC();
			// Order matters: ComputeAngles fills edgeAngles and nodeAngles, SortOutEdges orders
			// each node's edges by them, and AlignRoot relies on the root's edges being sorted in
			// ascending order when it looks for gaps.
			ComputeAngles(partition, edgeAngles, nodeAngles);
			SortOutEdges(partition, edgeAngles, sketchAngles, root);
			double rootRotation = AlignRoot(partition, root, edgeAngles, sketchAngles);
			treeLayouter.S(edgeAngles, nodeAngles);
			if (fromSketch)
			{
				treeLayouter.S(sketchAngles);
			}
			treeLayouter.TK(partition);
			// Turns each child circle to face its parent, using the centers the tree layout has
			// just produced.
			RotateSubtrees(partition, root, nodeAngles);
			
			if (fromSketch && rootRotation != 0d)
			{
				// Graph and partition are shifted so the point (LE, TE) of the root circle's box
				// sits at the origin, rotated back by the root rotation with FOC, then shifted
				// back, which makes that point the pivot.
				JY box = EJE.PE(graph, partition.K(root).OS());
				double translateX = box.LE;
				double translateY = box.TE;
				
				FOC rotator = new FOC();
				FOC.NAE(graph, - translateX, - translateY);
				FOC.NAE(partition, - translateX, - translateY);
				rotator.RVE = ROC.L;
				rotator.KVE = - rootRotation;
				rotator.TK(graph);
				rotator.TK(partition);
				FOC.NAE(graph, translateX, translateY);
				FOC.NAE(partition, translateX, translateY);
			}
			
			// Sizes are restored first so CompactCircle checks the true sizes; a circle with one
			// member has nothing to compact.
			if (NeedsNodeBoxes(graph))
			{
				RestoreNodeSizes();
				REE circles = partition.IS();
				while (circles.O)
				{
					KSE circle = circles.RE;
					VSE members = partition.K(circle);
					if (members.Count > 1)
					{
						VSE order;
						if (cycleOrders.Q(circle) != null)
						{
							order = (VSE) cycleOrders.Q(circle);
						}
						else
						{
							order = members;
						}
						CompactCircle(order, members, labelBoxes);
					}
					circles.G();
				}
				// The part boxes are refit after compaction, since the circles may have shrunk.
				FitPartitionBoxes(partition);
			}
			partition.EC(cycleOrders);
			
			//move the nodes of each circle to the circle's place
			REE owners = partition.IS();
			while (owners.O)
			{
				KSE owner = owners.RE;
				RY offset = partition.WC(owner);
				REE members = partition.K(owner).OS();
				while (members.O)
				{
					KSE member = members.RE;
					graph.LN(member, offset.T + graph.YC(member), offset.R + graph.OC(member));
					members.G();
				}
				owners.G();
			}
			
			if (!skipTreeCompaction)
			{
				// For compaction, nodes are enlarged to their halo boxes without rounding; their
				// sizes are restored after the circles are moved.
				bool hasHalos = CJE.I(graph);
				if (hasHalos)
				{
					ApplyNodeBoxes(null, false);
				}
				
				// Centers before routing, so each circle can later be moved by the same distance
				// as its part.
				IEE oldCenters = partition.XS();
				REE centerParts = partition.IS();
				while (centerParts.O)
				{
					KSE part = centerParts.RE;
					oldCenters.H(part, partition.WC(part));
					centerParts.G();
				}
				
				IEE enlargedMarks = partition.XS();
				partition.LC(HPS.I, enlargedMarks);
				IEE labelBoxMap = partition.XS();
				partition.LC(HPS.Z, labelBoxMap);
				REE markParts = partition.IS();
				while (markParts.O)
				{
					KSE part = markParts.RE;
					// Marks 1 for parts enlarged to cover all member corners and 0 for the others.
					// Every part is enlarged when halos exist; otherwise only parts with more than
					// one member are.
					if (hasHalos || partition.K(part).Count > 1)
					{
						EnlargeToCoverChildren(part, partition, graph);
						enlargedMarks.G(part, 1);
					}
					else
					{
						enlargedMarks.G(part, 0);
					}
					labelBoxMap.H(part, new MBE());
					markParts.G();
				}
				
				XBE segments = partition.BC();
				partition.LC(HPS.Q, segments);
				YBE edges = partition.ZS();
				while (edges.O)
				{
					ABE edge = edges.PE;
					// Only tree edges that stand for at least one graph edge get ports and
					// segments; the ports are taken from the first such graph edge.
					UBE realEdges = partition.S(edge);
					if (realEdges != null && !realEdges.G)
					{
						ABE firstEdge = realEdges.US();
						KSE source;
						// A graph edge may run against the tree edge, so the part of each endpoint
						// is compared with the tree edge's ends to decide which endpoint counts as
						// source and which as target.
						if (edge.O == partition.T(firstEdge.O))
						{
							source = firstEdge.O;
						}
						else
						{
							source = firstEdge.G;
						}
						KSE target;
						if (edge.G == partition.T(firstEdge.G))
						{
							target = firstEdge.G;
						}
						else
						{
							target = firstEdge.O;
						}
						partition.GN(edge, graph.WC(source));
						partition.WN(edge, graph.WC(target));
						
						MBE edgeSegments = new MBE();
						YBE realIt = realEdges.DS();
						while (realIt.O)
						{
							ABE realEdge = realIt.PE;
							KSE from;
							if (edge.O == partition.T(realEdge.O))
							{
								from = realEdge.O;
							}
							else
							{
								from = realEdge.G;
							}
							KSE to;
							if (edge.G == partition.T(realEdge.G))
							{
								to = realEdge.G;
							}
							else
							{
								to = realEdge.O;
							}
							// One segment per graph edge, oriented like the tree edge.
							edgeSegments.M(new HPS.DPS(edge, graph.WC(from), graph.WC(to)));
							realIt.G();
						}
						segments.H(edge, edgeSegments);
					}
					edges.G();
				}
				
				if (considerNodeLabels)
				{
					REE nodes = graph.IS();
					while (nodes.O)
					{
						KSE node = nodes.RE;
						MBE nodeLabels = (MBE) labelBoxes.Q(node);
						if (nodeLabels != null)
						{
							KSE part = partition.T(node);
							RY center = partition.WC(part);
							JU labelIt = nodeLabels.JE();
							while (labelIt.O)
							{
								OIE.NodeLabelBox label = (OIE.NodeLabelBox) labelIt.SE;
								AY bounds = label.AbsoluteBounds();
								// Label boxes are stored relative to the part center, because the
								// router moves the part.
								AY relative = new AY(bounds.KS - center.T, bounds.FS - center.R, bounds.HE, bounds.UE);
								((MBE) labelBoxMap.Q(part)).M(relative);
								labelIt.G();
							}
						}
						nodes.G();
					}
				}
				
				RunTreeRouter(partition, treeLayouter);
				
				//move the circles by the distance their centers were moved
				REE movedParts = partition.IS();
				while (movedParts.O)
				{
					KSE part = movedParts.RE;
					RY oldCenter = (RY) oldCenters.Q(part);
					// The shift is the new part center minus the one saved before routing; a
					// center moved from (100, 50) to (120, 40) shifts every member by (20, −10).
					double dx = partition.YC(part) - oldCenter.T;
					double dy = partition.OC(part) - oldCenter.R;
					REE members = partition.K(part).OS();
					while (members.O)
					{
						KSE member = members.RE;
						graph.LN(member, dx + graph.YC(member), dy + graph.OC(member));
						members.G();
					}
					movedParts.G();
				}
				
				if (hasHalos)
				{
					RestoreNodeSizes();
				}
				// Each map registered under an HPS key is deregistered with TC before it is given
				// back.
				partition.EC(oldCenters);
				partition.TC(HPS.I);
				partition.EC(enlargedMarks);
				partition.TC(HPS.Z);
				partition.EC(labelBoxMap);
				partition.TC(HPS.Q);
				partition.SC(segments);
			}
			
			partition.G();
		}
		
		/// <summary>
		/// Writes a circle id for each node into the data provider registered
		/// with <code>CIRCLE_ID_HOLDER_DPKEY</code>.
		/// </summary>
		private void AssignCircleIds(FZE layoutGraph, SPS partition)
		{
			// Ids start at 0 and rise by one per part in iteration order; with a null partition
			// every node gets 0. A GBE provider is written directly. Otherwise the value the
			// provider returns for a node is updated if it is an ADC, and other values are left
			// alone. Nothing happens when no provider is registered under MC.
			OBE idHolder = layoutGraph.RE(MC);
			if (idHolder != null)
			{
				bool settable = idHolder is GBE;
				int circleId = 0;
				if (partition != null)
				{
					partition.P();
					REE parts = partition.IS();
					while (parts.O)
					{
						KSE part = parts.RE;
						// As in LayoutPartitions, the nodes iterated while a part is selected are
						// taken as that part's members.
						partition.S(part);
						REE nodes = layoutGraph.IS();
						while (nodes.O)
						{
							KSE node = nodes.RE;
							if (settable)
							{
								((GBE) idHolder).G(node, circleId);
							}
							else
							{
								object value = idHolder.Q(node);
								if (value is ADC)
								{
									((ADC) value).S = circleId;
								}
							}
							nodes.G();
						}
						circleId++;
						partition.P(part);
						parts.G();
					}
					partition.BE();
				}
				else
				{
					REE nodes = layoutGraph.IS();
					while (nodes.O)
					{
						KSE node = nodes.RE;
						if (settable)
						{
							((GBE) idHolder).G(node, circleId);
						}
						else
						{
							object value = idHolder.Q(node);
							if (value is ADC)
							{
								((ADC) value).S = circleId;
							}
						}
						nodes.G();
					}
				}
			}
		}
		
		/// <summary>
		/// Shrinks a circle towards its center as long as no node or label boxes overlap.
		/// </summary>
		private void CompactCircle(VSE circleNodes, VSE checkedNodes, IEE labelBoxes)
		{
			// Circles with fewer than two nodes are left as they are.
			if (circleNodes.Count < 2)
			{
				return;
			}
			
			// onCircle marks the nodes that may move; checkedNodes may hold more nodes, which are
			// only checked for overlaps.
			IEE onCircle = TJC.L();
			REE it = circleNodes.OS();
			while (it.O)
			{
				onCircle.U(it.RE, true);
				it.G();
			}
			// The center comes from the first three nodes and the radius from the first node. A
			// fresh cursor is passed because ComputeCircleCenter advances the one it gets.
			RY center = ComputeCircleCenter(circleNodes.OS(), graph);
			double radius = RY.F(center, graph.WC(circleNodes.GS()));
			IEE previousPositions = TJC.L();

			// Up to 20 shrinks by 0.9 each; three steps, for example, take a radius of 100 to
			// 72.9.
			int coarseStep = 0;
			while (coarseStep < MaxCoarseSteps)
			{
				if (ShrinkAndCheckOverlap(checkedNodes, onCircle, labelBoxes, center, CoarseShrinkFactor, previousPositions))
				{
					break;
				}
				coarseStep++;
			}
			// previousPositions holds the places from before the last shrink, so restoring undoes
			// the step that caused an overlap. If no overlap arose within 20 steps, the twentieth
			// step is undone as well.
			RestorePositions(circleNodes, previousPositions);

			// The fine factor is based on the initial radius: a radius of 100 gives 0.95, which
			// moves nodes 5 units at that radius but about 3.6 units at 72.9.
			double fineFactor = 1d - 5d / radius;
			int fineStep = 0;
			while (fineStep < MaxFineSteps)
			{
				if (ShrinkAndCheckOverlap(checkedNodes, onCircle, labelBoxes, center, fineFactor, previousPositions))
				{
					break;
				}
				fineStep++;
			}
			RestorePositions(circleNodes, previousPositions);
		}
		
		/// <summary>
		/// Each circle node needs an entry in previousPositions; ShrinkAndCheckOverlap records one
		/// for every on-circle node on each call.
		/// </summary>
		private void RestorePositions(VSE circleNodes, IEE previousPositions)
		{
			REE it = circleNodes.OS();
			while (it.O)
			{
				KSE node = it.RE;
				RY position = (RY) previousPositions.Q(node);
				graph.LN(node, position);
				it.G();
			}
		}
		
		/// <summary>
		/// Grows the box by amount on every side; a 10 by 6 box at (0, 0) with amount 2 becomes 14
		/// by 10 at (−2, −2).
		/// </summary>
		private static AY Enlarge(AY bounds, double amount)
		{
			return new AY(bounds.KS - amount, bounds.FS - amount, bounds.HE + 2 * amount, bounds.UE + 2 * amount);
		}
		
		/// <summary>
		/// Moves the circle nodes towards the center by the given factor and
		/// returns whether any node or label boxes overlap afterwards.
		/// </summary>
		private bool ShrinkAndCheckOverlap(VSE nodes, IEE onCircle, IEE labelBoxes, RY center, double factor, IEE previousPositions)
		{
			// Node boxes are padded by half of the layouter's RI on each side, so two padded boxes
			// touch at distance RI; labels use at most 2. With RI 10, nodes are padded by 5 and
			// labels by 1.
			double nodeDistance = cycleLayouter.RI;
			double labelDistance = System.Math.Min(nodeDistance, 2);
			MBE boxes = new MBE();
			REE it = nodes.OS();
			while (it.O)
			{
				KSE node = it.RE;
				if (onCircle.M(node))
				{
					RY position = graph.WC(node);
					previousPositions.H(node, position);
					double centerX = center.T;
					double centerY = center.R;
					RY moved = new RY((position.T - centerX) * factor + centerX, (position.R - centerY) * factor + centerY);
					graph.LN(node, moved);
				}

				// Boxes are taken after the move, so overlaps are judged at the new places; nodes
				// that did not move also contribute boxes.
				AY bounds = CJE.Q(graph, node);
				boxes.M(new OIE.BoxItem(OIE.Enlarge(bounds, nodeDistance * 0.5), bounds, node, OIE.BoxItem.NodeType));
				
				MBE nodeLabels = (MBE) labelBoxes.Q(node);
				if (nodeLabels != null)
				{
					JU labelIt = nodeLabels.JE();
					while (labelIt.O)
					{
						AY labelBounds = ((OIE.NodeLabelBox) labelIt.SE).AbsoluteBounds();
						boxes.M(new OIE.BoxItem(OIE.Enlarge(labelBounds, labelDistance * 0.5), labelBounds, node, OIE.BoxItem.LabelType));
						labelIt.G();
					}
				}
				it.G();
			}
			OIE.OverlapDetector detector = new OIE.OverlapDetector(nodeDistance, labelDistance, onCircle);
			// BY.P gets the items, whose U exposes the padded box, and passes pairs of them to
			// detector.V, which checks the exact distance.
			BY.P(boxes, detector);

			return detector.HasOverlap();
		}
		
		/// <summary>
		/// Needs at least two points, and two give their midpoint. From three points on, only the
		/// first three count: MU.I combines the midpoints of segments 1–2 and 2–3 with IY.M of each
		/// segment. The cursor is advanced as a side effect.
		/// </summary>
		private static RY ComputeCircleCenter(REE nodes, FZE layoutGraph)
		{
			if (nodes.CE < 2)
			{
				return null;
			}
			
			//a line?
			if (nodes.CE == 2)
			{
				RY startPoint = layoutGraph.WC(nodes.RE);
				nodes.G();
				RY endPoint = layoutGraph.WC(nodes.RE);
				return RY.Z(startPoint, endPoint);
			}
			
			RY point1 = layoutGraph.WC(nodes.RE);
			nodes.G();
			RY point2 = layoutGraph.WC(nodes.RE);
			nodes.G();
			RY point3 = layoutGraph.WC(nodes.RE);
			
			return MU.I(RY.Z(point1, point2), IY.M(new IY(point1, point2)), RY.Z(point2, point3), IY.M(new IY(point2, point3)));
		}

		/// <summary>
		/// Grows the part's box until it covers the circle around its center that reaches every
		/// member corner, keeping any larger existing extent; a farthest corner 30 away gives at
		/// least 60 by 60. The center is set back, so the growth is symmetric. Member bounds are
		/// read as absolute, so this runs after the members are moved into place.
		/// </summary>
		private static void EnlargeToCoverChildren(KSE part, SPS partition, FZE layoutGraph)
		{
			RY center = partition.WC(part);
			double radius = 0d;
			REE members = partition.K(part).OS();
			while (members.O)
			{
				KSE member = members.RE;
				radius = System.Math.Max(radius, MaxCornerDistance(layoutGraph.PN(member), center));
				members.G();
			}
			partition.TN(part, System.Math.Max(partition.SN(part), 2d * radius), System.Math.Max(partition.CN(part), 2d * radius));
			partition.LN(part, center);
		}
		
		/// <summary>
		/// Largest distance from point to any of the box's four corners, with KS and FS as the
		/// top-left corner and HE and UE as width and height.
		/// </summary>
		private static double MaxCornerDistance(AY bounds, RY point)
		{
			RY topLeft = bounds.RS;
			RY bottomRight = new RY(bounds.KS + bounds.HE, bounds.FS + bounds.UE);
			RY bottomLeft = new RY(bounds.KS, bounds.FS + bounds.UE);
			RY topRight = new RY(bounds.KS + bounds.HE, bounds.FS);
			double distance = RY.F(point, topLeft);
			distance = System.Math.Max(distance, RY.F(point, bottomRight));
			distance = System.Math.Max(distance, RY.F(point, bottomLeft));
			distance = System.Math.Max(distance, RY.F(point, topRight));
			return distance;
		}
		
		/// <summary>
		/// Resizes each node so that it covers its halo and its outside label boxes;
		/// the original sizes are remembered.
		/// </summary>
		private void ApplyNodeBoxes(IEE labelBoxes, bool round)
		{
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				AY box = CJE.Q(graph, node);
				// labelBoxes is null in the compaction pass, so there only the CJE.Q box counts.
				if (labelBoxes != null && labelBoxes.Q(node) != null)
				{
					MBE nodeLabels = (MBE) labelBoxes.Q(node);
					HG labelIt = nodeLabels.HE();
					while (labelIt.I)
					{
						OIE.NodeLabelBox label = (OIE.NodeLabelBox) labelIt.Z();
						box = KNS.S(box, label.AbsoluteBounds());
					}
				}
				LY size = graph.NN(node);
				// The size before resizing is saved on every call, overwriting older entries.
				originalSizes.H(node, size);
				// A node whose box already matches its size keeps it, even when round is set.
				if (box.HE != size.HE || box.UE != size.UE)
				{
					ResizeToBox(node, box, graph, round);
				}
				nodes.G();
			}
		}
		
		/// <summary>
		/// Keeps the node center and uses the larger distance from the center to either side of
		/// box, so the node grows symmetrically: center x 50 with a box from 30 to 75 gives a half
		/// width of 25. Epsilon keeps a value like 24.9999999 from flooring to 24. With round, the
		/// node becomes a square of side √2 times twice the larger half extent, so halves of 25 and
		/// 10 give about 70.7 by 70.7.
		/// </summary>
		private static void ResizeToBox(KSE node, AY box, FZE layoutGraph, bool round)
		{
			RY center = layoutGraph.WC(node);
			double halfWidth = System.Math.Floor(System.Math.Max(center.T - box.KS, box.KS + box.HE - center.T) + Epsilon);
			double halfHeight = System.Math.Floor(System.Math.Max(center.R - box.FS, box.FS + box.UE - center.R) + Epsilon);
			if (round)
			{
				double diameter = System.Math.Max(halfWidth, halfHeight) * 2d;
				layoutGraph.TN(node, Sqrt2 * diameter, Sqrt2 * diameter);
			}
			else
			{
				layoutGraph.TN(node, halfWidth * 2d, halfHeight * 2d);
			}
			layoutGraph.LN(node, center);
		}
		
		/// <summary>
		/// Resets every node to its saved size around its current center; each node needs an entry
		/// made by ApplyNodeBoxes.
		/// </summary>
		private void RestoreNodeSizes()
		{
			REE nodes = graph.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				RY center = graph.WC(node);
				graph.TN(node, (LY) originalSizes.Q(node));
				graph.LN(node, center);
				nodes.G();
			}
		}
		
		/// <summary>
		/// Resizes each partition node to the bounds of its members and keeps
		/// the members centered on it.
		/// </summary>
		private void FitPartitionBoxes(SPS partition)
		{
			REE parts = partition.IS();
			while (parts.O)
			{
				KSE part = parts.RE;
				RY center = partition.WC(part);
				VSE members = partition.K(part);
				// Parts without members are left as they are.
				if (!members.G)
				{
					AY union = null;
					REE it = members.OS();
					while (it.O)
					{
						KSE member = it.RE;
						// Member coordinates are relative to the part center here, so the bounds
						// are shifted by it.
						AY bounds = OffsetBounds(member, center);
						union = KNS.S(union, bounds);
						it.G();
					}
					partition.TN(part, (LY) union);
					partition.RN(part, union.RS);
					// Moving the box to the union changes its center, so members are shifted by
					// the old center minus the new one, and center plus offset, their absolute
					// place, stays the same. With an old center of (0, 0) and a new one of (4, 0),
					// members shift by −4 in x.
					double dx = center.T - partition.YC(part);
					double dy = center.R - partition.OC(part);
					REE moved = members.OS();
					while (moved.O)
					{
						KSE member = moved.RE;
						RY position = graph.WC(member);
						graph.LN(member, position.T + dx, position.R + dy);
						moved.G();
					}
				}
				parts.G();
			}
		}
		
		/// <summary>
		/// Bounds of node shifted by origin, for nodes whose coordinates are relative to that
		/// origin.
		/// </summary>
		private AY OffsetBounds(KSE node, RY origin)
		{
			AY bounds = graph.PN(node);
			return new AY(origin.T + bounds.KS, origin.R + bounds.FS, bounds.HE, bounds.UE);
		}
		
		/// <summary>
		/// Runs the HPS router on the partition with the tree layouter's PPE and RI values; the
		/// marks, label boxes and segments were registered under HPS keys beforehand.
		/// </summary>
		private void RunTreeRouter(SPS partition, NPS layouter)
		{
			HPS router = new HPS();
			router.P(layouter.PPE);
			router.S(layouter.RI);
			router.PF((FZE) partition);
			router.PF((FZE) partition);
		}
		
		/// <summary>
		/// Calculates the angles of the partition tree edges from the centers
		/// of the partitions in the current drawing.
		/// </summary>
		private void ComputeSketchAngles(SPS partition, XBE sketchAngles)
		{
			RY[] centers = new RY[partition.XE];
			REE parts = partition.IS();
			while (parts.O)
			{
				KSE part = parts.RE;
				VSE members = partition.K(part);
				// Centers are indexed by part.U; a part may already have one if a neighbor needed
				// it first.
				if (centers[part.U] == null)
				{
					if (members.Count > 0)
					{
						centers[part.U] = ComputeCenter(members);
					}
					else
					{
						// A part without members takes the mean of its neighbors' centers,
						// computing those on demand.
						int count = 0;
						double sumX = 0d;
						double sumY = 0d;
						YBE edges = part.ME();
						while (edges.O)
						{
							ABE edge = edges.PE;
							KSE neighbor = edge.W(part);
							if (centers[neighbor.U] == null)
							{
								centers[neighbor.U] = ComputeCenter(partition.K(neighbor));
							}
							sumX += centers[neighbor.U].T;
							sumY += centers[neighbor.U].R;
							edges.G();
							count++;
						}
						sumX /= count;
						sumY /= count;
						centers[part.U] = new RY(sumX, sumY);
					}
				}
				parts.G();
			}
			
			REE it = partition.IS();
			while (it.O)
			{
				KSE part = it.RE;
				double x = centers[part.U].T;
				double y = centers[part.U].R;
				// part.AE starts the list of outgoing edges, which is walked through SE.
				ABE edge = part.AE;
				while (edge != null)
				{
					RY parentCenter = null;
					// The reference is the direction to the parent's center, or π at the root.
					// Angles below it get 2π added, so each stored angle lies in [reference,
					// reference + 2π); with the parent at π/2, a child at angle 0 is stored as 2π.
					if (part.FE > 0)
					{
						parentCenter = centers[part.IE.O.U];
					}
					double reference;
					if (parentCenter == null)
					{
						reference = Math.PI;
					}
					else
					{
						reference = System.Math.Atan2(parentCenter.R - y, parentCenter.T - x);
					}
					double targetX = centers[edge.G.U].T;
					double targetY = centers[edge.G.U].R;
					double angle = System.Math.Atan2(targetY - y, targetX - x);
					if (angle < reference)
					{
						angle += 2 * Math.PI;
					}
					sketchAngles.O(edge, angle);
					edge = edge.SE;
				}
				it.G();
			}
		}
		
		/// <summary>
		/// Sorts the edges at every tree node with EdgeAngleComparer: by edgeAngles first, with
		/// ties broken by sketch angles only in sketch mode.
		/// </summary>
		internal virtual void SortOutEdges(zaldaNia.jalsaTro.Algorithms.Graph tree, XBE edgeAngles, XBE sketchAngles, KSE root)
		{
			System.Collections.IComparer comparer = new OIE.EdgeAngleComparer(this, edgeAngles, sketchAngles, root);
			REE nodes = tree.IS();
			while (nodes.O)
			{
				nodes.RE.BS(comparer);
				nodes.G();
			}
		}
		
		/// <summary>
		/// Rotates the root circle so that its largest free gap lies at angle zero
		/// and returns the rotation.
		/// </summary>
		internal virtual double AlignRoot(SPS partition, KSE root, XBE edgeAngles, XBE sketchAngles)
		{
			// A root circle with a single member is neither rotated nor aligned.
			if (partition.K(root).Count > 1)
			{
				// Angles here are in [0, 360), and the root's edges must already be sorted in
				// ascending order. For angles 30, 100 and 200, the gaps 30, 70 and 100 give 150;
				// then the tail 360 − 200 = 160 beats 100 and gives (360 + 200) / 2 = 280.
				double previous = 0d;
				double largestGap = 0d;
				double rotation = 0d;
				YBE edges = root.JE();
				while (edges.O)
				{
					ABE edge = edges.PE;
					double angle = edgeAngles.D(edge);
					if (angle - previous > largestGap)
					{
						largestGap = angle - previous;
						rotation = (previous + angle) / 2d;
					}
					previous = angle;
					edges.G();
				}
				if (360d - previous > largestGap)
				{
					rotation = (360d + previous) / 2d;
				}
				RotateChildren(partition, root, rotation);
				
				YBE it = root.JE();
				while (it.O)
				{
					ABE edge = it.PE;
					double angle = edgeAngles.D(edge);
					// With a rotation of 280, angle 30 becomes 110 and angle 200 becomes 280.
					angle -= rotation;
					while (angle < 0d)
					{
						angle += 360d;
					}
					edgeAngles.O(edge, angle);
					if (fromSketch)
					{
						sketchAngles.O(edge, sketchAngles.D(edge) - rotation);
					}
					it.G();
				}
				// The rotation can change the order, so the root's edges are sorted again.
				root.BS(new OIE.EdgeAngleComparer(this, edgeAngles, sketchAngles, root));
				// LayoutPartitions undoes this rotation for the whole drawing when fromSketch is
				// set.
				return rotation;
			}
			return 0d;
		}
		
		/// <summary>
		/// Walks the tree depth-first from part, turning each child circle by the direction from
		/// the parent center to the child center plus the child's entry in nodeAngles, if there is
		/// one. It must run before members move to absolute places, because RotateChildren turns
		/// them about the origin.
		/// </summary>
		internal virtual void RotateSubtrees(SPS partition, KSE part, IEE nodeAngles)
		{
			RY center = partition.WC(part);
			YBE edges = part.JE();
			while (edges.O)
			{
				ABE edge = edges.PE;
				KSE child = edge.G;
				RY childCenter = partition.WC(child);
				double dx = childCenter.T - center.T;
				double dy = childCenter.R - center.R;
				double angle = MU.V(System.Math.Atan2(dy, dx));
				if (nodeAngles.Q(child) != null)
				{
					angle += nodeAngles.D(child);
				}
				RotateChildren(partition, child, angle);
				RotateSubtrees(partition, child, nodeAngles);
				edges.G();
			}
		}
		
		/// <summary>
		/// Rotates member coordinates about the origin, which is the circle's own center while they
		/// are still relative; the angle first passes through MU.F. When cos is 0 and sin is 1,
		/// (10, 0) maps to (0, 10). Parts with a single member are skipped.
		/// </summary>
		internal virtual void RotateChildren(SPS partition, KSE part, double angle)
		{
			angle = MU.F(angle);
			VSE members = partition.K(part);
			if (members.Count > 1)
			{
				REE it = members.OS();
				while (it.O)
				{
					KSE node = it.RE;
					double x = graph.YC(node);
					double y = graph.OC(node);
					double cos = System.Math.Cos(angle);
					double sin = System.Math.Sin(angle);
					double newX = x * cos - sin * y;
					double newY = x * sin + cos * y;
					graph.LN(node, newX, newY);
					it.G();
				}
			}
		}
		
		/// <summary>
		/// partOf maps each node index to its part's index, so the recursion can tell which end of
		/// a graph edge lies in the current circle; the recursion starts at partition.K().
		/// </summary>
		internal virtual void ComputeAngles(SPS partition, XBE edgeAngles, IEE nodeAngles)
		{
			int[] partOf = new int[graph.BS];
			REE parts = partition.IS();
			while (parts.O)
			{
				KSE part = parts.RE;
				VSE members = partition.K(part);
				REE it = members.OS();
				while (it.O)
				{
					KSE member = it.RE;
					partOf[member.U] = part.U;
					it.G();
				}
				parts.G();
			}
			KSE root = partition.K();
			ComputeAngles(partition, root, partOf, edgeAngles, nodeAngles);
		}
		
		/// <summary>
		/// For each tree edge at part, the graph edges it stands for are split into an end in this
		/// circle and an end in the child. The summed parent-side direction, minus this circle's
		/// own angle, becomes the edge angle, and the child-side sum becomes the child's node
		/// angle. The method then recurses into each child.
		/// </summary>
		internal virtual void ComputeAngles(SPS partition, KSE part, int[] partOf, XBE edgeAngles, IEE nodeAngles)
		{
			int index = part.U;
			double inAngle = nodeAngles.D(part);
			YBE edges = part.JE();
			while (edges.O)
			{
				ABE edge = edges.PE;
				UBE realEdges = partition.S(edge);
				int childSize = partition.K(edge.G).Count;
				// Applies when the child has more than 5 nodes and as many real edges as nodes,
				// for example 6 and 6; with 5 nodes, the real edges are left as they are.
				if (childSize > LargeCircleThreshold && realEdges.Count == childSize)
				{
					realEdges.CS(0);
				}
				
				double childSumX = 0d;
				double childSumY = 0d;
				double parentSumX = 0d;
				double parentSumY = 0d;
				YBE realIt = realEdges.DS();
				while (realIt.O)
				{
					ABE realEdge = realIt.PE;
					KSE inParent = null;
					KSE inChild = null;
					if (partOf[realEdge.O.U] != index)
					{
						inParent = realEdge.G;
						inChild = realEdge.O;
					}
					else
					{
						inParent = realEdge.O;
						inChild = realEdge.G;
					}
					// End coordinates are relative to their circle's center and are summed as (−x,
					// y); ends at (3, 4) and (1, 2) give (−4, 6).
					parentSumX -= graph.YC(inParent);
					parentSumY += graph.OC(inParent);
					childSumX -= graph.YC(inChild);
					childSumY += graph.OC(inChild);
					realIt.G();
				}
				
				// A zero sum, for example from ends at (5, 0) and (−5, 0), has no direction and
				// leaves the edge angle unset.
				if (parentSumX != 0d || parentSumY != 0d)
				{
					double angle = MU.V(System.Math.Atan2(parentSumY, parentSumX)) - inAngle;
					// Brings the angle into [0, 360) after inAngle is subtracted.
					while (angle < 0d)
					{
						angle += 360d;
					}
					edgeAngles.O(edge, angle);
				}
				
				// A child angle is only recorded when a sum is non-zero.
				if (childSumX != 0d || childSumY != 0d)
				{
					double childAngle = MU.V(System.Math.Atan2(childSumY, childSumX));
					if (childAngle < 0d)
					{
						childAngle += 360d;
					}
					nodeAngles.O(edge.G, childAngle);
				}
				
				ComputeAngles(partition, edge.G, partOf, edgeAngles, nodeAngles);
				edges.G();
			}
		}
		
		/// <summary>
		/// In sketch mode, with PK set and a JZE stage, the stage's QG is set to LME.U | LME.O
		/// before the run. For GroupsLayoutStyle, JK is wrapped in a VNS for the run and the circle
		/// layouter's PK is switched off; both are put back afterwards.
		/// </summary>
		public override void PF(FZE layoutGraph)
		{
			if (fromSketch && PK && (JK) is JZE)
			{
				((JZE) JK).QG = LME.U | LME.O;
			}
			if (PK && layoutStyle == GroupsLayoutStyle)
			{
				EZE stage = JK;
				bool cycleFlag = cycleLayouter.PK;
				VNS wrapper = new VNS(stage);
				wrapper.S(true);
				JK = wrapper;
				cycleLayouter.PK = false;
				base.PF(layoutGraph);
				cycleLayouter.PK = cycleFlag;
				JK = stage;
				return;
			}
			base.PF(layoutGraph);
		}
		
		/// <summary>
		/// Mean of the member positions, so (0, 0) and (4, 2) give (2, 1); an empty set gives (0,
		/// 0).
		/// </summary>
		internal virtual RY ComputeCenter(VSE nodes)
		{
			double x = 0d;
			double y = 0d;
			if (nodes.Count > 0)
			{
				REE it = nodes.OS();
				while (it.O)
				{
					KSE node = it.RE;
					x += graph.YC(node);
					y += graph.OC(node);
					it.G();
				}
				x /= nodes.Count;
				y /= nodes.Count;
			}
			return new RY(x, y);
		}
		
		/// <summary>
		/// Brings an angle into [0, 2π) by whole turns, so −π/2 becomes 3π/2 and 5π becomes π.
		/// </summary>
		internal static double NormalizeAngle(double angle)
		{
			if (angle < 0d)
			{
				while (angle < 0d)
				{
					angle += 2 * Math.PI;
				}
			}
			else if (angle >= 2 * Math.PI)
			{
				while (angle >= 2 * Math.PI)
				{
					angle -= 2 * Math.PI;
				}
			}
			return angle;
		}
		
		/// <summary>
		/// Holds the verdict for one shrink step; overlapFound is only ever set to true, so each
		/// step builds a new detector.
		/// </summary>
		internal class OverlapDetector:BY.HU
		{
			private bool overlapFound;
			private double nodeDistance;
			private double labelDistance;
			private IEE circleNodes;
			
			internal OverlapDetector(double nodeDistance, double labelDistance, IEE circleNodes)
			{
				this.nodeDistance = nodeDistance;
				this.labelDistance = labelDistance;
				this.circleNodes = circleNodes;
			}
			
			public virtual bool HasOverlap()
			{
				return overlapFound;
			}
			
			public virtual void V(System.Object item1, System.Object item2)
			{
				OIE.BoxItem first = (OIE.BoxItem) item1;
				OIE.BoxItem second = (OIE.BoxItem) item2;
				// boxes of the same node never conflict
				if (first.Node() != second.Node())
				{
					// Pairs where neither node is on the circle are ignored, since neither of them
					// moved.
					if (circleNodes.M(first.Node()) || circleNodes.M(second.Node()))
					{
						double dist = KNS.P(first.Bounds(), second.Bounds());
						// Two node boxes must stay nodeDistance apart, and any pair with a label
						// must stay labelDistance apart; distance is measured on the unpadded
						// bounds.
						if (first.IsNodeBox() && second.IsNodeBox())
						{
							if (dist < nodeDistance)
							{
								overlapFound = true;
								return ;
							}
						}
						else if (dist < labelDistance)
						{
							overlapFound = true;
						}
					}
				}
				return ;
			}
		}
		
		/// <summary>
		/// Pairs a padded box, exposed through U for BY.P, with the exact bounds the detector
		/// measures, the owning node, and whether the item is a node or a label.
		/// </summary>
		internal class BoxItem:EY
		{
			internal const sbyte NodeType = 0;
			internal const sbyte LabelType = 1;
			private AY enlargedBounds;
			private AY bounds;
			private KSE node;
			private sbyte type;
			
			internal BoxItem(AY enlargedBounds, AY bounds, KSE node, sbyte type)
			{
				this.enlargedBounds = enlargedBounds;
				this.bounds = bounds;
				this.node = node;
				this.type = type;
			}
			
			public virtual bool IsNodeBox()
			{
				return type == NodeType;
			}
			
			public virtual KSE Node()
			{
				return node;
			}
			
			public virtual AY Bounds()
			{
				return bounds;
			}
			
			public virtual AY U
			{
				get
				{
					return enlargedBounds;
				}
				
			}
		}
		
		/// <summary>
		/// Keeps a label box relative to its node's position at creation, so AbsoluteBounds follows
		/// the node as it moves during layout and compaction. It reads the layouter's graph, so it
		/// must be built and used while graph is set; the only construction here passes null as
		/// owner.
		/// </summary>
		internal class NodeLabelBox
		{
			private AY relativeBounds;
			private KSE owner;
			private KSE node;
			private readonly OIE layouter;
			
			public NodeLabelBox(OIE layouter, KSE owner, KSE node, AY bounds)
			{
				this.layouter = layouter;
				this.owner = owner;
				this.node = node;
				RY position = this.layouter.graph.WC(node);
				relativeBounds = new AY(bounds.KS - position.T, bounds.FS - position.R, bounds.HE, bounds.UE);
			}
			
			public virtual KSE Node()
			{
				return node;
			}
			
			public virtual AY RelativeBounds()
			{
				return relativeBounds;
			}
			
			public virtual AY AbsoluteBounds()
			{
				RY position = layouter.graph.WC(node);
				return new AY(position.T + relativeBounds.KS, position.R + relativeBounds.FS, relativeBounds.HE, relativeBounds.UE);
			}
			
			public virtual KSE Owner()
			{
				return owner;
			}
		}
		
		/// <summary>
		/// Orders edges by primaryAngles using TLE.I. Ties give 0 unless fromSketch is set, in
		/// which case secondaryAngles decide.
		/// </summary>
		internal class EdgeAngleComparer:System.Collections.IComparer
		{
			internal XBE primaryAngles;
			internal XBE secondaryAngles;
			internal KSE center;
			private readonly OIE owner;
			
			internal EdgeAngleComparer(OIE owner, XBE primaryAngles, XBE secondaryAngles, KSE center)
			{
				this.owner = owner;
				this.primaryAngles = primaryAngles;
				this.secondaryAngles = secondaryAngles;
				this.center = center;
			}
			
			public virtual int Compare(System.Object o1, System.Object o2)
			{
				ABE edge1 = (ABE) o1;
				ABE edge2 = (ABE) o2;
				int cmp = TLE.I(primaryAngles.D(edge1), primaryAngles.D(edge2));
				if (cmp == 0)
				{
					if (!owner.fromSketch)
					{
						return 0;
					}
					
					double angle1 = secondaryAngles.D(edge1);
					double angle2 = secondaryAngles.D(edge2);
					// For edges leaving center, both secondary angles are normalized, and any
					// below MU.F of edge1's primary angle plus π, normalized, get 2π added, so the
					// order starts at that shifted angle.
					if (edge1.O == center)
					{
						double shift = OIE.NormalizeAngle(MU.F(primaryAngles.D(edge1)) + System.Math.PI);
						angle1 = OIE.NormalizeAngle(angle1);
						angle2 = OIE.NormalizeAngle(angle2);
						if (angle1 < shift) angle1 += 2 * Math.PI;
						if (angle2 < shift) angle2 += 2 * Math.PI;
					}
					if (angle1 > angle2)
					{
						return 1;
					}
					if (angle2 > angle1)
					{
						return - 1;
					}
					return 0;
				}
				else
				{
					return cmp;
				}
			}
			
		}
		
	}
}
