/*
 * Re-layers a graph around an external layerer and sequencer, hiding and restoring edges and nodes
 * before and after. The virtual S taking a graph and a layerer is the driver. With grouping
 * active, it hides edges between a group and its descendants and replaces the other edges at a
 * group with member-to-member edges. It then runs the layerer and regroups the resulting layers
 * with T. It then runs the sequencer and finally removes the created edges and restores the hidden
 * ones. The remaining methods supply factories, graph-data accessors, per-strategy duration
 * setters, port hints for layer-spanning edges, and the rules that pick which layered nodes to
 * hide.
 */
using System;
using System.Collections;

namespace A
{
	public partial class HIT:XM
	{
		/// <summary>
		/// Rebuilds the layer list so that nodes sharing a layer are those the HZT comparer ranks
		/// equal. Before that, it builds a constraint graph of a column chain and a layer chain,
		/// and leaves the layers untouched if RD.S reports true for that graph.
		/// </summary>
		internal void T(TWT graph, BIT layers)
		{
			TL columns;
			zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;
			VE[] columnNodes;
			VE[] layerNodes;
			FD marked;
			ZE layerIndices;
			int[] averageColumns;
			int averageColumn;
			VE[] nodes;
			HIT.HZT comparer;
			int newLayerIndex;
			MIT currentLayer;
			// When TL.GT rejects the graph there is no column information, so the layers stay as
			// the layerer produced them.
			if (!TL.GT(graph))
			{
				return;
			}
			columns = TL.ZT(graph);
			constraintGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			// One node more than there are columns, so a span ending in the last column can still
			// link to index T() + 1; with 3 columns the nodes are 0..3.
			columnNodes = new VE[columns.D.Count + 1];
			for (int i = 0; i < columnNodes.Length; i++)
			{
				columnNodes[i] = constraintGraph.CT();
				if (i > 0)
				{
					constraintGraph.BT(columnNodes[i - 1], columnNodes[i]);
				}
			}
			layerNodes = new VE[layers.H()];
			for (int i = 0; i < layerNodes.Length; i++)
			{
				layerNodes[i] = constraintGraph.CT();
				if (i > 0)
				{
					constraintGraph.BT(layerNodes[i - 1], layerNodes[i]);
				}
			}
			marked = graph.WT(TL.T);
			layerIndices = EKZ.Q();
			averageColumns = new int[layers.H()];
			averageColumn = 0;
			for (int layerIndex = 0; layerIndex < layers.H(); layerIndex++)
			{
				MIT layer;
				int count;
				int sum;
				JD cursor;
				layer = layers.G(layerIndex);
				count = 0;
				sum = 0;
				cursor = layer.K.AQ();
				while (cursor.L)
				{
					VE node;
					YQQ span;
					node = cursor.WT;
					span = YQQ.S(node, graph);
					// Each node places its layer between the boundary before its first column and
					// the boundary after its last, adding two constraint edges per node.
					constraintGraph.BT(columnNodes[span.S()], layerNodes[layerIndex]);
					constraintGraph.BT(layerNodes[layerIndex], columnNodes[span.T() + 1]);
					layerIndices.J(node, layerIndex);
					// Only nodes with a value in the TL.T data feed the average, but every node
					// gets its layer index recorded.
					if (marked.K(node) != null)
					{
						sum += span.S();
						count++;
					}
					cursor.J();
				}
				if (count > 0)
				{
					// Integer division truncates: starts 1 and 4 give 5 / 2 = 2. A layer with no
					// counted nodes keeps the previous layer's average, or 0 for the first.
					averageColumn = sum / count;
				}
				averageColumns[layerIndex] = averageColumn;
			}
			if (global::A.RD.S(constraintGraph))
			{
				return;
			}
			// Empties the layer list by always removing index 0; the nodes themselves stay in the
			// graph.
			while (layers.H() > 0)
			{
				layers.U(0);
			}
			nodes = graph.KQ();
			comparer = new HIT.HZT(marked, layerIndices, averageColumns);
			// Sorting groups comparer-equal nodes together, so the loop below can open a new layer
			// at each change between neighbours.
			LV.O((Array)nodes, (IComparer)comparer);
			newLayerIndex = 0;
			currentLayer = layers.I(FQT.S, newLayerIndex);
			for (int i = 0; i < nodes.Length; i++)
			{
				VE node;
				node = nodes[i];
				// A new layer is created only when two sorted neighbours compare unequal. Equal
				// nodes, such as three in a row, all land in the same layer.
				if (i > 0 && comparer.Compare(nodes[i - 1], node) != 0)
				{
					newLayerIndex++;
					currentLayer = layers.I(FQT.S, newLayerIndex);
				}
				currentLayer.W(node);
			}
		}
		/// <summary>
		/// Passes the duration on only when the sequencer is an OSQ; any other type is ignored.
		/// </summary>
		private void S(HSQ sequencer, long duration)
		{
			if (sequencer is OSQ)
			{
				((OSQ)sequencer).S(duration);
			}
		}
		/// <summary>
		/// Unwraps at most one LIT, through VR, and then at most one VIT, through XE, in that
		/// order, before setting RF on a TTT. A VIT wrapped in a LIT is therefore reached, but a
		/// LIT inside a VIT is not.
		/// </summary>
		private void S(JL layerer, long duration)
		{
			object current;
			current = layerer;
			if (current is LIT)
			{
				current = ((LIT)current).VR;
			}
			if (current is VIT)
			{
				current = ((VIT)current).XE;
			}
			if (current is TTT)
			{
				((TTT)current).RF = duration;
			}
		}
		/// <summary>
		/// IQT is tested first, so UGQ's setter runs only for strategies that are not IQT.
		/// </summary>
		private void S(UTT strategy, long duration)
		{
			if (strategy is IQT)
			{
				((IQT)strategy).EQ = duration;
			}
			else
			{
				if (strategy is UGQ)
				{
					((UGQ)strategy).S(duration);
				}
			}
		}
		private void S(DIT strategy, long duration)
		{
			if (strategy is JUT)
			{
				((JUT)strategy).PT = duration;
			}
		}
		/// <summary>
		/// The grouping condition is tested twice with the same expression. The created and hidden
		/// edge lists filled in the first block are undone in the last one only when Q() and
		/// grouping.SZ still hold.
		/// </summary>
		internal virtual void S(TWT graph, FD data, JL layerer, BIT layers, CIT layoutData, JL sequencer, ZE nodeMap, TZT grouping, KIT factory)
		{
			OD createdEdges;
			OD hiddenEdges;
			MD createdMarks;
			HIT.EGT hidden;
			ZE hiddenNodeMarks;
			createdEdges = new OD();
			hiddenEdges = new OD();
			createdMarks = EKZ.G();
			if (this.Q() && grouping != null && grouping.SZ)
			{
				grouping.V();
				// Edges inside groups are hidden before the redirect pass, which runs right after
				// on the same graph.
				this.S(graph, hiddenEdges, grouping, (VE)null);
				this.S(graph, createdEdges, hiddenEdges, grouping, (VE)null, createdMarks, factory);
				grouping.J();
			}
			// The returned object holds the hidden elements. Its S list is walked below, and it is
			// handed to the sequencer.
			hidden = this.S(graph, data, grouping, (FD)createdMarks);
			hiddenNodeMarks = EKZ.Q();
			// A DTT layerer receives the hidden nodes back in the graph, flagged true in
			// hiddenNodeMarks. The nodes are hidden again afterwards and their flags set to false
			// before the same map goes to the sequencer.
			if (layerer is DTT)
			{
				HP cursor;
				cursor = hidden.S.RT();
				while (cursor.W)
				{
					VE node;
					node = (VE)cursor.O();
					graph.AT(node);
					hiddenNodeMarks.D(node, true);
				}
				((DTT)layerer).ZD(hiddenNodeMarks);
				layerer.KB(graph, layers, layoutData);
				cursor = hidden.S.RT();
				while (cursor.W)
				{
					VE node;
					node = (VE)cursor.O();
					hiddenNodeMarks.D(node, false);
					graph.ET(node);
				}
			}
			else
			{
				// Other layerers see the grouping only through this graph data key, which is
				// removed as soon as layering returns.
				graph.IZ("AspectRatioComponentLayerer.GROUPING_SUPPORT", LOZ.Q(grouping));
				layerer.KB(graph, layers, layoutData);
				graph.UZ("AspectRatioComponentLayerer.GROUPING_SUPPORT");
			}
			// Regrouping must follow the layerer, because it reads and replaces the layers the
			// layerer just filled.
			this.T(graph, layers);
			this.S(sequencer, graph, layers, layoutData, hidden, (CD)nodeMap, hiddenNodeMarks);
			if (this.Q() && grouping != null && grouping.SZ)
			{
				grouping.V();
				this.S(graph, createdEdges, hiddenEdges);
				grouping.J();
			}
		}
		/// <summary>
		/// Removes the member-level edges first and then reinserts the original edges hidden during
		/// preparation, which returns the graph to its pre-layout edge set.
		/// </summary>
		private void S(TWT graph, OD createdEdges, OD hiddenEdges)
		{
			KD createdCursor;
			KD hiddenCursor;
			createdCursor = createdEdges.PQ();
			while (createdCursor.L)
			{
				TD edge;
				edge = createdCursor.IT;
				graph.YT(edge);
				createdCursor.J();
			}
			hiddenCursor = hiddenEdges.PQ();
			while (hiddenCursor.L)
			{
				TD edge;
				edge = hiddenCursor.IT;
				graph.AT(edge);
				hiddenCursor.J();
			}
		}
		/// <summary>
		/// Walks the group tree from the root (group null) depth first. At each group, every edge
		/// to or from a node outside the group is replaced by edges to each member. When the other
		/// end is a group, every member on that side is connected as well. The original edge is
		/// recorded and hidden.
		/// </summary>
		private void S(TWT graph, OD createdEdges, OD hiddenEdges, TZT grouping, VE group, MD createdMarks, KIT factory)
		{
			JD childCursor;
			if (group != null)
			{
				TA members;
				OD inEdges;
				KD inCursor;
				OD outEdges;
				KD outCursor;
				members = grouping.QZ(group);
				// Iterates a separate list built from the incoming edges, because the loop hides
				// edges as it goes.
				inEdges = new OD(group.PT());
				inCursor = inEdges.PQ();
				while (inCursor.L)
				{
					TD edge;
					VE source;
					edge = inCursor.IT;
					source = edge.L;
					// Self-loops on the group are skipped, so they are neither redirected nor
					// hidden here.
					if (source != group)
					{
						if (grouping.WQ(source))
						{
							JD sourceCursor;
							sourceCursor = grouping.QZ(source).AQ();
							while (sourceCursor.L)
							{
								// With source group {p,q} and target members {a,b}, this creates
								// p→a, p→b, q→a and q→b.
								this.S(members, sourceCursor.WT, createdEdges, createdMarks, true, factory, edge);
								sourceCursor.J();
							}
						}
						else
						{
							this.S(members, source, createdEdges, createdMarks, true, factory, edge);
						}
						hiddenEdges.F(edge);
						graph.ET(edge);
					}
					inCursor.J();
				}
				outEdges = new OD(group.XT());
				outCursor = outEdges.PQ();
				while (outCursor.L)
				{
					TD edge;
					VE target;
					edge = outCursor.IT;
					target = edge.J;
					if (target != group)
					{
						if (grouping.WQ(target))
						{
							JD targetCursor;
							targetCursor = grouping.QZ(target).AQ();
							while (targetCursor.L)
							{
								this.S(members, targetCursor.WT, createdEdges, createdMarks, false, factory, edge);
								targetCursor.J();
							}
						}
						else
						{
							this.S(members, target, createdEdges, createdMarks, false, factory, edge);
						}
						hiddenEdges.F(edge);
						graph.ET(edge);
					}
					outCursor.J();
				}
			}
			childCursor = grouping.ZZ(group).AQ();
			while (childCursor.L)
			{
				VE child;
				child = childCursor.WT;
				if (grouping.WQ(child))
				{
					this.S(graph, createdEdges, hiddenEdges, grouping, child, createdMarks, factory);
				}
				childCursor.J();
			}
		}
		/// <summary>
		/// Hides, for each group recursively, every edge between the group and the group or any of
		/// its descendants, including self-loops. This is because the group itself is added to the
		/// descendant set.
		/// </summary>
		private void S(TWT graph, OD hiddenEdges, TZT grouping, VE group)
		{
			JD childCursor;
			if (group != null)
			{
				UIZ descendants;
				OD innerEdges;
				KD cursor;
				// Only reached from the grouped path, where grouping.SZ is true, so the set is not
				// null here.
				descendants = this.S(grouping, group);
				descendants.F(group);
				innerEdges = new OD();
				for (TD inEdge = group.CT; inEdge != null; inEdge = inEdge.ZT)
				{
					if (descendants.Contains(inEdge.L))
					{
						innerEdges.F(inEdge);
					}
				}
				cursor = innerEdges.PQ();
				while (cursor.L)
				{
					TD edge;
					edge = cursor.IT;
					hiddenEdges.F(edge);
					graph.ET(edge);
					cursor.J();
				}
				innerEdges = new OD();
				for (TD outEdge = group.FT; outEdge != null; outEdge = outEdge.QT)
				{
					if (descendants.Contains(outEdge.J))
					{
						innerEdges.F(outEdge);
					}
				}
				cursor = innerEdges.PQ();
				while (cursor.L)
				{
					TD edge;
					edge = cursor.IT;
					hiddenEdges.F(edge);
					graph.ET(edge);
					cursor.J();
				}
			}
			childCursor = grouping.ZZ(group).AQ();
			while (childCursor.L)
			{
				VE child;
				child = childCursor.WT;
				if (grouping.WQ(child))
				{
					this.S(graph, hiddenEdges, grouping, child);
				}
				childCursor.J();
			}
		}
		/// <summary>
		/// Returns null when grouping.SZ is false. Otherwise WZT fills the new set while TZ visits
		/// the group.
		/// </summary>
		private UIZ S(TZT grouping, VE group)
		{
			UIZ descendants;
			if (!grouping.SZ)
			{
				descendants = null;
			}
			else
			{
				descendants = new GUZ();
				grouping.TZ(group, new WZT(group, descendants));
			}
			return descendants;
		}
		/// <summary>
		/// Creates one edge between node and each member except node itself. fromNode true gives
		/// node→member, false gives member→node, and the original edge is passed along. Each new
		/// edge is recorded and flagged in createdMarks.
		/// </summary>
		private void S(TA members, VE node, OD createdEdges, MD createdMarks, bool fromNode, KIT factory, TD original)
		{
			JD cursor;
			cursor = members.AQ();
			while (cursor.L)
			{
				VE member;
				member = cursor.WT;
				if (member != node)
				{
					TD edge;
					if (fromNode)
					{
						edge = factory.NQ(node, member, original);
					}
					else
					{
						edge = factory.NQ(member, node, original);
					}
					createdEdges.F(edge);
					createdMarks.D(edge, true);
				}
				cursor.J();
			}
		}
		/// <summary>
		/// Returns a new CHZ only when CHZ.QT is false for the graph, and null otherwise.
		/// </summary>
		protected virtual CHZ XD(TWT graph)
		{
			if (!CHZ.QT(graph))
			{
				return new CHZ(graph);
			}
			return null;
		}
		/// <summary>
		/// Missing data from RD gives null rather than an empty wrapper.
		/// </summary>
		private UIT S(TWT graph)
		{
			UIT result;
			FD data;
			data = RD(graph);
			if (data == null)
			{
				result = null;
			}
			else
			{
				result = new UIT(data);
			}
			return result;
		}
		protected virtual FD RD(TWT graph)
		{
			return graph.WT(QZ);
		}
		protected virtual FD DD(TWT graph)
		{
			return graph.WT(HT);
		}
		protected virtual FD ED(TWT graph)
		{
			return graph.WT(CZ);
		}
		protected virtual FD AD(TWT graph)
		{
			return graph.WT(IZ);
		}
		/// <summary>
		/// Returns null for null data, and data unchanged if any of the three BHZ keys is absent.
		/// Otherwise the IIT mapper maps every item it yields and returns its own ia data.
		/// </summary>
		private FD S(TWT graph, FD data)
		{
			FD ids;
			FD parentIds;
			FD groupMarks;
			HIT.IIT mapper;
			JD cursor;
			if (data == null)
			{
				return null;
			}
			ids = graph.WT(BHZ.S);
			parentIds = graph.WT(BHZ.T);
			groupMarks = graph.WT(BHZ.Q);
			if (ids == null || parentIds == null || groupMarks == null)
			{
				return data;
			}
			mapper = new HIT.IIT(graph, data, groupMarks);
			mapper.S(graph, ids, parentIds);
			cursor = mapper.S();
			while (cursor.L)
			{
				mapper.S(cursor.WT, mapper.S(cursor.WT));
				cursor.J();
			}
			mapper.S(graph);
			return mapper.ia;
		}
		/// <summary>
		/// Swaps the BHZ.Q data for one backed by a fresh CHZ while the factory visits every node
		/// and each node's outgoing edges. The finally block restores the previous value, or
		/// removes the key if there was none, and calls helper.V() even if the factory throws.
		/// </summary>
		protected virtual void LD(TWT graph, KIT factory)
		{
			CHZ helper;
			FD previous;
			RM replacement;
			helper = new CHZ(graph);
			previous = graph.WT(BHZ.Q);
			replacement = new NZT(helper);
			graph.IZ(BHZ.Q, replacement);
			try
			{
				JD cursor;
				cursor = graph.CQ();
				while (cursor.L)
				{
					VE node;
					node = cursor.WT;
					factory.VT(node);
					for (TD edge = node.FT; edge != null; edge = edge.QT)
					{
						factory.JT(edge);
					}
					cursor.J();
				}
			}
			finally
			{
				if (previous != null)
				{
					graph.IZ(BHZ.Q, previous);
				}
				else
				{
					graph.UZ(BHZ.Q);
				}
				helper.V();
			}
		}
		protected virtual UTT JD()
		{
			UGQ strategy;
			strategy = new UGQ();
			strategy.S(W);
			return strategy;
		}
		protected virtual BIT VD(CIT layoutData)
		{
			return new DGT(layoutData);
		}
		internal virtual LZQ SE()
		{
			object value;
			sbyte orientation;
			// A missing or non-convertible value falls back to orientation 0.
			value = this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.layoutOrientation");
			if (value is IConvertible)
			{
				orientation = HUZ.W((IConvertible)value);
			}
			else
			{
				orientation = 0;
			}
			return new LZQ(orientation);
		}
		internal virtual FZQ TE(CIT layoutData, KIT factory)
		{
			FZQ result;
			result = new FZQ(layoutData, factory);
			result.S(W);
			return result;
		}
		internal virtual TZT QE(TWT graph, CIT layoutData, FD data)
		{
			TZT grouping;
			object distance;
			grouping = new TZT(graph, layoutData, data);
			distance = this.YD("GroupingSupport.minimumGroupDistance");
			if (distance is IConvertible)
			{
				grouping.QQ = HUZ.H((IConvertible)distance);
			}
			return grouping;
		}
		internal virtual NZQ ZE()
		{
			NZQ result;
			result = new NZQ();
			// The type test requires a boxed double; an int value for this key is ignored and the
			// default stays.
			if (this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.minimumNodeToEdgeLabelDist") is double)
			{
				double distance;
				distance = HUZ.H((IConvertible)this.YD("y.layout.hierarchic.incremental.HierarchicLayouter.minimumNodeToEdgeLabelDist"));
				result.S(distance);
			}
			return result;
		}
		internal virtual MTQ GE(BNT settings)
		{
			return new MTQ(settings);
		}
		internal virtual WGQ IE()
		{
			return new WGQ();
		}
		internal virtual RTQ UE(TWT graph)
		{
			RTQ result;
			bool keepConstraints;
			// Returns null when the graph has no CQQ.S data.
			if (graph.WT(CQQ.S) == null)
			{
				result = null;
			}
			else
			{
				// Only a boxed true matches; a string "true" or a missing value gives false.
				keepConstraints = true.Equals(this.YD("HierarchicLayouter.keepInterGroupConstraints"));
				result = new QQQ(keepConstraints);
			}
			return result;
		}
		internal virtual HSQ HE(FZQ drawer, TZT grouping)
		{
			OSQ result;
			result = new OSQ(drawer, grouping);
			result.S(W);
			return result;
		}
		protected virtual JL WE()
		{
			return new DTT(new RST());
		}
		internal virtual WTQ NE()
		{
			return new WTQ();
		}
		internal virtual YTQ OE()
		{
			return new YTQ();
		}
		protected virtual FIT KE()
		{
			return new PGT();
		}
		/// <summary>
		/// Lets the optional constraints act first, then adds port hints for every edge whose end
		/// nodes lie in different layers. Strong variants are used when the side's data has M set,
		/// and weak ones otherwise.
		/// </summary>
		private static void T(QTT constraints, TWT graph, BIT layers, CIT layoutData, KIT factory)
		{
			VFT strongSouth;
			VFT strongNorth;
			VFT weakSouth;
			VFT weakNorth;
			KD cursor;
			if (constraints != null)
			{
				constraints.GT(graph, layers, layoutData, factory);
			}
			strongSouth = VFT.IT((WOT)2, true);
			strongNorth = VFT.IT((WOT)1, true);
			weakSouth = VFT.IT((WOT)2, false);
			weakNorth = VFT.IT((WOT)1, false);
			cursor = graph.BQ();
			while (cursor.L)
			{
				TD edge;
				OIT edgeData;
				NIT sourceData;
				NIT targetData;
				int span;
				edge = cursor.IT;
				edgeData = layoutData.Q(edge);
				sourceData = layoutData.Z(edge.L);
				targetData = layoutData.Z(edge.J);
				// With the source in layer 2 and the target in layer 5 the span is 3. The source
				// then gets a south hint and the target a north hint; a negative span swaps them.
				span = targetData.F - sourceData.F;
				if (span != 0)
				{
					WQT portHints;
					portHints = edgeData.O;
					// The source side is skipped for non-default node types and for nodes flagged
					// in JFT.S data. It is also skipped when R is set while constraints exist,
					// when the port hints set R, or when P exists with V false.
					if (sourceData.QT == default(CQT) && !HIT.S(edge.L))
					{
						if (edgeData.R == null || constraints == null)
						{
							if (portHints == null || !portHints.R)
							{
								if (edgeData.P == null || edgeData.P.V)
								{
									if (edgeData.P != null && edgeData.P.M)
									{
										factory.YQ(edge, true, span > 0 ? strongSouth : strongNorth);
									}
									else
									{
										factory.YQ(edge, true, span > 0 ? weakSouth : weakNorth);
									}
								}
							}
						}
					}
					if (targetData.QT == default(CQT))
					{
						if (edgeData.J == null || constraints == null)
						{
							if (!HIT.S(edge.J))
							{
								if (portHints == null || !portHints.D)
								{
									if (edgeData.L == null || edgeData.L.V)
									{
										if (edgeData.L != null && edgeData.L.M)
										{
											factory.YQ(edge, false, span > 0 ? strongNorth : strongSouth);
										}
										else
										{
											factory.YQ(edge, false, span > 0 ? weakNorth : weakSouth);
										}
									}
								}
							}
						}
					}
				}
				cursor.J();
			}
		}
		/// <summary>
		/// True only when the node's R has JFT.S data and that data holds a non-null value for the
		/// node.
		/// </summary>
		private static bool S(VE node)
		{
			FD data;
			data = node.R.WT(JFT.S);
			return data != null && data.K(node) != null;
		}
		private void S(QTT constraints, TWT graph, BIT layers, CIT layoutData, KIT factory)
		{
			if (constraints != null)
			{
				constraints.IT(graph, layers, layoutData, factory);
			}
		}
		/// <summary>
		/// Marks nodes in four passes over all layers. Each pass sees the marks of earlier ones, so
		/// the order matters. It then hides every edge touching a marked node, hides the marked
		/// nodes and removes their layer cells, and finally hides any still-visible created edge.
		/// Hidden edges go to Z and hidden nodes to T.
		/// </summary>
		private HIT.EGT S(TWT graph, BIT layers, CIT layoutData, FD createdMarks, TZT grouping)
		{
			HIT.EGT hidden;
			ZE marks;
			KD edgeCursor;
			KD createdCursor;
			hidden = new HIT.EGT();
			marks = graph.VQ();
			for (int layerIndex = 0; layerIndex < layers.H(); layerIndex++)
			{
				for (IE cell = layers.G(layerIndex).K.UT; cell != null; cell = cell.Z())
				{
					VE node;
					NIT nodeData;
					node = (VE)cell.I;
					nodeData = layoutData.Z(node);
					// The first pass marks each ordinary node (QT default) whose U.H is default or
					// KQT.Q.
					if (nodeData.QT == default(CQT) && (nodeData.U.H == default(KQT) || nodeData.U.H == KQT.Q))
					{
						marks.D(node, true);
					}
				}
			}
			for (int layerIndex = 0; layerIndex < layers.H(); layerIndex++)
			{
				for (IE cell = layers.G(layerIndex).K.UT; cell != null; cell = cell.Z())
				{
					VE node;
					node = (VE)cell.I;
					if (HIT.T(node, layoutData.Z(node), layoutData, createdMarks, marks))
					{
						marks.D(node, true);
					}
				}
			}
			for (int layerIndex = 0; layerIndex < layers.H(); layerIndex++)
			{
				for (IE cell = layers.G(layerIndex).K.UT; cell != null; cell = cell.Z())
				{
					VE node;
					node = (VE)cell.I;
					if (HIT.Q(node, layoutData.Z(node), layoutData, createdMarks, marks))
					{
						marks.D(node, true);
					}
				}
			}
			for (int layerIndex = 0; layerIndex < layers.H(); layerIndex++)
			{
				for (IE cell = layers.G(layerIndex).K.UT; cell != null; cell = cell.Z())
				{
					VE node;
					node = (VE)cell.I;
					if (HIT.S(node, layoutData.Z(node), layoutData, createdMarks, marks))
					{
						marks.D(node, true);
					}
				}
			}
			grouping.IQ(layers, marks);
			edgeCursor = graph.BQ();
			while (edgeCursor.L)
			{
				TD edge;
				edge = edgeCursor.IT;
				if (marks.F(edge.L) || marks.F(edge.J))
				{
					graph.ET(edge);
					hidden.Z.F(edge);
				}
				edgeCursor.J();
			}
			for (int layerIndex = 0; layerIndex < layers.H(); layerIndex++)
			{
				UD layerNodes;
				IE cell;
				layerNodes = layers.G(layerIndex).K;
				cell = layerNodes.UT;
				while (cell != null)
				{
					VE node;
					node = (VE)cell.I;
					if (marks.F(node))
					{
						for (TD inEdge = node.CT; inEdge != null; inEdge = inEdge.ZT)
						{
							graph.ET(inEdge);
							hidden.Z.F(inEdge);
						}
						for (TD outEdge = node.FT; outEdge != null; outEdge = outEdge.QT)
						{
							graph.ET(outEdge);
							hidden.Z.F(outEdge);
						}
						graph.ET(node);
						layerNodes.YT(cell);
						hidden.T.F(node);
					}
					cell = cell.Z();
				}
			}
			createdCursor = graph.BQ();
			while (createdCursor.L)
			{
				TD edge;
				edge = createdCursor.IT;
				if (createdMarks.K(edge) != null)
				{
					graph.ET(edge);
					hidden.Z.F(edge);
				}
				createdCursor.J();
			}
			grouping.QT(layers);
			// The temporary mark map is handed back to the graph through TZ once hiding is done.
			graph.TZ(marks);
			return hidden;
		}
		/// <summary>
		/// For type U nodes, looks at incoming edges, and for type H at outgoing ones. The node
		/// qualifies if already marked, or if every such edge is covered and there is at least one.
		/// An edge is covered by a marked far end, by a marked end of its original edge, by the
		/// original's far node recursively qualifying, or by the original being a created edge. No
		/// edges gives false, as does any other type.
		/// </summary>
		private static bool Q(VE node, NIT nodeData, CIT layoutData, FD createdMarks, ZE marks)
		{
			bool result;
			if (nodeData.QT == CQT.U)
			{
				if (marks.F(node))
				{
					return true;
				}
				result = false;
				for (TD edge = node.CT; edge != null; edge = edge.ZT)
				{
					bool covered;
					covered = marks.F(edge.L);
					if (!covered)
					{
						TD original;
						original = layoutData.Q(edge).K;
						covered = marks.F(original.J) || HIT.Q(original.L, layoutData.Z(original.L), layoutData, createdMarks, marks) || createdMarks.K(original) != null;
					}
					if (!covered)
					{
						return false;
					}
					result = true;
				}
				return result;
			}
			if (nodeData.QT == CQT.H)
			{
				if (marks.F(node))
				{
					return true;
				}
				result = false;
				for (TD edge = node.FT; edge != null; edge = edge.QT)
				{
					bool covered;
					covered = marks.F(edge.J);
					if (!covered)
					{
						TD original;
						original = layoutData.Q(edge).K;
						covered = marks.F(original.L) || HIT.Q(original.J, layoutData.Z(original.J), layoutData, createdMarks, marks) || createdMarks.K(original) != null;
					}
					if (!covered)
					{
						return false;
					}
					result = true;
				}
				return result;
			}
			return false;
		}
		/// <summary>
		/// Applies only to type W or O nodes. Such a node qualifies if its K node or either end of
		/// its edge O is marked, if that edge was created, or if the edge's K edge was created.
		/// </summary>
		private static bool T(VE node, NIT nodeData, CIT layoutData, FD createdMarks, ZE marks)
		{
			TD edge;
			OIT edgeData;
			if (nodeData.QT != CQT.W && nodeData.QT != CQT.O)
			{
				return false;
			}
			edge = nodeData.O;
			if (marks.F(nodeData.K) || marks.F(edge.L) || marks.F(edge.J))
			{
				return true;
			}
			if (createdMarks.K(edge) != null)
			{
				return true;
			}
			edgeData = layoutData.Q(edge);
			return edgeData != null && edgeData.K != null && createdMarks.K(edgeData.K) != null;
		}
	}
}
