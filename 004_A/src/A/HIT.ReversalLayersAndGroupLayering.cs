/*
 * Lays out graphs with nested groups in layers. It turns edges that point from a higher to a lower
 * layer, and can later turn back edges whose data flag is set. A layer list keeps each layer's
 * stored index and renumbers lazily. LGT layers each group level on its own, then splices each
 * group's sublayers into its parent's layer list. GIT adds layer constraints for edges that leave
 * groups, runs a compactor and rebuilds the layer list. Node and edge orders are recorded first
 * and handed back afterwards.
 */
using System;

namespace A
{
	public partial class HIT : XM
	{
		internal sealed partial class PGT : FIT
		{
			/// <summary>
			/// Reads each endpoint's layer index F from T.Z and hands the edge to T when its source
			/// lies in a higher layer than its target. For example, source layer 3 and target layer
			/// 1 turns the edge; edges within one layer are left alone.
			/// </summary>
			public void S(TWT S, CIT T)
			{
				KD cursor = S.BQ();
				while (cursor.L)
				{
					TD edge = cursor.IT;
					int sourceLayer = T.Z(edge.L).F;
					int targetLayer = T.Z(edge.J).F;
					if (sourceLayer > targetLayer)
					{
						this.T(S, T, edge);
					}
					cursor.J();
				}
			}

			/// <summary>
			/// Swaps the layout's endpoints W and O and reverses the control points by swapping
			/// pairs from both ends inward. With points p0,p1,p2, only p0 and p2 trade places and
			/// p1 stays. An empty or single-point path skips the loop.
			/// </summary>
			public void T(TWT S, CIT T, TD Q)
			{
				EWT layout = S.CZ(Q);
				AB sourcePoint = layout.W;
				AB targetPoint = layout.O;
				layout.W = targetPoint;
				layout.O = sourcePoint;
				if (layout.Z() > 0)
				{
					for (int low = 0, high = layout.Z() - 1; low < high; low++, high--)
					{
						AB lowPoint = layout.G(low);
						AB highPoint = layout.G(high);
						layout.I(low, highPoint.S, highPoint.T);
						layout.I(high, lowPoint.S, lowPoint.T);
					}
				}
				S.DT(Q);
				CZT edgeData = (CZT)T.Q(Q);
				// Passes the negated TT flag to H, so the edge data records the turn and Q can
				// find the edge again.
				edgeData.H(!edgeData.TT);
			}

			/// <summary>
			/// Turns back every edge whose data reports TT, using the same T method that made the
			/// reversal.
			/// </summary>
			public void Q(TWT S, CIT T)
			{
				KD cursor = S.BQ();
				while (cursor.L)
				{
					TD edge = cursor.IT;
					if (T.Q(edge).TT)
					{
						this.T(S, T, edge);
					}
					cursor.J();
				}
			}
		}

		/// <summary>
		/// Adapts a node map S and an edge map T to CIT, casting stored values to the NIT and OIT
		/// data types.
		/// </summary>
		internal sealed class XGT : CIT
		{
			internal ZE S;

			internal MD T;

			public XGT(ZE S, MD T)
			{
				this.S = S;
				this.T = T;
			}

			public OIT Q(TD S)
			{
				return (OIT)this.T.K(S);
			}

			public NIT Z(VE S)
			{
				return (NIT)this.S.K(S);
			}
		}

		/// <summary>
		/// Keeps layers in hw. The flag Q marks the RGT stored indices as stale after an insert or
		/// removal that shifts later layers.
		/// </summary>
		internal sealed class DGT : BIT
		{
			internal readonly HD hw;

			internal readonly CIT T;

			internal bool Q;

			internal DGT(CIT S)
			{
				this.hw = new GET();
				this.T = S;
			}

			/// <summary>
			/// Creates an empty layer list that shares this one's CIT, used for the sublayers of
			/// groups.
			/// </summary>
			public BIT Z()
			{
				return new DGT(this.T);
			}

			public MIT G(int S)
			{
				return (MIT)this.hw.GQ(S);
			}

