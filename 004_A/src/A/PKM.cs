/*
 * Configures a force-directed layout: W passes the base setup to the layouter, always adds a grid
 * stage, a divider placement stage and three grid forces, and adds group stages and two group
 * forces only when grouping is enabled, while F and V supply the edge attraction and node
 * repulsion. GridSupport holds the state its nested types share. GridStage.UG finds the grid and
 * adds one graph node per divider. GridStage.TG wraps those nodes as dividers and gives the
 * remaining nodes a CellInfo naming the dividers around their cells, and GridStage.HG writes the
 * final stripe positions and sizes and then clears all of it. The divider forces, the cell
 * constraint force, the placement stage and EdgeAttraction read that state between TG and HG, and
 * TG needs the divider nodes UG made, so UG has to run first. GroupSupport shares one hierarchy
 * the same way: setup builds it and sets first group sizes, the size stage resizes groups from
 * their children, and cleanup releases it.
 */
namespace A
{
	using System;

	internal class PKM : RQM
	{
		/// <summary>
		/// Fixed at construction; W reads it on every call to decide whether the group stages and
		/// forces are added.
		/// </summary>
		private readonly bool groupingEnabled;
		/// <summary>
		/// One GridSupport and one GroupSupport per PKM, so every call of W hands the layouter the
		/// same stage and force instances, except the group cleanup stage, which is created anew
		/// each time.
		/// </summary>
		private readonly GridSupport gridSupport;
		private readonly GroupSupport groupSupport;
		
		public PKM(bool groupingEnabled)
		{
			this.groupingEnabled = groupingEnabled;
			groupSupport = new GroupSupport();
			gridSupport = new GridSupport();
		}

		/// <summary>
		/// base.W runs first so the base setup is in place before the grid and group pieces are
		/// added on top of it.
		/// </summary>
		public override void W(DOM layouter)
		{
			base.W(layouter);
			// GetGridPreferences and GetGridStage return the same GridStage object, which is
			// handed over twice, once through S and once through G.
			layouter.S(gridSupport.GetGridPreferences());
			layouter.G(gridSupport.GetGridStage());
			layouter.U(gridSupport.GetPlacementStage());
			// Each of the three grid forces, and later the two group forces, is wrapped in an AAM
			// with the same AAM.auy, 0.0 and 200.0 arguments before it goes to layouter.S.
			layouter.S(new AAM(gridSupport.GetDividerSpring(), AAM.auy, 0.0, 200.0));
			layouter.S(new AAM(gridSupport.GetDividerRepulsion(), AAM.auy, 0.0, 200.0));
			layouter.S(new AAM(gridSupport.GetCellForce(), AAM.auy, 0.0, 200.0));
			if (groupingEnabled)
			{
				// YF is only set to false on the grouping path; without grouping, W leaves it as
				// it was.
				layouter.YF = false;
				// Setup goes in through G, sizing through M and cleanup through F;
				// CreateCleanupStage builds a new cleanup object on every call, while the setup
				// and size stages are the same objects each time.
				layouter.G(groupSupport.GetSetupStage());
				layouter.M(groupSupport.GetSizeStage());
				layouter.F(groupSupport.CreateCleanupStage());
				layouter.S(new AAM(groupSupport.GetParentAttraction(), AAM.auy, 0.0, 200.0));
				layouter.S(new AAM(groupSupport.GetGroupAttraction(), AAM.auy, 0.0, 200.0));
			}
		}
        
        /// <summary>
        /// Replaces the base edge force with an EdgeAttraction that can reach this PKM's grid state
        /// through its owner field.
        /// </summary>
        internal override LIM F()
		{
			return new EdgeAttraction(this);
		}
        
        internal override LIM V()
		{
			return new NodeRepulsion();
		}
        
        /// <summary>
        /// K and Z read and write the exponent of whatever ana.T() returns; the cast throws
        /// InvalidCastException if that object is not a NodeRepulsion, the type V creates.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
		public override int K()
		{
			return ((NodeRepulsion) ana.T()).GetExponent();
		}
        
        [System.Runtime.CompilerServices.SpecialName]
		public override void Z(int exponent)
		{
			((NodeRepulsion) ana.T()).SetExponent(exponent);
		}
        
        /// <summary>
        /// R and L do the same for amz.T(), which must be an EdgeAttraction, the type F creates, or
        /// the cast throws.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
		public override int R()
		{
			return ((EdgeAttraction) amz.T()).GetExponent();
		}
        
        [System.Runtime.CompilerServices.SpecialName]
		public override void L(int exponent)
		{
			((EdgeAttraction) amz.T()).SetExponent(exponent);
		}
        
		/// <summary>
		/// True only when BG() is exactly 1.0; an exact floating-point comparison, so 0.9999 does
		/// not count. The rest of the file uses this test to pick the nodes it treats as fixed:
		/// they bound divider positions, anchor divider placement and are never clamped.
		/// </summary>
		internal static bool G(NOM node)
		{
			return node.BG() == 1.0;
		}

		/// <summary>
		/// True for nodes whose TG() or IG() holds; the divider forces take exactly these two cases
		/// as x- and y-divider nodes, and node repulsion, clamping and per-cell setup skip them.
		/// </summary>
		internal static bool S(NOM node)
		{
			return node.TG() || node.IG();
		}

		/// <summary>
		/// Returns false at once unless container.MG() holds, then walks the GG() chain starting at
		/// node's parent, not at node itself. Example: node's parent is A and A's parent is B; for
		/// container B with MG() true the walk reaches B and returns true, while for container
		/// equal to node it returns false.
		/// </summary>
		internal static bool S(NOM container, NOM node)
		{
			if (!container.MG())
			{
				return false;
			}
			// The loop ends either on the container (true) or after running past the top of the
			// chain, where GG() gave null (false).
			NOM ancestor = node.GG();
			while (ancestor != null && ancestor != container)
			{
				ancestor = ancestor.GG();
			}
			return ancestor != null;
		}
		
		/// <summary>
		/// Shared grid state: grid is null whenever no grid exists, and the stripe, divider and
		/// cell-info arrays are only filled between GridStage.TG and GridStage.HG, which sets them
		/// all back to null.
		/// </summary>
		internal sealed class GridSupport
		{
			private QTG grid;
			/// <summary>
			/// Largest PG() among nodes whose cells report T as false; reset to 0 in GridStage.TG
			/// before node CellInfos are built, since each CellInfo constructor can only raise it.
			/// Every stripe width adds twice this value.
			/// </summary>
			private double spanningNodeSize;
			/// <summary>
			/// Holds one more entry than xStripes: divider i sits between stripe i-1 and stripe i,
			/// so the first and last dividers have only one neighbouring stripe. EdgeAttraction
			/// tests it for null to tell whether a grid is active.
			/// </summary>
			internal XDivider[] xDividers;
			private YDivider[] yDividers;
			private UTG[] xStripes;
			private OTG[] yStripes;
			/// <summary>
			/// Maps each node element, including divider elements, to its CellInfo; filled in
			/// GridStage.TG and read by the forces and the clamping step.
			/// </summary>
			private OQT cellInfos;
			private readonly DividerPlacementStage placementStage;
			private readonly GridStage gridStage;
			private readonly DividerSpring dividerSpring;
			private readonly DividerRepulsion dividerRepulsion;
			private readonly CellConstraintForce cellForce;
            