			/// <summary>
			/// An index below Count inserts and shifts later layers, so their indices go stale.
			/// With 3 layers, inserting at 1 leaves the old layers 1 and 2 at positions 2 and 3,
			/// still storing 1 and 2 until S runs. An index equal to Count appends with nothing
			/// stale. Larger indices throw.
			/// </summary>
			public MIT I(FQT S, int T)
			{
				if (this.hw.Count > T)
				{
					RGT insertedLayer = new RGT(this, (sbyte)S, T);
					this.hw.F(T, insertedLayer);
					this.Q = true;
					return insertedLayer;
				}
				if (this.hw.Count == T)
				{
					MIT appendedLayer = new RGT(this, (sbyte)S, T);
					this.hw.F(appendedLayer);
					return appendedLayer;
				}
				throw new IndexOutOfRangeException();
			}

			/// <summary>
			/// Removing the last layer shifts nothing, so only earlier removals mark indices stale.
			/// The removed layer's index becomes -1, so its own U call throws from then on.
			/// </summary>
			public void U(int S)
			{
				if (S < this.hw.Count - 1)
				{
					this.Q = true;
				}
				RGT removedLayer = (RGT)this.hw.ZQ(S);
				removedLayer.T = -1;
			}

			public int H()
			{
				return this.hw.Count;
			}

			/// <summary>
			/// Rewrites every stored index from the list position, once per batch of changes.
			/// </summary>
			internal void S()
			{
				if (this.Q)
				{
					for (int index = 0; index < this.hw.Count; index++)
					{
						RGT layer = (RGT)this.hw.GQ(index);
						layer.T = index;
					}
					this.Q = false;
				}
			}

			/// <summary>
			/// Holds one layer's nodes Q, edges G, type Z (exposed as FQT through F), stored index
			/// T and its owning list I.
			/// </summary>
			internal sealed class RGT : MIT
			{
				internal QL S;

				internal int T;

				internal TA Q;

				internal sbyte Z;

				internal OD G;

				private readonly DGT I;

				public RGT(DGT S, sbyte T, int Q)
				{
					this.I = S;
					this.S = null;
					this.Q = new TA();
					this.G = new OD();
					this.T = Q;
					this.Z = T;
				}

				/// <summary>
				/// Removes the layer through its owner at the current index O. A layer that was
				/// already removed has T of -1 and throws instead.
				/// </summary>
				public void U()
				{
					if (this.T < 0)
					{
						throw new InvalidOperationException();
					}
					this.I.U(this.O);
				}

				public QL H
				{
					get
					{
						return this.S;
					}
					set
					{
						this.S = value;
					}
				}

				/// <summary>
				/// Sets the node's layer to this one and its position to the count before
				/// appending. Nodes added in turn get positions 0, 1, 2.
				/// </summary>
				public void W(VE S)
				{
					FZT nodeData = (FZT)this.I.T.Z(S);
					nodeData.S(this);
					nodeData.T(this.Q.Count);
					this.Q.F(S);
				}

				public int O
				{
					get
					{
						// Renumbers the owner first, so a stale index is never returned.
						if (this.I.Q)
						{
							this.I.S();
						}
						return this.T;
					}
				}

				public TA K
				{
					get
					{
						return this.Q;
					}
				}

				public FQT F
				{
					get
					{
						return (FQT)this.Z;
					}
				}

				/// <summary>
				/// Writes the new order into the existing cells in place and renumbers positions
				/// from 0. The counts must match because both lists are walked together.
				/// </summary>
				public void M(UD S)
				{
					if (S.Count != this.Q.Count)
					{
						throw new ArgumentException();
					}
					IE sourceCell = S.UT;
					IE targetCell = this.Q.UT;
					int index = 0;
					while (sourceCell != null)
					{
						VE node = (VE)sourceCell.I;
						targetCell.I = node;
						FZT nodeData = (FZT)this.I.T.Z(node);
						nodeData.T(index);
						index++;
						sourceCell = sourceCell.Z();
						targetCell = targetCell.Z();
					}
				}

				/// <summary>
				/// Drops the given node and renumbers only the kept nodes. Removing b from a,b,c
				/// gives a position 0 and c position 1.
				/// </summary>
				public void U(VE S)
				{
					int index = 0;
					IE cell = this.Q.UT;
					while (cell != null)
					{
						VE node = (VE)cell.I;
						if (node == S)
						{
							this.Q.YT(cell);
						}
						else
						{
							FZT nodeData = (FZT)this.I.T.Z(node);
							nodeData.T(index);
							index++;
						}
						cell = cell.Z();
					}
				}

				public UD P
				{
					get
					{
						return this.G;
					}
				}

				public void R(TD S)
				{
					this.G.F(S);
				}
			}
		}

		/// <summary>
		/// Bundles four HD lists, each built with GET(120). O.T fills them and O.S consumes them
		/// during group layering.
		/// </summary>
		internal sealed class EGT
		{
			internal readonly HD S;

			internal readonly HD T;

			internal readonly HD Q;

			internal readonly HD Z;

			public EGT()
			{
				this.S = new GET(120);
				this.T = new GET(120);
				this.Q = new GET(120);
				this.Z = new GET(120);
			}
		}

		/// <summary>
		/// Wraps the layerer hx so that each group level is layered on its own, then the results
		/// are merged into one layer list.
		/// </summary>
		private class LGT : JL
		{
			private JL hx;

			private ATT T;

			private JL Q;

			private FD Z;

			private ZE G;

			private GIZ I;

			private GIZ U;

			private bool W;

			private readonly HIT O;

			public LGT(HIT S, JL T, JL Q, FD Z, ZE G, bool I)
			{
				O = S;
				this.hx = T;
				this.Q = Q;
				this.Z = Z;
				this.G = G;
				W = I;
			}

			public virtual void KB(TWT S, BIT T, CIT Q)
			{
				FD dataProvider = S.WT(HIT.F);
				if (dataProvider == null)
				{
					// Without grouping data, the whole graph goes to O.S in one step with no
					// grouping.
					O.S(S, Z, hx, T, Q, this.Q, G, (TZT)null, (KIT)null);
					return;
				}
				TZT grouping = (TZT)dataProvider.K(S);
				grouping.V();
				// V and J bracket use of the grouping. Every path that calls V reaches J.
				if (!grouping.SZ || CHZ.QT(S))
				{
					grouping.J();
					O.S(S, Z, hx, T, Q, this.Q, G, grouping, (KIT)null);
					return;
				}
				CHZ hierarchy = new CHZ(S);
				this.T = new LTT((NQT)O.I());
				FD parentProvider = new AGT(hierarchy);
				TKZ traversal = new TKZ(S, parentProvider);
				OD helperEdges = new OD();
				// For each edge where R is false, adds a helper edge between the nodes J gives for
				// both endpoints relative to their nearest common ancestor. These helper edges are
				// removed again after layering.
				if (W)
				{
					CHZ edgeHierarchy = new CHZ(S);
					try
					{
						HD sourcePath = new GET();
						HD targetPath = new GET();
						// Iterates over a copy of the edges, so edges added by BT during the loop
						// are not visited.
						KD edgeCursor = new OD(S.BQ()).PQ();
						while (edgeCursor.L)
						{
							TD edge = edgeCursor.IT;
							if (!edgeHierarchy.R(edge))
							{
								sourcePath.Clear();
								targetPath.Clear();
								VE source = edge.L;
								VE target = edge.J;
								for (VE parent = edgeHierarchy.W(source); parent != edgeHierarchy.O; parent = edgeHierarchy.W(parent))
								{
									sourcePath.F(parent);
								}
								for (VE parent = edgeHierarchy.W(target); parent != edgeHierarchy.O; parent = edgeHierarchy.W(parent))
								{
									targetPath.F(parent);
								}
								int common = 0;
								// Walks both ancestor paths while they match. Because the paths
								// are built from the node upward, the comparison starts at their
								// top ends. With no shared group, the root
								// O is used as the common ancestor.
								while (common < sourcePath.Count && common < targetPath.Count && sourcePath.GQ(sourcePath.Count - 1 - common) == targetPath.GQ(targetPath.Count - 1 - common))
								{
									common++;
								}
								// With sourcePath g1,g2,top and targetPath g3,g2,top, the match
								// covers top and g2, so common is 2 and sourcePath.GQ(1) = g2 is
								// the ancestor.
								VE commonAncestor = common > 0 ? (VE)sourcePath.GQ(sourcePath.Count - common) : edgeHierarchy.O;
								VE sourceRepresentative = edgeHierarchy.J(source, commonAncestor);
								VE targetRepresentative = edgeHierarchy.J(target, commonAncestor);
								helperEdges.F(S.BT(sourceRepresentative, targetRepresentative));
							}
							edgeCursor.J();
						}
					}
					finally
					{
						edgeHierarchy.V();
					}
				}
				// Starts recursion at the root, shown as a null group, writing into the caller's
				// layer list T.
				this.S(S, null, T, hierarchy, traversal, Q);
				for (KD cursor = helperEdges.PQ(); cursor.L; cursor.J())
				{
					S.YT(cursor.IT);
				}
				hierarchy.V();
				grouping.J();
			}