			public GridSupport()
			{
				placementStage = new DividerPlacementStage(this);
				dividerRepulsion = new DividerRepulsion(this);
				dividerSpring = new DividerSpring(this);
				gridStage = new GridStage(this);
				cellForce = new CellConstraintForce(this);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public YIM GetPlacementStage()
			{
				return placementStage;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public YIM GetGridStage()
			{
				return gridStage;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public YBM GetGridPreferences()
			{
				return gridStage;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public LIM GetDividerSpring()
			{
				return dividerSpring;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public CellConstraintForce GetCellForce()
			{
				return cellForce;
			}

			[System.Runtime.CompilerServices.SpecialName]
			public DividerRepulsion GetDividerRepulsion()
			{
				return dividerRepulsion;
			}

			/// <summary>
			/// Out-of-range indexes give null rather than throwing; the outermost dividers rely on
			/// this, since index -1 and index xStripes.Length have no stripe.
			/// </summary>
			internal UTG GetXStripe(int index)
			{
				if (index < 0)
				{
					return null;
				}
				if (index >= xStripes.Length)
				{
					return null;
				}
				return xStripes[index];
			}

			internal OTG GetYStripe(int index)
			{
				if (index < 0)
				{
					return null;
				}
				if (index >= yStripes.Length)
				{
					return null;
				}
				return yStripes[index];
			}

			/// <summary>
			/// Picks the y stripes when vertical is true and the x stripes otherwise, so placement
			/// code can treat both axes the same way.
			/// </summary>
			internal double GetStripeWidth(int index, bool vertical)
			{
				if (vertical)
				{
					return GetYStripeWidth(index);
				}
				return GetXStripeWidth(index);
			}

			/// <summary>
			/// Width is the larger of the stripe's minimum P and its two insets plus twice
			/// spanningNodeSize. Example: P 40, D 5, K 5, spanningNodeSize 20 gives max(40, 10 +
			/// 40) = 50. A missing stripe gives 0.
			/// </summary>
			internal double GetXStripeWidth(int index)
			{
				UTG stripe = GetXStripe(index);
				if (stripe == null)
				{
					return 0.0;
				}
				double minimum = stripe.P;
				double insets = stripe.D + stripe.K;
				return System.Math.Max(minimum, insets + 2.0*spanningNodeSize);
			}

			internal double GetYStripeWidth(int index)
			{
				OTG stripe = GetYStripe(index);
				if (stripe == null)
				{
					return 0.0;
				}
				double minimum = stripe.P;
				double insets = stripe.D + stripe.K;
				return System.Math.Max(minimum, insets + 2.0*spanningNodeSize);
			}

			/// <summary>
			/// The cast assumes the stored value is a CellInfo; the result depends on what
			/// cellInfos.Q gives for nodes that were never added.
			/// </summary>
			internal CellInfo GetCellInfo(NOM node)
			{
				return (CellInfo) cellInfos.Q(node);
			}
            
			/// <summary>
			/// Checks that every divider lies inside its own min/max bounds and that each divider
			/// is at least max(leading + trailing insets, previous stripe's P) past the one before.
			/// Example: previous at 0 with trailing inset 5, current with leading inset 5 and
			/// stripe P 40 needs position ≥ 40. Reads xDividers[0] directly, so the array must be
			/// non-empty.
			/// </summary>
			internal bool AreXDividersValid()
			{
				XDivider previous = xDividers[0];
				if (!previous.IsWithinBounds())
				{
					return false;
				}
				for (int i = 1; i < xDividers.Length; i++)
				{
					XDivider current = xDividers[i];
					// The gap uses the stripe's raw minimum P, not GetXStripeWidth, so
					// spanningNodeSize does not enter this check.
					double minDistance = System.Math.Max(current.GetLeadingInset() + previous.GetTrailingInset(), xStripes[i - 1].P);
					if (!current.IsWithinBounds())
					{
						return false;
					}
					if (current.GetPosition() < previous.GetPosition() + minDistance)
					{
						return false;
					}
					previous = current;
				}
				return true;
			}

			/// <summary>
			/// Same check as AreXDividersValid, applied to the y dividers and y stripes.
			/// </summary>
			internal bool AreYDividersValid()
			{
				YDivider previous = yDividers[0];
				if (!previous.IsWithinBounds())
				{
					return false;
				}
				for (int i = 1; i < yDividers.Length; i++)
				{
					YDivider current = yDividers[i];
					double minDistance = System.Math.Max(current.GetLeadingInset() + previous.GetTrailingInset(), yStripes[i - 1].P);
					if (!current.IsWithinBounds())
					{
						return false;
					}
					if (current.GetPosition() < previous.GetPosition() + minDistance)
					{
						return false;
					}
					previous = current;
				}
				return true;
			}
            
			/// <summary>
			/// Repositions dividers that fail the validity check, keeping fixed nodes on the
			/// correct side of them, and then pulls every movable node back inside its cell.
			/// </summary>
			internal sealed class DividerPlacementStage : YIM
			{
				private readonly GridSupport owner;

				internal DividerPlacementStage(GridSupport owner)
				{
					this.owner = owner;
				}

				/// <summary>
				/// Changes the constraint graph only when IGG.S(graph) is false. Each round asks
				/// QSG.M for an edge list and, as long as its R is false, takes the first listed
				/// edge that runs from an element node to a non-element node. It hands that edge to
				/// hider.P, together with every other edge in its source's KG() list whose source
				/// is not an element node.
				/// </summary>
				private void ResolveCycles(zaldaNia.jalsaTro.Algorithms.Graph graph, YSG isElementNode)
				{
					if (IGG.S(graph))
					{
						return;
					}
					BGG hiddenEdgesByNode = EAT.M();
					QMG affectedNodes = new QMG();
					VKT hider = new VKT(graph);
					XSG cycleEdges;
					// QSG.M is asked again after each round, so its answer reflects the edges
					// hidden so far.
					while (!(cycleEdges = QSG.M(graph, true)).R)
					{
						for (NSG cursor = cycleEdges.KM(); cursor.Z; cursor.R())
						{
							OSG edge = cursor.WG;
							VMG source = edge.Z;
							// Only edges from an element node into a divider node are chosen here;
							// edges between two elements and edges leaving dividers are passed
							// over.
							if (!isElementNode.Q(source) || isElementNode.Q(edge.R))
							{
								continue;
							}
							affectedNodes.Q(source);
							XSG hiddenEdges = new XSG();
							hiddenEdgesByNode.D(source, hiddenEdges);
							hiddenEdges.Q(edge);
							hider.P(edge);
							// Besides the chosen edge, every edge in the source's KG() list that
							// starts at a divider is gathered in the same group, so they can be
							// restored together later.
							for (NSG edgeCursor = source.KG(); edgeCursor.Z; edgeCursor.R())
							{
								OSG other = edgeCursor.WG;
								if (!isElementNode.Q(other.Z))
								{
									hiddenEdges.Q(other);
									hider.P(other);
								}
							}
							// Only one edge is handled per round; the outer loop then asks QSG.M
							// again.
							break;
						}
					}
					// Every affected node's edge group is handed to hider.O. If IGG.S(graph) is
					// false after that, the group is deleted from the graph with DG, so only
					// groups that leave IGG.S true stay in.
					for (FGG nodeCursor = affectedNodes.NM(); nodeCursor.Z; nodeCursor.R())
					{
						VMG node = nodeCursor.HG;
						XSG hiddenEdges = (XSG) hiddenEdgesByNode.J(node);
						hider.O(hiddenEdges);
						if (!IGG.S(graph))
						{
							for (NSG edgeCursor = hiddenEdges.KM(); edgeCursor.Z; edgeCursor.R())
							{
								graph.DG(edgeCursor.WG);
							}
						}
					}
				}

				/// <summary>
				/// Lays dividers out one after another from start, each one stripe width past the
				/// previous, and mirrors each position onto the divider's graph node with II.
				/// Example: start 0, stripe widths 50 and 80 gives dividers at 0, 50 and 130.
				/// </summary>
				private void PlaceDividersInOrder(JBG graph, bool vertical, double start)
				{
					double position = start;
					Divider[] dividers = vertical ? (Divider[]) owner.yDividers : (Divider[]) owner.xDividers;
					for (int i = 0; i < dividers.Length; i++)
					{
						Divider divider = dividers[i];
						divider.SetPosition(position);
						if (!vertical)
						{
							graph.II(divider.GetNode().OG(), position, 0.0);
						}
						else
						{
							graph.II(divider.GetNode().OG(), 0.0, position);
						}
						// For the last divider GetStripeWidth gets an index with no stripe and
						// returns 0, which does no harm because the loop ends there.
						position += owner.GetStripeWidth(i, vertical);
					}
				}

				/// <summary>
				/// Builds an integer constraint graph over the fixed elements and this axis's
				/// dividers, ranks it with YMG.S, and moves each divider to its rank shifted so the
				/// last fixed element keeps its real coordinate. Element-to-element edges keep the
				/// fixed nodes' current spacing, divider-to-divider edges hold stripe widths, and
				/// element-divider edges keep insets plus node size.
				/// </summary>
				private void PlaceDividers(JBG graph, KSG nodes, bool vertical)
				{
					// With no fixed nodes nothing anchors the grid, so the dividers are simply
					// laid out from 0.
					if (nodes.R)
					{
						PlaceDividersInOrder(graph, vertical, 0.0);
						return;
					}
					zaldaNia.jalsaTro.Algorithms.Graph constraintGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
					SGG minLengths = EAT.I();
					BGG placementNodes = EAT.M();
					OQT elementToNode = new OQT();
					// Sorting by the axis coordinate makes each consecutive pair produce a
					// non-negative length on the next lines.
					nodes.LG(new PositionComparer(vertical));
					NOM previousElement = null;
					VMG previousNode = null;
					for (KZ cell = nodes.AG(); cell.Z; cell.R())
					{
						ZOM.COM element = (ZOM.COM) cell.MG;
						VMG node = constraintGraph.OG();
						placementNodes.D(node, new PlacementNode(this, element, 0));
						elementToNode.O(element, node);
						if (previousNode != null)
						{
							OSG edge = constraintGraph.BG(previousNode, node);
							int length;
							if (vertical)
							{
								// The minimum edge length is the coordinate gap rounded up.
								// Example: UG values 10 and 25.3 give ceil(15.3) = 16, so ranking
								// cannot pull fixed nodes closer than they are.
								length = AQT.S(System.Math.Ceiling(element.UG() - previousElement.UG()));
							}
							else
							{
								length = AQT.S(System.Math.Ceiling(element.EG() - previousElement.EG()));
							}
							minLengths.R(edge, length);
						}
						previousElement = element;
						previousNode = node;
					}
					int totalStripeLength = 0;
					VMG previousDividerNode = null;
					Divider[] dividers = vertical ? (Divider[]) owner.yDividers : (Divider[]) owner.xDividers;
					for (int i = 0; i < dividers.Length; i++)
					{
						Divider divider = dividers[i];
						VMG dividerNode = constraintGraph.OG();
						placementNodes.D(dividerNode, new PlacementNode(this, divider.GetNode(), 1));
						elementToNode.O(divider.GetNode(), dividerNode);
						if (i > 0)
						{
							OSG stripeEdge = constraintGraph.BG(previousDividerNode, dividerNode);
							// Divider i-1 to divider i must span at least stripe i-1's width
							// rounded up. These lengths are summed in totalStripeLength, which
							// later sets the heavy weight.
							int stripeLength = AQT.S(System.Math.Ceiling(owner.GetStripeWidth(i - 1, vertical)));
							minLengths.R(stripeEdge, stripeLength);
							totalStripeLength += stripeLength;
						}
						for (KZ cell = divider.GetNodesBefore().AG(); cell.Z; cell.R())
						{
							NOM before = (NOM) cell.MG;
							// Only fixed nodes constrain divider placement; movable nodes listed
							// on a divider are ignored here and handled by clamping afterwards.
							if (!PKM.G(before))
							{
								continue;
							}
							VMG beforeNode = (VMG) elementToNode.Q(before);
							OSG beforeEdge = constraintGraph.BG(beforeNode, dividerNode);
							// A fixed node before the divider must end at least its PG() plus the
							// leading inset before it. Example: inset 5, PG 12.5 gives ceil(17.5)
							// = 18.
							int beforeLength = AQT.S(System.Math.Ceiling(divider.GetLeadingInset() + before.PG()));
							minLengths.R(beforeEdge, beforeLength);
						}
						for (KZ cell = divider.GetNodesAfter().AG(); cell.Z; cell.R())
						{
							NOM after = (NOM) cell.MG;
							if (!PKM.G(after))
							{
								continue;
							}
							VMG afterNode = (VMG) elementToNode.Q(after);
							OSG afterEdge = constraintGraph.BG(dividerNode, afterNode);
							// A fixed node after the divider must start at least the trailing
							// inset plus its PG() past it.
							int afterLength = AQT.S(System.Math.Ceiling(divider.GetTrailingInset() + after.PG()));
							minLengths.R(afterEdge, afterLength);
						}
						previousDividerNode = dividerNode;
					}
					YSG isElementNode = new ElementNodePredicate(placementNodes);
					// Every node in the graph has a PlacementNode at this point, because
					// AddJoinNode has not yet added any nodes, so ElementNodePredicate can cast
					// each lookup safely.
					ResolveCycles(constraintGraph, isElementNode);
					// When EGG.T rejects the constraint graph, the dividers are laid out in order
					// from nodes.L's CG() (vertical) or KG() instead of being ranked.
					if (!EGG.T(constraintGraph))
					{
						NOM lastElement = (NOM) nodes.L;
						double start = vertical ? lastElement.CG() : lastElement.KG();
						PlaceDividersInOrder(graph, vertical, start);
						return;
					}
					SGG weights = EAT.I();
					// Twice the summed stripe lengths; edges between two fixed elements get this
					// weight. Example: stripe lengths 50 and 80 give 260.
					int heavyWeight = 2 * totalStripeLength;
					// QM() is taken once as an array, so the join edges added inside the loop are
					// not visited by it.
					OSG[] edges = constraintGraph.QM();
					for (int i = 0; i < edges.Length; i++)
					{
						OSG edge = edges[i];
						PlacementNode source = (PlacementNode) placementNodes.J(edge.Z);
						PlacementNode target = (PlacementNode) placementNodes.J(edge.R);
						if (source.IsElement() && target.IsElement())
						{
							weights.R(edge, heavyWeight);
						}
						else
						{
							// Edges touching a divider are replaced by two edges into a new join
							// node, and the original edge is left with length 0 and weight 0.
							AddJoinNode(constraintGraph, edge, minLengths, weights);
							minLengths.R(edge, 0);
							weights.R(edge, 0);
						}
					}
					BGG ranks = EAT.M();
					// YMG.S fills ranks from the weights and minimum lengths; the SGG maps are
					// passed cast to YSG.
					YMG.S(constraintGraph, ranks, (YSG) weights, (YSG) minLengths);
					PlacementNode lastPlacement = (PlacementNode) placementNodes.J(previousNode);
					double lastPosition = vertical ? lastPlacement.GetElement().UG() : lastPlacement.GetElement().EG();
					// previousNode is the last element in sorted order, and nodes is non-empty
					// here because the empty case returned earlier. Example: that element's
					// coordinate is 400 and its rank is 120, so the offset is 280 and a divider
					// ranked 50 lands at 330.
					double offset = lastPosition - ranks.P(previousNode);
					for (FGG cursor = constraintGraph.OM(); cursor.Z; cursor.R())
					{
						VMG node = cursor.HG;
						PlacementNode placement = (PlacementNode) placementNodes.J(cursor.HG);
						// Fixed elements stay where they are, and join nodes were never given a
						// PlacementNode; only divider nodes get moved.
						if (placement == null || placement.IsElement())
						{
							continue;
						}
						int rank = ranks.P(node);
						if (!vertical)
						{
							// U sets the coordinate EG reads and W the one UG reads, the same
							// pairing XDivider and YDivider use.
							placement.GetElement().U(rank + offset);
						}
						else
						{
							placement.GetElement().W(rank + offset);
						}
					}
				}

				/// <summary>
				/// The source edge carries the original minimum length at weight 0, and the target
				/// edge has length 0 and weight 1, both ending at the new join node.
				/// </summary>
				private void AddJoinNode(zaldaNia.jalsaTro.Algorithms.Graph graph, OSG edge, SGG lengths, SGG weights)
				{
					VMG joinNode = graph.OG();
					OSG sourceEdge = graph.BG(edge.Z, joinNode);
					lengths.R(sourceEdge, lengths.P(edge));
					weights.R(sourceEdge, 0);
					OSG targetEdge = graph.BG(edge.R, joinNode);
					lengths.R(targetEdge, 0);
					weights.R(targetEdge, 1);
				}

				/// <summary>
				/// Needs GridStage.TG to have built the dividers and cell infos for this grid. Each
				/// axis is repositioned only when its dividers fail the validity check, but
				/// clamping always runs.
				/// </summary>
				public void TG(OQM context, ZOM layout)
				{
					if (owner.grid == null)
					{
						return;
					}
					JBG graph = context.O().FG();
					KSG fixedNodes = CollectFixedNodes(layout);
					// PlaceDividers moves divider nodes only; the movable nodes are pulled into
					// their cells afterwards by ClampNodesIntoCells.
					if (!owner.AreXDividersValid())
					{
						PlaceDividers(graph, fixedNodes, false);
					}
					if (!owner.AreYDividersValid())
					{
						PlaceDividers(graph, fixedNodes, true);
					}
					// Runs after both axes are settled, so nodes are clamped against the final
					// divider positions.
					ClampNodesIntoCells(layout);
				}

				/// <summary>
				/// Gathers the layout elements for which PKM.G holds, in the graph's node order.
				/// </summary>
				private KSG CollectFixedNodes(ZOM layout)
				{
					KSG result = new KSG();
					for (FGG cursor = layout.FG().OM(); cursor.Z; cursor.R())
					{
						ZOM.COM element = layout.G(cursor.HG);
						if (PKM.G(element))
						{
							result.Q(element);
						}
					}
					return result;
				}

				/// <summary>
				/// Skips MG() elements, divider nodes and fixed nodes. For each remaining node it
				/// takes the cell's inner span on each axis, from the lower divider plus its
				/// trailing inset to the upper divider minus its leading inset, and moves the node
				/// in by its PG() if it sticks out.
				/// </summary>
				public void ClampNodesIntoCells(ZOM layout)
				{
					for (FGG cursor = layout.FG().OM(); cursor.Z; cursor.R())
					{
						VMG node = cursor.HG;
						ZOM.COM element = layout.G(node);
						// MG() elements get no clamping; the same test makes CellConstraintForce
						// ignore them.
						if (element.MG())
						{
							continue;
						}
						if (PKM.S((NOM) element))
						{
							continue;
						}
						if (PKM.G(element))
						{
							continue;
						}
						CellInfo info = owner.GetCellInfo((NOM) element);
						// Example: lower divider at 90 with trailing inset 10 and upper divider at
						// 310 with leading inset 10 give a span of 100 to 300, centred at 200.
						double lowerX = info.GetLowerXDivider().GetPosition() + info.GetLowerXDivider().GetTrailingInset();
						double upperX = info.GetUpperXDivider().GetPosition() - info.GetUpperXDivider().GetLeadingInset();
						double centerX = (upperX + lowerX) / 2.0;
						// A node poking out on the low side moves to lowerX + PG(), but never past
						// the centre. Example: span 100–300, PG 20, x 110 gives min(200, 120) =
						// 120. For a cell narrower than the node, such as 100–130, the node lands
						// on the centre 115.
						if (lowerX > element.EG() - element.PG())
						{
							element.U(System.Math.Min(centerX, lowerX + element.PG()));
						}
						else if (upperX < element.EG() + element.PG())
						{
							element.U(System.Math.Max(centerX, upperX - element.PG()));
						}
						// The y axis is clamped the same way, independently of the x result.
						double lowerY = info.GetLowerYDivider().GetPosition() + info.GetLowerYDivider().GetTrailingInset();
						double upperY = info.GetUpperYDivider().GetPosition() - info.GetUpperYDivider().GetLeadingInset();
						double centerY = (upperY + lowerY) / 2.0;
						if (lowerY > element.UG() - element.PG())
						{
							element.W(System.Math.Min(centerY, lowerY + element.PG()));
						}
						else if (upperY < element.UG() + element.PG())
						{
							element.W(System.Math.Max(centerY, upperY - element.PG()));
						}
					}
				}

				/// <summary>
				/// Tags each constraint-graph node with the element or divider node it stands for;
				/// type 0 marks a fixed element and type 1 a divider.
				/// </summary>
				internal class PlacementNode
				{
					public const sbyte TypeElement = 0;
					public const sbyte TypeDivider = 1;
					private readonly ZOM.COM element;
					private readonly sbyte type;
					private readonly DividerPlacementStage owner;

					internal PlacementNode(DividerPlacementStage owner, ZOM.COM element, sbyte type)
					{
						this.owner = owner;
						this.element = element;
						this.type = type;
					}

					[System.Runtime.CompilerServices.SpecialName]
					public virtual ZOM.COM GetElement()
					{
						return element;
					}

					[System.Runtime.CompilerServices.SpecialName]
					public virtual bool IsElement()
					{
						return type == TypeElement;
					}
				}

				/// <summary>
				/// Orders nodes by EG() or by UG() through HEG.F, depending on the axis chosen at
				/// construction.
				/// </summary>
				private sealed class PositionComparer : System.Collections.IComparer
				{
					private readonly bool vertical;

					public PositionComparer(bool vertical)
					{
						this.vertical = vertical;
					}

					public int Compare(object o1, object o2)
					{
						NOM first = (NOM) o1;
						NOM second = (NOM) o2;
						if (!vertical)
						{
							return HEG.F(first.EG(), second.EG());
						}
						return HEG.F(first.UG(), second.UG());
					}
				}

				private sealed class ElementNodePredicate : IN
				{
					private readonly BGG placementNodes;

					public ElementNodePredicate(BGG placementNodes)
					{
						this.placementNodes = placementNodes;
					}

					public override bool Q(object item)
					{
						// Throws if the lookup gives no PlacementNode; the caller ensures it is
						// only asked about nodes that were given one.
						return ((PlacementNode) placementNodes.J(item)).IsElement();
					}
				}
			}
            
			/// <summary>
			/// Serves as both the grid preference and a stage: UG finds the grid and adds divider
			/// nodes, TG turns them into dividers and cell infos, and HG writes the stripe geometry
			/// back and drops all grid state.
			/// </summary>
			internal sealed class GridStage : YIM, YBM
			{
				/// <summary>
				/// Graph nodes created in UG, one more per axis than there are stripes; TG reads
				/// them and HG passes each to graph.PG before clearing the arrays.
				/// </summary>
				private VMG[] yDividerNodes;
				private VMG[] xDividerNodes;
				/// <summary>
				/// Set in TG when any node passes PKM.G, and passed on to DDM.S in HG.
				/// </summary>
				private bool hasFixedNodes;
				private BGG fixedNodes;
				private readonly GridSupport owner;

				internal GridStage(GridSupport owner)
				{
					this.owner = owner;
				}
                
				/// <summary>
				/// For each stripe, sets SG to the clamped position of its lower divider and Z to
				/// the distance to the next divider. A stripe narrower than its minimum P pushes
				/// the next divider out, but only when the new spot stays below that divider's
				/// maxPosition.
				/// </summary>
				public void HG(JBG graph)
				{
					if (owner.grid == null)
					{
						return;
					}
					for (int i = 0; i < owner.xStripes.Length; i++)
					{
						UTG stripe = owner.xStripes[i];
						// Clamped positions keep a divider that drifted outside its bounds from
						// stretching or shrinking the stripe.
						stripe.SG = owner.xDividers[i].GetClampedPosition();
						double width = owner.xDividers[i + 1].GetClampedPosition() - owner.xDividers[i].GetClampedPosition();
						stripe.Z = width;
						if (width < stripe.P)
						{
							double end = owner.xDividers[i].GetClampedPosition() + stripe.P;
							if (end < owner.xDividers[i + 1].maxPosition)
							{
								// The next iteration starts stripe i+1 from the moved divider.
								// Example: divider 0 at 0, divider 1 at 30, P 40, max 1000 moves
								// divider 1 to 40, gives width 40, and starts stripe 1 at 40.
								owner.xDividers[i + 1].SetPosition(end);
								stripe.Z = stripe.P;
							}
						}
					}
					for (int i = 0; i < owner.yStripes.Length; i++)
					{
						OTG stripe = owner.yStripes[i];
						stripe.SG = owner.yDividers[i].GetClampedPosition();
						double width = owner.yDividers[i + 1].GetClampedPosition() - owner.yDividers[i].GetClampedPosition();
						stripe.Z = width;
						if (width < stripe.P)
						{
							double end = owner.yDividers[i].GetClampedPosition() + stripe.P;
							if (end < owner.yDividers[i + 1].maxPosition)
							{
								owner.yDividers[i + 1].SetPosition(end);
								stripe.Z = stripe.P;
							}
						}
					}
					// Every divider node is passed to graph.PG before the bounds below are
					// computed.
					for (int i = 0; i < xDividerNodes.Length; i++)
					{
						graph.PG(xDividerNodes[i]);
					}
					for (int i = 0; i < yDividerNodes.Length; i++)
					{
						graph.PG(yDividerNodes[i]);
					}
					// MAG.WG is computed over the graph's nodes and edges after the divider nodes
					// were handed to PG.
					KX bounds = MAG.WG(graph, graph.OM(), graph.BM(), true);
					UTG firstXStripe = owner.xStripes[0];
					double firstXEnd = firstXStripe.SG + firstXStripe.Z;
					// Moves the first stripe's start to the smaller of bounds.MG minus its D inset
					// and its end minus P, keeping the end fixed. Example: SG 0, Z 100, bounds.MG
					// -20, D 10, P 40 gives start min(-30, 60) = -30 and width 130.
					double firstXStart = System.Math.Min(bounds.MG - firstXStripe.D, firstXEnd - firstXStripe.P);
					firstXStripe.SG = firstXStart;
					firstXStripe.Z = firstXEnd - firstXStart;
					UTG lastXStripe = owner.xStripes[owner.xStripes.Length - 1];
					// The last stripe keeps its start and widens to reach bounds.IG plus its K
					// inset, but is never narrower than P.
					lastXStripe.Z = System.Math.Max(lastXStripe.P, bounds.IG + lastXStripe.K - lastXStripe.SG);
					OTG firstYStripe = owner.yStripes[0];
					double firstYEnd = firstYStripe.SG + firstYStripe.Z;
					double firstYStart = System.Math.Min(bounds.TG - firstYStripe.D, firstYEnd - firstYStripe.P);
					firstYStripe.SG = firstYStart;
					firstYStripe.Z = firstYEnd - firstYStart;
					OTG lastYStripe = owner.yStripes[owner.yStripes.Length - 1];
					lastYStripe.Z = System.Math.Max(lastYStripe.P, bounds.WG + lastYStripe.K - lastYStripe.SG);
					// After DDM.S every grid field is cleared, so the forces and stages see no
					// grid until UG runs again.
					DDM.S(graph, hasFixedNodes, (GBT) null, (YSG) null);
					xDividerNodes = null;
					yDividerNodes = null;
					owner.xStripes = null;
					owner.yStripes = null;
					owner.xDividers = null;
					owner.yDividers = null;
					owner.grid = null;
					fixedNodes = null;
				}

				/// <summary>
				/// QTG.TG may give null, in which case nothing is built and every later GridStage
				/// step returns early.
				/// </summary>
				public void UG(JBG graph)
				{
					owner.grid = QTG.TG(graph);
					if (owner.grid == null)
					{
						return;
					}
					int xCount = owner.grid.Z.Count;
					owner.xStripes = new UTG[xCount];
					for (KZ cell = owner.grid.Z.AG(); cell.Z; cell.R())
					{
						UTG stripe = (UTG) cell.MG;
						// Stripes are stored by their own Q index, not by list order, so stripe
						// arrays follow the grid's numbering.
						owner.xStripes[stripe.Q] = stripe;
					}
					int yCount = owner.grid.K.Count;
					owner.yStripes = new OTG[yCount];
					for (KZ cell = owner.grid.K.AG(); cell.Z; cell.R())
					{
						OTG stripe = (OTG) cell.MG;
						owner.yStripes[stripe.Q] = stripe;
					}
					// One more divider node than stripes per axis, so every stripe is bounded on
					// both sides.
					xDividerNodes = new VMG[xCount + 1];
					for (int i = 0; i < xDividerNodes.Length; i++)
					{
						xDividerNodes[i] = graph.OG();
					}
					yDividerNodes = new VMG[yCount + 1];
					for (int i = 0; i < yDividerNodes.Length; i++)
					{
						yDividerNodes[i] = graph.OG();
					}
				}

				/// <summary>
				/// Builds one XDivider and one YDivider per divider node, with neighbouring stripes
				/// taken from index i-1 and i, then gives every node that fails PKM.S a CellInfo
				/// from the cell map. Dividers must exist before node CellInfos, since those
				/// constructors index into the divider arrays.
				/// </summary>
				public void TG(OQM context, ZOM layout)
				{
					if (owner.grid == null)
					{
						return;
					}
					owner.cellInfos = new OQT();
					owner.xDividers = new XDivider[xDividerNodes.Length];
					for (int i = 0; i < xDividerNodes.Length; i++)
					{
						ZOM.COM element = layout.G(xDividerNodes[i]);
						element.U();
						// Divider 0 gets a null previous stripe and the last divider a null next
						// stripe, which makes the missing inset 0.
						XDivider divider = new XDivider(element, i, owner.GetXStripe(i - 1), owner.GetXStripe(i));
						owner.xDividers[i] = divider;
						// A divider's CellInfo lists the divider itself as both lower and upper,
						// so the divider forces can find its index through GetLowerXDivider.
						owner.cellInfos.O(element, new CellInfo(owner, (NOM) element, divider, divider));
					}
					owner.yDividers = new YDivider[yDividerNodes.Length];
					for (int i = 0; i < yDividerNodes.Length; i++)
					{
						ZOM.COM element = layout.G(yDividerNodes[i]);
						element.W();
						YDivider divider = new YDivider(element, i, owner.GetYStripe(i - 1), owner.GetYStripe(i));
						owner.yDividers[i] = divider;
						owner.cellInfos.O(element, new CellInfo(owner, (NOM) element, divider, divider));
					}
					// Reset here because each node CellInfo built in the loop below can only raise
					// it.
					owner.spanningNodeSize = 0.0;
					JBG graph = layout.FG();
					// Cell membership per graph node comes from the graph's QTG.G data; the lookup
					// may give null, which the CellInfo constructor treats as spanning the whole
					// grid.
					YSG cellMap = graph.HG(QTG.G);
					fixedNodes = EAT.M();
					hasFixedNodes = false;
					for (FGG cursor = graph.OM(); cursor.Z; cursor.R())
					{
						VMG node = cursor.HG;
						ZOM.COM element = layout.G(node);
						bool isFixed = PKM.G(element);
						// Records the fixed flag for every graph node, including divider nodes.
						fixedNodes.K(node, isFixed);
						hasFixedNodes = hasFixedNodes || isFixed;
						if (!PKM.S((NOM) element))
						{
							FTG cells = (FTG) cellMap.J(node);
							owner.cellInfos.O(element, new CellInfo(owner, (NOM) element, cells));
						}
					}
				}
			}

			/// <summary>
			/// Pulls each divider node toward its neighbouring dividers on its own axis only:
			/// x-divider nodes (TG()) along x, y-divider nodes (IG()) along y.
			/// </summary>
			internal sealed class DividerSpring : LIM
			{
				/// <summary>
				/// Lower limit for the spring length, so narrow stripes do not make the pull
				/// between dividers very strong.
				/// </summary>
				private const double MinimumDistance = 300.0;
				private readonly GridSupport owner;
				private int exponent = 2;
                
				internal DividerSpring(GridSupport owner)
				{
					this.owner = owner;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public int GetExponent()
				{
					return exponent;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public void SetExponent(int value)
				{
					exponent = value;
				}
                
				/// <summary>
				/// Returns factor × delta, pointing toward otherPosition, with length at least 300.
				/// Exponent 2 gives |delta|/length² and exponent 1 gives 1/length. Example:
				/// position 0, other 600, stripe 200 gives length 300; exponent 2 yields 600/90000
				/// × 600 = 4.0 and exponent 1 yields 2.0.
				/// </summary>
				private double ComputeForce(double position, double otherPosition, double distance)
				{
					double delta = otherPosition - position;
					double absDelta = System.Math.Abs(delta);
					// Dividers closer than 0.001 feel no pull, which also keeps the general branch
					// from dividing by zero.
					if (absDelta < 0.001)
					{
						return 0.0;
					}
					double length = System.Math.Max(MinimumDistance, distance);
					double factor = 0.0;
					if (exponent == 2)
					{
						factor = absDelta/(length * length);
					}
					else if (exponent == 1)
					{
						factor = 1.0/length;
					}
					else
					{
						factor = ZAM.S(absDelta/length, exponent)/absDelta;
					}
					return factor*delta;
				}

				/// <summary>
				/// The lower divider index of a divider's CellInfo is its own index, so this sums
				/// pulls toward dividers index-1 and index+1, each scaled by the stripe between
				/// them. The first and last dividers have only one neighbour.
				/// </summary>
				private double ComputeXForce(NOM node)
				{
					double force = 0.0;
					int index = owner.GetCellInfo(node).GetLowerXDivider().GetIndex();
					if (index > 0)
					{
						force += ComputeForce(node.EG(), owner.xDividers[index - 1].GetPosition(), owner.GetXStripeWidth(index - 1));
					}
					if (index + 1 < owner.xDividers.Length)
					{
						force += ComputeForce(node.EG(), owner.xDividers[index + 1].GetPosition(), owner.GetXStripeWidth(index));
					}
					return force;
				}

				private double ComputeYForce(NOM node)
				{
					double force = 0.0;
					int index = owner.GetCellInfo(node).GetLowerYDivider().GetIndex();
					if (index > 0)
					{
						force += ComputeForce(node.UG(), owner.yDividers[index - 1].GetPosition(), owner.GetYStripeWidth(index - 1));
					}
					if (index + 1 < owner.yDividers.Length)
					{
						force += ComputeForce(node.UG(), owner.yDividers[index + 1].GetPosition(), owner.GetYStripeWidth(index));
					}
					return force;
				}
                
				/// <summary>
				/// A node with both TG() and IG() is treated as an x divider here; other nodes
				/// receive no force from this object.
				/// </summary>
				public RBM IG(NOM node, OQM context, LBM force)
				{
					if (node.TG())
					{
						force.TG(ComputeXForce(node), 0.0, 0.0);
					}
					else if (node.IG())
					{
						force.TG(0.0, ComputeYForce(node), 0.0);
					}
					return force;
				}
			}

			/// <summary>
			/// Pushes each divider node away from its neighbouring dividers, and pushes it back
			/// hard when it has crossed one.
			/// </summary>
			internal sealed class DividerRepulsion : LIM
			{
				/// <summary>
				/// Floor for the gap, so even a zero-width stripe keeps dividers at least this far
				/// apart in the force.
				/// </summary>
				private const double MinimumGap = 30.0;
				private readonly GridSupport owner;
				private int exponent = 3;
                
				internal DividerRepulsion(GridSupport owner)
				{
					this.owner = owner;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public int GetExponent()
				{
					return exponent;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public void SetExponent(int value)
				{
					exponent = value;
				}
                
				/// <summary>
				/// delta is position minus otherPosition. The order counts as violated when the
				/// neighbour meant to be after is at or before position, or the neighbour meant to
				/// be before is at or after it. Equal positions count as violated, so the normal
				/// branch never divides by zero.
				/// </summary>
				private double ComputeForce(double position, double otherPosition, double gap, bool otherIsAfter)
				{
					double delta = position - otherPosition;
					bool violated = otherIsAfter ? delta >= 0.0 : delta <= 0.0;
					double distance = System.Math.Abs(delta);
					// A crossed neighbour gives ZAM.S(distance + gap, exponent), signed back
					// toward the correct side, so the push grows with how far the divider
					// overshot.
					if (violated)
					{
						double push = ZAM.S(distance + gap, exponent);
						if (otherIsAfter)
						{
							return -push;
						}
						return push;
					}
					// An uncrossed neighbour repels with factor gap/d² for exponent 1 or gap²/d³
					// for exponent 2. Example: exponent 1, gap 50, neighbour before at 0, position
					// 100 gives 50/10000 × 100 = 0.5 away from it.
					double factor = 0.0;
					if (exponent == 1)
					{
						factor = gap/(distance*distance);
					}
					else if (exponent == 2)
					{
						factor = gap*gap/(distance*distance*distance);
					}
					else
					{
						factor = ZAM.S(gap/distance, exponent)/distance;
					}
					return delta*factor;
				}

				/// <summary>
				/// Uses the same neighbours and widths as DividerSpring, with the gap raised to at
				/// least MinimumGap; the neighbour at index-1 counts as before and the one at
				/// index+1 as after.
				/// </summary>
				private double ComputeXForce(NOM node)
				{
					double force = 0.0;
					int index = owner.GetCellInfo(node).GetLowerXDivider().GetIndex();
					if (index > 0)
					{
						force += ComputeForce(node.EG(), owner.xDividers[index - 1].GetPosition(), System.Math.Max(MinimumGap, owner.GetXStripeWidth(index - 1)), false);
					}
					if (index + 1 < owner.xDividers.Length)
					{
						force += ComputeForce(node.EG(), owner.xDividers[index + 1].GetPosition(), System.Math.Max(MinimumGap, owner.GetXStripeWidth(index)), true);
					}
					return force;
				}

				private double ComputeYForce(NOM node)
				{
					double force = 0.0;
					int index = owner.GetCellInfo(node).GetLowerYDivider().GetIndex();
					if (index > 0)
					{
						force += ComputeForce(node.UG(), owner.yDividers[index - 1].GetPosition(), System.Math.Max(MinimumGap, owner.GetYStripeWidth(index - 1)), false);
					}
					if (index + 1 < owner.yDividers.Length)
					{
						force += ComputeForce(node.UG(), owner.yDividers[index + 1].GetPosition(), System.Math.Max(MinimumGap, owner.GetYStripeWidth(index)), true);
					}
					return force;
				}
                
				public RBM IG(NOM node, OQM context, LBM force)
				{
					if (node.TG())
					{
						force.TG(ComputeXForce(node), 0.0, 0.0);
					}
					else if (node.IG())
					{
						force.TG(0.0, ComputeYForce(node), 0.0);
					}
					return force;
				}
			}

			/// <summary>
			/// Keeps nodes and dividers apart across cell boundaries: a divider node is pushed by
			/// the nodes registered on either side of it, and any other node is pushed by the four
			/// dividers around its cells.
			/// </summary>
			internal sealed class CellConstraintForce : LIM
			{
				/// <summary>
				/// Added to every inset-based gap below; at 0.0 the gap is exactly the inset.
				/// </summary>
				private const double ExtraSpacing = 0.0;
				private readonly GridSupport owner;
				private int exponent = 3;
                
				internal CellConstraintForce(GridSupport owner)
				{
					this.owner = owner;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public int GetExponent()
				{
					return exponent;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public void SetExponent(int value)
				{
					exponent = value;
				}
                
				/// <summary>
				/// Like DividerRepulsion's force, but the distance counts from the node's edge,
				/// using radius. A crossed boundary gives ZAM.S(distance + radius + gap, exponent)
				/// back toward the right side. Otherwise clearance = max(distance - radius, 0.001),
				/// so an overlapping node gets a large but finite force. Example: exponent 1, gap
				/// 10, radius 20, distance 40 gives clearance 20 and force 10/(20 × 40) × 40 = 0.5.
				/// </summary>
				private double ComputeForce(double position, double otherPosition, double radius, double gap, bool otherIsAfter)
				{
					double delta = position - otherPosition;
					bool violated = otherIsAfter ? delta >= 0.0 : delta <= 0.0;
					double distance = System.Math.Abs(delta);
					if (violated)
					{
						double push = ZAM.S(distance + radius + gap, exponent);
						if (otherIsAfter)
						{
							return -push;
						}
						return push;
					}
					double clearance = System.Math.Max(distance - radius, 0.001);
					double factor = 0.0;
					if (exponent == 1)
					{
						factor = gap/(clearance*distance);
					}
					else if (exponent == 2)
					{
						factor = gap*gap/(clearance*clearance*distance);
					}
					else
					{
						factor = ZAM.S(gap/clearance, exponent)/distance;
					}
					return delta*factor;
				}
                
				public RBM IG(NOM node, OQM context, LBM force)
				{
					// Without a grid, or for MG() nodes, force is returned unchanged.
					if (owner.grid == null)
					{
						return force;
					}
					if (node.MG())
					{
						return force;
					}
					double x = node.EG();
					double y = node.UG();
					// This checks IG() before TG(), the opposite of the divider forces, so a node
					// with both is treated as a y divider here.
					if (node.IG())
					{
						YDivider divider = owner.GetCellInfo(node).GetLowerYDivider();
						double yForce = 0.0;
						double leadingGap = divider.GetLeadingInset() + ExtraSpacing;
						for (KZ cell = divider.GetNodesBefore().AG(); cell.Z; cell.R())
						{
							NOM other = (NOM) cell.MG;
							// The other node's PG() is the radius, so a divider stays an inset
							// clear of each registered node's extent rather than its centre.
							yForce += ComputeForce(y, other.UG(), other.PG(), leadingGap, false);
						}
						double trailingGap = divider.GetTrailingInset() + ExtraSpacing;
						for (KZ cell = divider.GetNodesAfter().AG(); cell.Z; cell.R())
						{
							NOM other = (NOM) cell.MG;
							yForce += ComputeForce(y, other.UG(), other.PG(), trailingGap, true);
						}
						force.TG(0.0, yForce, 0.0);
					}
					else if (node.TG())
					{
						XDivider divider = owner.GetCellInfo(node).GetLowerXDivider();
						double xForce = 0.0;
						double leadingGap = divider.GetLeadingInset() + ExtraSpacing;
						for (KZ cell = divider.GetNodesBefore().AG(); cell.Z; cell.R())
						{
							NOM other = (NOM) cell.MG;
							xForce += ComputeForce(x, other.EG(), other.PG(), leadingGap, false);
						}
						double trailingGap = divider.GetTrailingInset() + ExtraSpacing;
						for (KZ cell = divider.GetNodesAfter().AG(); cell.Z; cell.R())
						{
							NOM other = (NOM) cell.MG;
							xForce += ComputeForce(x, other.EG(), other.PG(), trailingGap, true);
						}
						force.TG(xForce, 0.0, 0.0);
					}
					else
					{
						// An ordinary node uses its own PG() against all four surrounding
						// dividers, with the lower dividers' trailing insets and the upper
						// dividers' leading insets as gaps.
						double xForce = 0.0;
						XDivider lowerX = owner.GetCellInfo(node).GetLowerXDivider();
						xForce += ComputeForce(x, lowerX.GetPosition(), node.PG(), lowerX.GetTrailingInset() + ExtraSpacing, false);
						XDivider upperX = owner.GetCellInfo(node).GetUpperXDivider();
						xForce += ComputeForce(x, upperX.GetPosition(), node.PG(), upperX.GetLeadingInset() + ExtraSpacing, true);
						double yForce = 0.0;
						YDivider lowerY = owner.GetCellInfo(node).GetLowerYDivider();
						yForce += ComputeForce(y, lowerY.GetPosition(), node.PG(), lowerY.GetTrailingInset() + ExtraSpacing, false);
						YDivider upperY = owner.GetCellInfo(node).GetUpperYDivider();
						yForce += ComputeForce(y, upperY.GetPosition(), node.PG(), upperY.GetLeadingInset() + ExtraSpacing, true);
						force.TG(xForce, yForce, 0.0);
					}
					return force;
				}
			}
            
			/// <summary>
			/// Names the dividers that bound a node's cells. For divider elements both slots of one
			/// axis hold the divider itself and the other axis stays null; for ordinary nodes all
			/// four are set and the node is registered with them.
			/// </summary>
			internal sealed class CellInfo
			{
				public const sbyte TypeXDivider = 0;
				public const sbyte TypeYDivider = 1;
				public const sbyte TypeNode = 2;
				private readonly NOM node;
				private XDivider lowerX;
				private XDivider upperX;
				private YDivider lowerY;
				private YDivider upperY;
				private readonly sbyte type;
				private readonly GridSupport owner;
                
				internal CellInfo(GridSupport owner, NOM node, XDivider lower, XDivider upper)
				{
					this.owner = owner;
					lowerX = lower;
					upperX = upper;
					this.node = node;
					upperY = null;
					lowerY = null;
					type = TypeXDivider;
				}
                
				internal CellInfo(GridSupport owner, NOM node, YDivider lower, YDivider upper)
				{
					this.owner = owner;
					upperY = upper;
					lowerY = lower;
					this.node = node;
					upperX = null;
					lowerX = null;
					type = TypeYDivider;
				}
                
				/// <summary>
				/// Takes the lowest and highest stripe index over the node's cells on each axis;
				/// the lower divider is at the lowest index and the upper divider at the highest
				/// index + 1. Example: cells in x stripes 1 and 2 give lowerX = xDividers[1] and
				/// upperX = xDividers[3]. Requires both divider arrays to be built.
				/// </summary>
				internal CellInfo(GridSupport owner, NOM node, FTG cells)
				{
					this.owner = owner;
					this.node = node;
					type = TypeNode;
					if (cells != null)
					{
						// Extremes start at the opposite int limits so the first cell sets both
						// minimum and maximum.
						int minX = System.Int32.MaxValue;
						int maxX = System.Int32.MinValue;
						int minY = System.Int32.MaxValue;
						int maxY = System.Int32.MinValue;
						AY cellCursor = cells.M.CG();
						while (cellCursor.F)
						{
							FTG.HTG cell = (FTG.HTG) cellCursor.V();
							int xIndex = cell.T.Q;
							minX = System.Math.Min(minX, xIndex);
							maxX = System.Math.Max(maxX, xIndex);
							int yIndex = cell.M.Q;
							minY = System.Math.Min(minY, yIndex);
							maxY = System.Math.Max(maxY, yIndex);
						}
						lowerX = owner.xDividers[minX];
						upperX = owner.xDividers[maxX + 1];
						lowerY = owner.yDividers[minY];
						upperY = owner.yDividers[maxY + 1];
						// When cells.T is false, this node's PG() may raise spanningNodeSize,
						// which widens every stripe in GetXStripeWidth and GetYStripeWidth.
						if (!cells.T)
						{
							owner.spanningNodeSize = System.Math.Max(owner.spanningNodeSize, node.PG());
						}
					}
					else
					{
						// A node with no cell data is bounded by the outermost dividers on both
						// axes.
						lowerX = owner.xDividers[0];
						upperX = owner.xDividers[owner.xDividers.Length - 1];
						lowerY = owner.yDividers[0];
						upperY = owner.yDividers[owner.yDividers.Length - 1];
					}
					// The node lies after its lower dividers and before its upper ones; for fixed
					// nodes this also tightens those dividers' min and max positions.
					lowerX.AddNodeAfter(node);
					upperX.AddNodeBefore(node);
					lowerY.AddNodeAfter(node);
					upperY.AddNodeBefore(node);
				}

				[System.Runtime.CompilerServices.SpecialName]
				public bool IsXDivider()
				{
					return type == TypeXDivider;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public bool IsYDivider()
				{
					return type == TypeYDivider;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public NOM GetNode()
				{
					return node;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public YDivider GetUpperYDivider()
				{
					return upperY;
				}

				[System.Runtime.CompilerServices.SpecialName]
				public XDivider GetLowerXDivider()
				{
					return lowerX;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public XDivider GetUpperXDivider()
				{
					return upperX;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public YDivider GetLowerYDivider()
				{
					return lowerY;
				}
			}

			/// <summary>
			/// A grid line backed by a layout element; subclasses read and write the element's x or
			/// y coordinate and tighten minPosition and maxPosition as fixed nodes are registered
			/// on either side.
			/// </summary>
			internal abstract class Divider
			{
				protected readonly ZOM.COM node;
				protected readonly KSG nodesBefore;
				protected readonly KSG nodesAfter;
				protected int index;
				/// <summary>
				/// Bounds start at the full double range and only narrow, through AddNodeBefore and
				/// AddNodeAfter for fixed nodes. If a fixed node on each side forces min above max,
				/// no position is in bounds.
				/// </summary>
				protected double minPosition;
				protected internal double maxPosition;
                
				[System.Runtime.CompilerServices.SpecialName]
				public abstract double GetPosition();
                
				[System.Runtime.CompilerServices.SpecialName]
				public abstract void SetPosition(double position);

				[System.Runtime.CompilerServices.SpecialName]
				public abstract double GetLeadingInset();
                
				[System.Runtime.CompilerServices.SpecialName]
				public abstract double GetTrailingInset();

				public abstract void AddNodeBefore(NOM other);

				public abstract void AddNodeAfter(NOM other);

				internal Divider(ZOM.COM node, int index)
				{
					this.node = node;
					this.index = index;
					minPosition = System.Double.MinValue;
					nodesBefore = new KSG();
					maxPosition = System.Double.MaxValue;
					nodesAfter = new KSG();
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public virtual int GetIndex()
				{
					return index;
				}
                
				/// <summary>
				/// Both limits are inclusive.
				/// </summary>
				[System.Runtime.CompilerServices.SpecialName]
				public virtual bool IsWithinBounds()
				{
					double position = GetPosition();
					return position >= minPosition && position <= maxPosition;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public virtual ZOM.COM GetNode()
				{
					return node;
				}
                
				/// <summary>
				/// Example: bounds 10 to 90 with position 120 gives 90; position 50 is returned
				/// unchanged.
				/// </summary>
				[System.Runtime.CompilerServices.SpecialName]
				public virtual double GetClampedPosition()
				{
					double position = GetPosition();
					if (position < minPosition)
					{
						return minPosition;
					}
					if (position > maxPosition)
					{
						return maxPosition;
					}
					return position;
				}

				[System.Runtime.CompilerServices.SpecialName]
				public virtual KSG GetNodesBefore()
				{
					return nodesBefore;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public virtual KSG GetNodesAfter()
				{
					return nodesAfter;
				}
			}
            
			internal sealed class XDivider : Divider
			{
				private readonly UTG previousStripe;
				private readonly UTG nextStripe;
                
				internal XDivider(ZOM.COM node, int index, UTG previousStripe, UTG nextStripe) : base(node, index)
				{
					this.nextStripe = nextStripe;
					this.previousStripe = previousStripe;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public override double GetPosition()
				{
					return GetNode().EG();
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public override void SetPosition(double position)
				{
					GetNode().U(position);
				}
                
				/// <summary>
				/// Leading inset is the previous stripe's K and trailing inset the next stripe's D,
				/// so the space beside a divider belongs to the stripe on that side. Outermost
				/// dividers get 0 on their open side.
				/// </summary>
				[System.Runtime.CompilerServices.SpecialName]
				public override double GetLeadingInset()
				{
					if (previousStripe != null)
					{
						return previousStripe.K;
					}
					return 0.0;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public override double GetTrailingInset()
				{
					if (nextStripe != null)
					{
						return nextStripe.D;
					}
					return 0.0;
				}
                
				/// <summary>
				/// A fixed node before the divider raises minPosition to its AG() plus the leading
				/// inset; every node, fixed or not, is still recorded in nodesBefore.
				/// </summary>
				public override void AddNodeBefore(NOM other)
				{
					if (PKM.G(other))
					{
						minPosition = System.Math.Max(minPosition, other.AG() + GetLeadingInset());
					}
					nodesBefore.Q(other);
				}

				/// <summary>
				/// A fixed node after the divider lowers maxPosition to its KG() minus the trailing
				/// inset.
				/// </summary>
				public override void AddNodeAfter(NOM other)
				{
					if (PKM.G(other))
					{
						maxPosition = System.Math.Min(maxPosition, other.KG() - GetTrailingInset());
					}
					nodesAfter.Q(other);
				}
			}
            
			internal sealed class YDivider : Divider
			{
				private readonly OTG previousStripe;
				private readonly OTG nextStripe;
                
				internal YDivider(ZOM.COM node, int index, OTG previousStripe, OTG nextStripe) : base(node, index)
				{
					this.previousStripe = previousStripe;
					this.nextStripe = nextStripe;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public override double GetPosition()
				{
					return node.UG();
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public override void SetPosition(double position)
				{
					node.W(position);
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public override double GetLeadingInset()
				{
					if (previousStripe != null)
					{
						return previousStripe.K;
					}
					return 0.0;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public override double GetTrailingInset()
				{
					if (nextStripe != null)
					{
						return nextStripe.D;
					}
					return 0.0;
				}
                
				/// <summary>
				/// Same as XDivider, but uses the fixed node's ZG() for the lower limit and CG()
				/// for the upper limit.
				/// </summary>
				public override void AddNodeBefore(NOM other)
				{
					if (PKM.G(other))
					{
						minPosition = System.Math.Max(minPosition, other.ZG() + GetLeadingInset());
					}
					nodesBefore.Q(other);
				}

				public override void AddNodeAfter(NOM other)
				{
					if (PKM.G(other))
					{
						maxPosition = System.Math.Min(maxPosition, other.CG() - GetTrailingInset());
					}
					nodesAfter.Q(other);
				}
			}
		}
        
		/// <summary>
		/// Shares one hierarchy and group order between the setup, size and cleanup stages and the
		/// group attraction; all of them do nothing while hierarchy is null.
		/// </summary>
		internal sealed class GroupSupport
		{
			/// <summary>
			/// Set by GroupSetupStage when ROT.GG accepts the graph, and released through L() and
			/// set to null by GroupCleanupStage.
			/// </summary>
			internal ROT hierarchy;
			/// <summary>
			/// Group nodes in the order hierarchy.Q gives for the root V; both the setup and size
			/// stages walk groups in this order.
			/// </summary>
			private QMG groupOrder;
			private YIM sizeStage;
			private YIM setupStage;
			private LIM groupAttraction;
			private ParentAttraction parentAttraction;
            
			public GroupSupport()
			{
				sizeStage = new GroupSizeStage(this);
				setupStage = new GroupSetupStage(this);
				groupAttraction = new GroupAttraction(this);
				parentAttraction = new ParentAttraction();
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public YIM GetSizeStage()
			{
				return sizeStage;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public YIM GetSetupStage()
			{
				return setupStage;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public LIM GetGroupAttraction()
			{
				return groupAttraction;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public ParentAttraction GetParentAttraction()
			{
				return parentAttraction;
			}

			/// <summary>
			/// Builds a new cleanup object on each call, though every one of them clears the same
			/// shared hierarchy.
			/// </summary>
			[System.Runtime.CompilerServices.SpecialName]
			public YIM CreateCleanupStage()
			{
				return new GroupCleanupStage(this);
			}
            
			private sealed class GroupCleanupStage : YIM
			{
				private readonly GroupSupport owner;

				public GroupCleanupStage(GroupSupport owner)
				{
					this.owner = owner;
				}
                
				/// <summary>
				/// The null check makes a second cleanup, or a cleanup without setup, do nothing.
				/// </summary>
				public void TG(OQM context, ZOM layout)
				{
					if (owner.hierarchy != null)
					{
						owner.hierarchy.L();
					    owner.hierarchy = null;
					}
				}
			}
            
			/// <summary>
			/// Pulls each group node toward every one of its children in the shared hierarchy,
			/// scaled by the group's PG(); nodes that are not groups get no force from it.
			/// </summary>
			internal sealed class GroupAttraction : LIM
			{
				private readonly GroupSupport owner;
				private int exponent = 1;

				internal GroupAttraction(GroupSupport owner)
				{
					this.owner = owner;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public int GetExponent()
				{
					return exponent;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public void SetExponent(int value)
				{
					exponent = value;
				}
                
				public RBM IG(NOM node, OQM context, LBM force)
				{
					VMG graphNode = node.OG();
					// Only nodes the hierarchy reports through O() as groups are processed.
					if (owner.hierarchy != null && owner.hierarchy.O(graphNode))
					{
						RBM position = node.WG();
						KOM layout = context.O();
						double radius = node.PG();
						for (DGG cell = owner.hierarchy.J(graphNode).EG; cell != null; cell = cell.T())
						{
							VMG child = (VMG) cell.W;
							NOM childNode = layout.K(child);
							RBM childPosition = childNode.WG();
							double dx = childPosition.V() - position.V();
							double dy = childPosition.J() - position.J();
							double dz = childPosition.Q() - position.Q();
							double distance = System.Math.Sqrt(dx*dx + dy*dy + dz*dz);
							if (distance < 0.001)
							{
								continue;
							}
							// A zero PG() is raised to 0.001 so the factor stays finite.
							if (radius == 0.0)
							{
								radius = 0.001;
							}
							double factor;
							if (exponent == 2)
							{
								factor = distance/(radius*radius);
							}
							else if (exponent == 1)
							{
								factor = 1.0/radius;
							}
							else
							{
								factor = ZAM.S(distance/radius, exponent)/distance;
							}
							// Exponent 1 gives a pull of distance/radius toward the child.
							// Example: radius 50 and child 100 away along x gives dx × 1/50 = 2.
							force.K(dx*factor, dy*factor, dz*factor);
						}
					}
					return force;
				}
			}
            
			/// <summary>
			/// Resizes each group from the bounding box of its children as they stand, blending the
			/// new extent with the group's current size.
			/// </summary>
			internal sealed class GroupSizeStage : YIM
			{
				private readonly GroupSupport owner;

				internal GroupSizeStage(GroupSupport owner)
				{
					this.owner = owner;
				}
                
				/// <summary>
				/// Runs only after GroupSetupStage has built the hierarchy and groupOrder.
				/// </summary>
				public void TG(OQM context, ZOM layout)
				{
					ROT hierarchy = owner.hierarchy;
					if (hierarchy == null)
					{
						return;
					}
					for (DGG groupCell = owner.groupOrder.UG; groupCell != null; groupCell = groupCell.I())
					{
						VMG group = (VMG) groupCell.W;
						if (!hierarchy.O(group))
						{
							continue;
						}
						// Groups with SG() set keep their size.
						if (layout.K(group).SG())
						{
							continue;
						}
						QMG children = hierarchy.J(group);
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (DGG childCell = children.EG; childCell != null; childCell = childCell.T())
						{
							VMG child = (VMG) childCell.W;
							NOM childNode = layout.K(child);
							double x = childNode.EG();
							double y = childNode.UG();
							double z = childNode.HG();
							double radius = childNode.PG();
							minX = System.Math.Min(minX, x - radius);
							maxX = System.Math.Max(maxX, x + radius);
							minY = System.Math.Min(minY, y - radius);
							maxY = System.Math.Max(maxY, y + radius);
							minZ = System.Math.Min(minZ, z - radius);
							maxZ = System.Math.Max(maxZ, z + radius);
						}
						ZOM.COM groupElement = layout.G(group);
						// Extent is half the largest side of the children's bounding box, each
						// child expanded by its PG(). With no children the box sides come out
						// negative infinity, so the floor of 50 applies.
						double extent = (maxX - minX)/2.0;
						extent = System.Math.Max(extent, (maxY - minY)/2.0);
						extent = System.Math.Max(extent, (maxZ - minZ)/2.0);
						extent = System.Math.Max(50.0, extent);
						// Blends 40% old size with 60% new extent. Example: old PG 100 and extent
						// 200 give 40 + 120 = 160.
						groupElement.S(groupElement.PG()*0.4 + extent*0.6);
					}
				}
			}

			internal sealed class GroupSetupStage : YIM
			{
				private readonly GroupSupport owner;

				internal GroupSetupStage(GroupSupport owner)
				{
					this.owner = owner;
				}
                
				/// <summary>
				/// Clears any earlier hierarchy first; if ROT.GG rejects the graph, grouping stays
				/// off for this run.
				/// </summary>
				public void TG(OQM context, ZOM layout)
				{
					owner.hierarchy = null;
					owner.groupOrder = null;
					JBG graph = layout.FG();
					if (!ROT.GG(graph))
					{
						return;
					}
					owner.hierarchy = new ROT(graph);
					for (FGG cursor = graph.OM(); cursor.Z; cursor.R())
					{
						VMG node = cursor.HG;
						ZOM.COM element = layout.G(node);
						// Group nodes are flagged with S(true), and every node whose parent is not
						// the root V gets its parent's layout node through S.
						if (owner.hierarchy.O(node))
						{
							element.S(true);
						}
						if (owner.hierarchy.F(node) != owner.hierarchy.V)
						{
							element.S(layout.K(owner.hierarchy.F(node)));
						}
					}
					// The order is taken from the root V.
					owner.groupOrder = owner.hierarchy.Q(owner.hierarchy.V);
					// Spacing is the average of context.GG() and context.SG().
					double spacing = context.GG()*0.5 + context.SG()*0.5;
					for (DGG groupCell = owner.groupOrder.UG; groupCell != null; groupCell = groupCell.I())
					{
						VMG group = (VMG) groupCell.W;
						if (!owner.hierarchy.O(group))
						{
							continue;
						}
						if (layout.K(group).SG())
						{
							continue;
						}
						double area = 0.0;
						QMG children = owner.hierarchy.J(group);
						double minX = double.MaxValue;
						double minY = double.MaxValue;
						double minZ = double.MaxValue;
						double maxX = double.MinValue;
						double maxY = double.MinValue;
						double maxZ = double.MinValue;
						for (DGG childCell = children.EG; childCell != null; childCell = childCell.T())
						{
							VMG child = (VMG) childCell.W;
							NOM childNode = layout.K(child);
							double childRadius = childNode.PG();
							// Each child adds 3r² to the area estimate.
							area += childRadius*childRadius*3.0;
							double x = childNode.EG();
							double y = childNode.UG();
							double z = childNode.HG();
							double radius = childNode.PG();
							minX = System.Math.Min(minX, x - radius);
							maxX = System.Math.Max(maxX, x + radius);
							minY = System.Math.Min(minY, y - radius);
							maxY = System.Math.Max(maxY, y + radius);
							minZ = System.Math.Min(minZ, z - radius);
							maxZ = System.Math.Max(maxZ, z + radius);
						}
						// Per-child cell size is the area over child count + 1, then squared after
						// adding 0.9 × spacing to its root. Example: three children with r 10 and
						// spacing 20 give area 900, 900/4 = 225, (15 + 18)² = 1089.
						double cellSize = area/(children.Count + 1);
						cellSize = System.Math.Sqrt(cellSize) + spacing*0.9;
						cellSize *= cellSize;
						// Continuing: sqrt(1089 × 3) × 0.5 + 20 ≈ 48.6, and M receives 0.9 of
						// that, about 43.7.
						double estimatedRadius = System.Math.Sqrt(cellSize*children.Count)*0.5 + spacing;
						ZOM.COM groupElement = layout.G(group);
						// The estimate goes to M, while S receives the bounding-box extent,
						// floored at 50 as in GroupSizeStage.
						groupElement.M(estimatedRadius*0.9);
						double extent = (maxX - minX)/2.0;
						extent = System.Math.Max(extent, (maxY - minY)/2.0);
						extent = System.Math.Max(extent, (maxZ - minZ)/2.0);
						extent = System.Math.Max(50.0, extent);
						groupElement.S(extent);
					}
				}
			}
            
			/// <summary>
			/// Pulls a node toward its parent only when it lies beyond half the parent's DG() from
			/// the parent's position, and only for parents without SG().
			/// </summary>
			internal sealed class ParentAttraction : LIM
			{
				private int exponent = 1;

				public ParentAttraction()
				{
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public int GetExponent()
				{
					return exponent;
				}
                
				[System.Runtime.CompilerServices.SpecialName]
				public void SetExponent(int value)
				{
					exponent = value;
				}
                
				public RBM IG(NOM node, OQM context, LBM force)
				{
					NOM parent = node.GG();
					if (parent != null && !parent.SG())
					{
						RBM position = node.WG();
						RBM parentPosition = parent.WG();
						double dx = parentPosition.V() - position.V();
						double dy = parentPosition.J() - position.J();
						double dz = parentPosition.Q() - position.Q();
						double distance = System.Math.Sqrt(dx*dx + dy*dy + dz*dz);
						// Inside that half-DG() radius there is no force. Example: DG 200 gives
						// half 100; at distance 150 the overshoot is 50, and exponent 1 gives
						// factor 50/(100 × 150), a pull of 0.5.
						double overshoot = distance - parent.DG()*0.5;
						if (overshoot < 0.001)
						{
							return force;
						}
						double halfSize = parent.DG()*0.5;
						if (halfSize == 0.0)
						{
							halfSize = 0.001;
						}
						double factor = 0.0;
						if (exponent == 2)
						{
							factor = overshoot*overshoot/(halfSize*halfSize*distance);
						}
						else if (exponent == 1)
						{
							factor = overshoot/(halfSize*distance);
						}
						else
						{
							factor = ZAM.S(overshoot/halfSize, exponent)/distance;
						}
						// When the parent's PG() exceeds its DG(), the pull is scaled by sqrt(PG /
						// DG). Example: PG 400, DG 200 gives √2.
						if (parent.PG() > parent.DG())
						{
							factor *= System.Math.Sqrt(parent.PG()/(halfSize*2.0));
						}
						force.TG(dx*factor, dy*factor, dz*factor);
					}
					return force;
				}
			}
		}
        
		/// <summary>
		/// Pushes each non-divider node away from every other node, measuring from the outer edges
		/// given by PG(), so each call loops over the whole graph.
		/// </summary>
		internal sealed class NodeRepulsion : LIM
		{
			private int exponent = 3;

			public NodeRepulsion()
			{
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public int GetExponent()
			{
				return exponent;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public void SetExponent(int value)
			{
				exponent = value;
			}
            
			public RBM IG(NOM node, OQM context, LBM force)
			{
				// Divider nodes get no repulsion, and are also skipped as sources below.
				if (PKM.S(node))
				{
					return force;
				}
				VMG graphNode = node.OG();
				RBM position = node.WG();
				KOM layout = context.O();
				double radius = node.PG();
				for (FGG cursor = layout.FG().OM(); cursor.Z; cursor.R())
				{
					VMG otherGraphNode = cursor.HG;
					if (otherGraphNode == graphNode)
					{
						continue;
					}
					NOM other = layout.K(otherGraphNode);
					if (other.SG())
					{
						continue;
					}
					if (PKM.S(other))
					{
						continue;
					}
					// Repulsion is skipped when either node counts as a container of the other
					// under S.
					if (PKM.S(node, other) || PKM.S(other, node))
					{
						continue;
					}
					RBM otherPosition = other.WG();
					double dx = position.V() - otherPosition.V();
					double dy = position.J() - otherPosition.J();
					double dz = position.Q() - otherPosition.Q();
					double distance = System.Math.Sqrt(dx*dx + dy*dy + dz*dz);
					// Coincident nodes are skipped, since the direction would be undefined.
					if (distance == 0.0)
					{
						continue;
					}
					double otherRadius = other.PG();
					// Clearance is the gap between the two PG() extents, never below 0.001, so
					// overlapping nodes repel strongly but finitely.
					double clearance = System.Math.Max(distance - (radius + otherRadius), 0.001);
					double strength = context.SG();
					// Exponent 1 gives a push of strength/clearance. Example: strength 50, radii
					// 10 and 10, distance 70 give clearance 50 and a push of 1.
					double factor;
					if (exponent == 2)
					{
						factor = strength*strength/(clearance*clearance*distance);
					}
					else if (exponent == 1)
					{
						factor = strength/(clearance*distance);
					}
					else
					{
						factor = ZAM.S(strength/clearance, exponent)/distance;
					}
					force.K(dx*factor, dy*factor, dz*factor);
				}
				return force;
			}
		}
        
		/// <summary>
		/// Pulls a node along each of its edges toward the opposite node. The rest length and
		/// exponent change when the edge crosses grid cells or joins nodes with different parents.
		/// </summary>
		internal sealed class EdgeAttraction : LIM
		{
			/// <summary>
			/// Each unit of cell distance adds 100 to the edge length.
			/// </summary>
			private const int CellDistanceFactor = 100;
			private readonly PKM owner;
			private int exponent = 2;
			private int crossGroupExponent = 1;
			private int crossCellExponent = 1;
			private double crossGroupLengthFactor = 1.0;

			internal EdgeAttraction(PKM owner)
			{
				this.owner = owner;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public int GetExponent()
			{
				return exponent;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public void SetExponent(int value)
			{
				exponent = value;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public int GetCrossGroupExponent()
			{
				return crossGroupExponent;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public void SetCrossGroupExponent(int value)
			{
				crossGroupExponent = value;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public int GetCrossCellExponent()
			{
				return crossCellExponent;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public void SetCrossCellExponent(int value)
			{
				crossCellExponent = value;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public double GetCrossGroupLengthFactor()
			{
				return crossGroupLengthFactor;
			}
            
			[System.Runtime.CompilerServices.SpecialName]
			public void SetCrossGroupLengthFactor(double value)
			{
				crossGroupLengthFactor = value;
			}
            
			/// <summary>
			/// Measures how many stripes separate two nodes' cell ranges per axis, combined as a
			/// Euclidean distance. Returns 0 without a grid or when either node has no CellInfo.
			/// </summary>
			private double GetCellDistance(NOM first, NOM second)
			{
				if (owner.gridSupport.xDividers == null)
				{
					return 0.0;
				}
				GridSupport.CellInfo firstInfo = owner.gridSupport.GetCellInfo(first);
				GridSupport.CellInfo secondInfo = owner.gridSupport.GetCellInfo(second);
				if (firstInfo == null || secondInfo == null)
				{
					return 0.0;
				}
				int firstLowerX = firstInfo.GetLowerXDivider().GetIndex();
				int firstUpperX = firstInfo.GetUpperXDivider().GetIndex();
				int secondLowerX = secondInfo.GetLowerXDivider().GetIndex();
				int secondUpperX = secondInfo.GetUpperXDivider().GetIndex();
				int xDistance;
				// Example: first spans dividers 3–4 and second 1–2; since 3 ≥ 2 the distance is 3
				// - 2 + 1 = 2. Adjacent cells, such as first 2–3 and second 1–2, give 1.
				// Overlapping ranges give 0.
				if (firstLowerX >= secondUpperX)
				{
					xDistance = firstLowerX - secondUpperX + 1;
				}
				else if (secondLowerX < firstUpperX)
				{
					xDistance = 0;
				}
				else
				{
					xDistance = secondLowerX - firstUpperX + 1;
				}
				int firstLowerY = firstInfo.GetLowerYDivider().GetIndex();
				int firstUpperY = firstInfo.GetUpperYDivider().GetIndex();
				int secondLowerY = secondInfo.GetLowerYDivider().GetIndex();
				int secondUpperY = secondInfo.GetUpperYDivider().GetIndex();
				int yDistance;
				if (firstLowerY >= secondUpperY)
				{
					yDistance = firstLowerY - secondUpperY + 1;
				}
				else if (secondLowerY < firstUpperY)
				{
					yDistance = 0;
				}
				else
				{
					yDistance = secondLowerY - firstUpperY + 1;
				}
				// When one axis is 0 the other is returned as is; otherwise the result is the
				// Euclidean value, such as √2 for one stripe on each axis.
				if (yDistance == 0)
				{
					return xDistance;
				}
				if (xDistance == 0)
				{
					return yDistance;
				}
				return System.Math.Sqrt((double) (xDistance*xDistance + yDistance*yDistance));
			}

			public RBM IG(NOM node, OQM context, LBM force)
			{
				VMG graphNode = node.OG();
				RBM position = node.WG();
				// force.P() is called before any edge contributes.
				force.P();
				for (NSG cursor = graphNode.DG(); cursor.Z; cursor.R())
				{
					OSG edge = cursor.WG;
					VMG opposite = edge.L(graphNode);
					// Self-loops contribute nothing.
					if (opposite == graphNode)
					{
						continue;
					}
					KOM layout = context.O();
					NOM other = layout.K(opposite);
					if (PKM.S(node, other))
					{
						continue;
					}
					if (PKM.S(other, node))
					{
						continue;
					}
					double length = layout.Z(edge).H();
					int currentExponent = exponent;
					double cellDistance = GetCellDistance(node, other);
					// Cell crossings take precedence: the length grows by 100 per stripe and
					// crossCellExponent applies. Example: length 50 at cell distance 2 becomes
					// 250, and with exponent 1 the pull is distance/250.
					if (cellDistance > 0.0)
					{
						length += cellDistance*CellDistanceFactor;
						currentExponent = crossCellExponent;
					}
					else if (node.GG() != other.GG())
					{
						// Only edges within one cell but between nodes with different GG() parents
						// get the cross-group length factor and exponent.
						length *= crossGroupLengthFactor;
						currentExponent = crossGroupExponent;
					}
					// An exponent of 0 switches the edge off entirely.
					if (currentExponent == 0)
					{
						continue;
					}
					RBM otherPosition = other.WG();
					double dx = otherPosition.V() - position.V();
					double dy = otherPosition.J() - position.J();
					double dz = otherPosition.Q() - position.Q();
					double distance = System.Math.Sqrt(dx*dx + dy*dy + dz*dz);
					if (distance < 0.001)
					{
						continue;
					}
					// A zero length is raised to 0.001 so every branch below stays finite.
					if (length == 0.0)
					{
						length = 0.001;
					}
					double factor;
					// Exponent 1 gives a pull of distance/length and exponent 2 gives
					// distance²/length²; other values go through ZAM.S.
					switch (currentExponent)
					{
						case 1: 
							factor = 1.0/length;
							break;
						
						case 2: 
							factor = distance/(length*length);
							break;
						
						default: 
							factor = ZAM.S(distance/length, currentExponent)/distance;
							break;
					}
					force.K(dx*factor, dy*factor, dz*factor);
				}
				return force;
			}
		}
	}
}