			/// <summary>
			/// Layers the children of group T as one graph. Edges of inner nodes are first bent
			/// onto their top-level group. Then each group in a resulting layer is expanded by
			/// recursion into sublayers that replace that layer.
			/// </summary>
			private void S(TWT S, VE T, BIT Q, CHZ Z, TKZ G, CIT I)
			{
				this.S(S, Z, Z.K(T));
				G.K(T);
				LZQ backup = O.SE();
				backup.S(S);
				EGT edgeLists = O.T(S, this.Z);
				hx.KB(S, Q, I);
				O.T(S, Q);
				if (Z.M(T))
				{
					O.S(this.Q, S, Q, I, edgeLists, (CD)this.G, Z, T);
				}
				else
				{
					O.S(this.Q, S, Q, I, edgeLists, (CD)this.G, (ZE)null);
				}
				backup.T(S);
				G.J();
				this.S(S);
				int layerIndex = 0;
				while (layerIndex < Q.H())
				{
					MIT layer = Q.G(layerIndex);
					TA layerNodes = layer.K;
					BIT subLayers = Q.Z();
					TA plainNodes = new TA();
					bool expanded = false;
					for (JD nodeCursor = layerNodes.AQ(); nodeCursor.L; nodeCursor.J())
					{
						VE node = nodeCursor.WT;
						if (Z.M(node))
						{
							BIT groupLayers = Q.Z();
							this.S(S, node, groupLayers, Z, G, I);
							if (groupLayers.H() > 0)
							{
								this.T.T(S, I, groupLayers, subLayers);
								expanded = true;
							}
							else
							{
								plainNodes.F(node);
							}
						}
						else
						{
							plainNodes.F(node);
						}
					}
					if (!expanded)
					{
						// Layers without an expanded group keep their single slot.
						layerIndex++;
						continue;
					}
					int subLayerCount = subLayers.H();
					int targetLayer = 0;
					sbyte alignment = (sbyte)O.I();
					// Alignment value 18 puts plain nodes in the first sublayer, 34 in the last
					// and 66 in the middle. With 5 sublayers, 66 gives index 2. Other values use
					// 0.
					if (alignment == 18)
					{
						targetLayer = 0;
					}
					else if (alignment == 34)
					{
						targetLayer = subLayerCount - 1;
					}
					else if (alignment == 66)
					{
						targetLayer = subLayerCount / 2;
					}
					for (JD plainCursor = plainNodes.AQ(); plainCursor.L; plainCursor.J())
					{
						subLayers.G(targetLayer).W(plainCursor.WT);
					}
					for (int offset = 0; offset < subLayerCount; offset++)
					{
						MIT subLayer = subLayers.G(offset);
						MIT newLayer = Q.I(subLayer.F, layerIndex + offset);
						for (JD memberCursor = subLayer.K.AQ(); memberCursor.L; memberCursor.J())
						{
							newLayer.W(memberCursor.WT);
						}
					}
					// With the layer at index 2 and 3 sublayers, those land at 2, 3 and 4 and push
					// the old layer to 5. The index advances to 5, the old layer is removed there,
					// and the former layer 3 is handled next.
					layerIndex += subLayerCount;
					Q.U(layerIndex);
				}
			}

			/// <summary>
			/// For each group in Q, collects all its descendants. Edges entering a descendant from
			/// another node get the group as target, with the old target saved in I. Edges leaving
			/// a descendant get the group as source, with the old source saved in U.
			/// </summary>
			private void S(TWT S, CHZ T, TA Q)
			{
				I = new QUZ();
				U = new QUZ();
				for (JD nodeCursor = Q.AQ(); nodeCursor.L; nodeCursor.J())
				{
					VE node = nodeCursor.WT;
					if (T.M(node))
					{
						TA descendants = new TA();
						this.S(T, node, descendants);
						OD outEdges = new OD();
						OD inEdges = new OD();
						for (JD descendantCursor = descendants.AQ(); descendantCursor.L; descendantCursor.J())
						{
							VE descendant = descendantCursor.WT;
							inEdges.M((UB)descendant.PT());
							outEdges.M((UB)descendant.XT());
						}
						for (KD edgeCursor = inEdges.PQ(); edgeCursor.L; edgeCursor.J())
						{
							TD edge = edgeCursor.IT;
							if (edge.L != node)
							{
								I.M(edge, edge.J);
								S.RT(edge, edge.L, node);
							}
						}
						for (KD edgeCursor = outEdges.PQ(); edgeCursor.L; edgeCursor.J())
						{
							TD edge = edgeCursor.IT;
							if (edge.J != node)
							{
								U.M(edge, edge.L);
								S.RT(edge, node, edge.J);
							}
						}
					}
				}
			}

			/// <summary>
			/// Collects the descendants depth-first, adding each child before that child's own
			/// children.
			/// </summary>
			private void S(CHZ S, VE T, TA Q)
			{
				TA children = S.K(T);
				for (JD childCursor = children.AQ(); childCursor.L; childCursor.J())
				{
					VE child = childCursor.WT;
					Q.F(child);
					if (S.M(child))
					{
						this.S(S, child, Q);
					}
				}
			}

			/// <summary>
			/// Puts saved sources back first and saved targets second, so each end is restored
			/// independently, iterating over a copy of the edge list.
			/// </summary>
			private void S(TWT S)
			{
				OD edges = new OD(S.BQ());
				for (KD edgeCursor = edges.PQ(); edgeCursor.L; edgeCursor.J())
				{
					TD edge = edgeCursor.IT;
					VE originalSource = (VE)U.F(edge);
					if (originalSource != null)
					{
						S.RT(edge, originalSource, edge.J);
					}
				}
				for (KD edgeCursor = edges.PQ(); edgeCursor.L; edgeCursor.J())
				{
					TD edge = edgeCursor.IT;
					VE originalTarget = (VE)I.F(edge);
					if (originalTarget != null)
					{
						S.RT(edge, edge.L, originalTarget);
					}
				}
			}

			/// <summary>
			/// Maps a node to its parent through CHZ.W and a null key to null.
			/// </summary>
			private sealed class AGT : RM
			{
				private readonly CHZ G;

				public AGT(CHZ S)
				{
					this.G = S;
				}

				public override object K(object S)
				{
					if (S == null)
					{
						return null;
					}
					return G.W((VE)S);
				}
			}
		}

		private partial class GIT
		{
			private FD hy;

			internal FD T;

			public GIT()
			{
			}

			/// <summary>
			/// Runs only for graphs whose grouping data reports SZ and where CHZ.QT is false. It
			/// records node and edge order, builds constraints, compacts layers, then rebuilds T
			/// from the result.
			/// </summary>
			public virtual void S(TWT S, BIT T, CIT Q)
			{
				FD dataProvider = S.WT(HIT.F);
				if (dataProvider == null)
				{
					return;
				}
				this.T = new JGT();
				TZT grouping = (TZT)dataProvider.K(S);
				grouping.V();
				if (!grouping.SZ || CHZ.QT(S))
				{
					grouping.J();
					return;
				}
				this.hy = S.WT("y.layout.hierarchic.incremental.LayerCompactor.KEEP_LAYERS_DPKEY");
				ZE groupFirstMap = S.VQ();
				ZE groupLastMap = S.VQ();
				ZE nodeOrderMap = S.VQ();
				MD outEdgeOrderMap = S.SZ();
				MD inEdgeOrderMap = S.SZ();
				TA[] layerNodes = new TA[T.H()];
				for (int layerIndex = 0; layerIndex < T.H(); layerIndex++)
				{
					TA nodes = T.G(layerIndex).K;
					layerNodes[layerIndex] = nodes;
					for (JD nodeCursor = nodes.AQ(); nodeCursor.L; nodeCursor.J())
					{
						VE node = nodeCursor.WT;
						// Saves each node's D and each edge's position in its node's out- and
						// in-lists, before nodes and edges are inserted or removed.
						nodeOrderMap.J(node, node.D);
						int edgeIndex = 0;
						for (TD edge = node.FT; edge != null; edge = edge.QT)
						{
							outEdgeOrderMap.J(edge, edgeIndex);
							edgeIndex++;
						}
						edgeIndex = 0;
						for (TD edge = node.CT; edge != null; edge = edge.ZT)
						{
							inEdgeOrderMap.J(edge, edgeIndex);
							edgeIndex++;
						}
					}
				}
				BJ compactor = new BJ();
				BJ.KJ constraints = BJ.AKT(S);
				TA insertedNodes = new TA();
				ZE helperMap = S.VQ();
				FD originalProvider = S.WT(BHZ.S);
				FD wrappedProvider = new VGT(originalProvider);
				// The wrapped provider is registered under BHZ.S only while constraints are built
				// and is replaced by the original afterwards.
				S.IZ(BHZ.S, wrappedProvider);
				this.S(S, constraints, Q, (VE)null, groupFirstMap, groupLastMap, insertedNodes, helperMap);
				this.S(S, constraints, Q);
				this.S(S, groupFirstMap, groupLastMap, Q, constraints, helperMap);
				VE[] dummyNodes = this.S(S, groupFirstMap, groupLastMap, constraints);
				this.S(S, groupFirstMap, groupLastMap, constraints, Q, T.H());
				S.IZ(BHZ.S, originalProvider);
				grouping.J();
				ZE layerMap = S.VQ();
				OD reversedEdges = new OD();
				compactor.IM = true;
				FD previousProvider = S.WT(ZKT.S);
				// JGT is installed under ZKT.S only for GB. The finally block removes it and puts
				// back any previous provider, even if GB throws.
				S.IZ(ZKT.S, this.T);
				int layerCount;
				try
				{
					layerCount = compactor.GB(S, layerMap, reversedEdges);
				}
				finally
				{
					S.UZ(ZKT.S);
					if (previousProvider != null)
					{
						S.IZ(ZKT.S, previousProvider);
					}
				}
				for (KD edgeCursor = reversedEdges.PQ(); edgeCursor.L; edgeCursor.J())
				{
					S.DT(edgeCursor.IT);
				}
				// Helper nodes and dummy nodes are deleted before normalization, so only the nodes
				// from the original layers get a layer.
				for (JD nodeCursor = insertedNodes.AQ(); nodeCursor.L; nodeCursor.J())
				{
					S.MT(nodeCursor.WT);
				}
				if (dummyNodes != null)
				{
					for (int index = 0; index < dummyNodes.Length; index++)
					{
						S.MT(dummyNodes[index]);
					}
				}
				ZE normalizedLayers = S.VQ();
				layerCount = new VJ().HM(S, layerMap, normalizedLayers);
				int oldLayerCount = T.H();
				// Removing index 0 once per old layer empties the list, because later layers shift
				// down after each removal.
				for (int index = 0; index < oldLayerCount; index++)
				{
					T.U(0);
				}
				for (int index = 0; index < layerCount; index++)
				{
					T.I(FQT.S, 0);
				}
				for (int index = 0; index < layerNodes.Length; index++)
				{
					TA nodes = layerNodes[index];
					for (JD nodeCursor = nodes.AQ(); nodeCursor.L; nodeCursor.J())
					{
						VE node = nodeCursor.WT;
						// Places only nodes recorded in layerNodes, keeping their relative order
						// within each old layer.
						int newLayerIndex = normalizedLayers.P(node);
						MIT layer = T.G(newLayerIndex);
						layer.W(node);
					}
				}
				constraints.Z();
				S.TZ(layerMap);
				S.TZ(normalizedLayers);
				S.TZ(helperMap);
				S.XQ(new SIT(nodeOrderMap));
				for (JD nodeCursor = S.CQ(); nodeCursor.L; nodeCursor.J())
				{
					VE node = nodeCursor.WT;
					node.SQ(new TIT(outEdgeOrderMap));
					node.VT(new QIT(inEdgeOrderMap));
				}
				S.TZ(nodeOrderMap);
				S.QZ(outEdgeOrderMap);
				S.QZ(inEdgeOrderMap);
				S.TZ(groupLastMap);
				S.TZ(groupFirstMap);
			}

			/// <summary>
			/// For each edge of a group with both boundary nodes mapped, where the common ancestor
			/// is neither endpoint, orders the group against the opposite node. If group layers 2–4
			/// lie above an opposite at 6, then G(last, opposite, 1) is added. If they overlap with
			/// an opposite group at 3–5, then 2&lt;3 and 4&lt;5 each add a G constraint with 0.
			/// </summary>
			protected virtual void S(TWT S, ZE T, ZE Q, CIT Z, BJ.KJ G, ZE I)
			{
				CHZ hierarchy = new CHZ(S);
				MD handled = S.SZ();
				for (JD nodeCursor = S.CQ(); nodeCursor.L; nodeCursor.J())
				{
					VE node = nodeCursor.WT;
					if (!hierarchy.M(node))
					{
						continue;
					}
					VE firstNode = (VE)T.K(node);
					VE lastNode = (VE)Q.K(node);
					if (firstNode == null || lastNode == null)
					{
						continue;
					}
					int firstLayer = I.P(firstNode);
					int lastLayer = I.P(lastNode);
					OD edges = new OD(node.YT());
					for (KD edgeCursor = edges.PQ(); edgeCursor.L; edgeCursor.J())
					{
						TD edge = edgeCursor.IT;
						// The handled map makes sure an edge between two groups is constrained
						// only once.
						if (handled.F(edge))
						{
							continue;
						}
						VE opposite = edge.V(node);
						VE ancestor = HIT.GIT.S(node, opposite, hierarchy);
						if (ancestor != node && ancestor != opposite
							&& !(this.S(hierarchy.W(node), (zaldaNia.jalsaTro.Algorithms.Graph)S, hierarchy)
								&& this.S(hierarchy.W(opposite), (zaldaNia.jalsaTro.Algorithms.Graph)S, hierarchy)))
						{
							VE oppositeFirst = opposite;
							VE oppositeLast = opposite;
							int oppositeFirstLayer;
							int oppositeLastLayer;
							if (hierarchy.M(opposite))
							{
								VE mapped = (VE)T.K(opposite);
								if (mapped != null)
								{
									oppositeFirst = mapped;
									oppositeFirstLayer = I.P(oppositeFirst);
								}
								else
								{
									oppositeFirstLayer = Z.Z(opposite).F;
								}
								mapped = (VE)Q.K(opposite);
								if (mapped != null)
								{
									oppositeLast = mapped;
									oppositeLastLayer = I.P(oppositeLast);
								}
								else
								{
									oppositeLastLayer = Z.Z(opposite).F;
								}
							}
							else
							{
								oppositeFirstLayer = Z.Z(oppositeFirst).F;
								oppositeLastLayer = Z.Z(oppositeLast).F;
							}
							if (lastLayer < oppositeFirstLayer)
							{
								G.G(this.T.K(lastNode), this.T.K(oppositeFirst), 1);
							}
							else if (oppositeLastLayer < firstLayer)
							{
								G.G(this.T.K(oppositeLast), this.T.K(firstNode), 1);
							}
							else
							{
								if (firstLayer < oppositeFirstLayer)
								{
									G.G(this.T.K(firstNode), this.T.K(oppositeFirst), 0);
								}
								else if (firstLayer > oppositeFirstLayer)
								{
									G.I(this.T.K(firstNode), this.T.K(oppositeFirst), 0);
								}
								if (lastLayer < oppositeLastLayer)
								{
									G.G(this.T.K(lastNode), this.T.K(oppositeLast), 0);
								}
								else if (lastLayer > oppositeLastLayer)
								{
									G.I(this.T.K(lastNode), this.T.K(oppositeLast), 0);
								}
							}
						}
						handled.D(edge, true);
					}
				}
				S.QZ(handled);
				hierarchy.V();
			}

			/// <summary>
			/// Marks every ancestor of S, including S itself, then walks up from T to the first
			/// marked node. For a and b in group g, a marks a and g, so the walk from b returns g.
			/// Without a shared ancestor, the result is null.
			/// </summary>
			private static VE S(VE S, VE T, CHZ Q)
			{
				if (S == T)
				{
					return S;
				}
				if (S == null || T == null)
				{
					return null;
				}
				int[] visits = new int[S.R.VT];
				for (VE node = S; node != null; node = Q.W(node))
				{
					visits[node.D]++;
				}
				for (VE node = T; node != null; node = Q.W(node))
				{
					if (visits[node.D] > 0)
					{
						return node;
					}
				}
				return null;
			}
		}
	}
}
