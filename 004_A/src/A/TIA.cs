/*
 * Builds a helper graph of ordering rules between nodes that share a layer, and answers ordering,
 * layering and sorting queries from it. Each layout node, group or group marker gets a
 * representative helper node; an edge means its source must precede its target, and a placement of
 * 1 or 2 pushes a node to the front or back. F builds a new ConstraintData and parks the old one
 * in previous, D merges the two and drops the reachability table, and Q clears current but refuses
 * while a set is still parked. O, K, R, Z and G all read current, so they depend on F having run.
 */
using System;
using System.Collections;
namespace A
{
	internal class TIA : XIA, AIA
	{
		/// <summary>
		/// Key under which Initialize looks up an optional layer source on the layout graph; when
		/// one is registered, each node's layer range is computed against that source's layers
		/// instead of taken as a single layer.
		/// </summary>
		internal static readonly string agi = "com.zaldania.layout.hierarchic.incremental.GraphBasedSequenceConstraintSupport.Layers";
		/// <summary>
		/// Passed to every ConstraintData; when true, Initialize skips redirecting helper edges
		/// onto group ancestors.
		/// </summary>
		private readonly bool ignoreGroups;
		private TIA.ConstraintData current;
		/// <summary>
		/// Holds the set that was current before the latest F until D merges it into the new one.
		/// </summary>
		private TIA.ConstraintData previous;
		internal TIA(bool ignoreGroups)
		{
			this.ignoreGroups = ignoreGroups;
		}
		/// <summary>
		/// Throws when F ran without a following D, because clearing current then would leave
		/// previous unmerged.
		/// </summary>
		public virtual void Q()
		{
			if (this.previous != null)
			{
				throw new System.InvalidOperationException("Internal sequence constraints not disposed.");
			}
			this.current = null;
		}
		/// <summary>
		/// Returns false without a constraint set or when either node is ignored. A node without a
		/// representative counts as first only if the other node is Last, and as second only if the
		/// other is First. Index is -1 for helper nodes created after Initialize numbered the
		/// graph, so only numbered pairs can use the reachability table. Example: both numbered,
		/// table released, placements 1 and 0 give true because they differ.
		/// </summary>
		public virtual bool O(zaldaNia.jalsaTro.Algorithms.Graph graph, VAR first, VAR second)
		{
			if (this.current == null)
			{
				return false;
			}
			if (this.current.IsIgnored(first))
			{
				return false;
			}
			if (this.current.IsIgnored(second))
			{
				return false;
			}
			VAR var = this.current.GetRepresentative(first);
			VAR var2 = this.current.GetRepresentative(second);
			if (var == null)
			{
				return var2 != null && this.current.GetInfo(var2).IsLast();
			}
			TIA.NodeInfo jIA = this.current.GetInfo(var);
			if (var2 == null)
			{
				return jIA.IsFirst();
			}
			TIA.NodeInfo jIA2 = this.current.GetInfo(var2);
			if (jIA.Index > -1)
			{
				if (jIA2.Index > -1)
				{
					// Reachability is the transitive closure of the helper graph. It is null after
					// D, so then only the placements decide.
					if (this.current.reachable == null)
					{
						return jIA.Placement != jIA2.Placement;
					}
					return this.current.reachable[jIA.Index][jIA2.Index];
				}
				return jIA.IsFirst();
			}
			else
			{
				if (jIA2.Index > -1)
				{
					return jIA2.IsLast();
				}
				return jIA.Placement != jIA2.Placement;
			}
		}
		/// <summary>
		/// Fills layers and slacks, indexed by layout node Z, for every node of graph. Constrained
		/// nodes get their representative's layer in the helper graph; all others share one layer
		/// just after the last First node with enough slack to reach the first Last node. Throws
		/// when F has not run.
		/// </summary>
		public virtual void K(zaldaNia.jalsaTro.Algorithms.Graph graph, int[] layers, int[] slacks)
		{
			if (this.current == null)
			{
				string message = "SequenceConstraintSupport has not been initialized.";
				throw new System.InvalidOperationException(message);
			}
			zaldaNia.jalsaTro.Algorithms.Graph aGL = this.current.constraintGraph;
			VAR g = this.current.globalNode;
			int[] array = new int[aGL.RA];
			int[] array2 = new int[aGL.RA];
			int num = -2147483648;
			int num2 = 2147483647;
			int num3 = -2147483648;
			KRR kRR = aGL.XL();
			int componentCount = URR.R(aGL, kRR);
			TDL tDL = new TDL(aGL, kRR);
			KRR kRR2 = aGL.XL();
			tDL.G();
			// Layers are assigned per component found by URR.R, each pass bracketed by the TDL
			// calls that receive the component index, while kRR2 collects the results of all
			// passes.
			for (int i = 0; i < componentCount; i++)
			{
				int? num4 = new int?(i);
				tDL.T(num4);
				TIA.AssignLayers(aGL, kRR2);
				tDL.J(num4);
			}
			tDL.P();
			IRR iRR = aGL.CA();
			// array holds each helper node's layer and num3 the largest layer seen.
			while (iRR.Q)
			{
				int num5 = kRR2.F(iRR.IR);
				array[iRR.IR.Z] = num5;
				if (num3 < num5)
				{
					num3 = num5;
				}
				iRR.P();
			}
			aGL.AL(kRR2);
			IRR iRR2 = aGL.CA();
			while (iRR2.Q)
			{
				VAR var = iRR2.IR;
				// Slack is the distance to the nearest successor, or to one past the top layer
				// when there is none. Example: layer 2 with successors at 5 and 4 gives slack 2;
				// layer 2 with none and top layer 6 gives 5.
				int num6 = num3 + 1;
				PXR pxr = var.QR();
				while (pxr.Q)
				{
					int num7 = pxr.UR.P.Z;
					if (num6 > array[num7])
					{
						num6 = array[num7];
					}
					pxr.P();
				}
				array2[var.Z] = num6 - array[var.Z];
				TIA.NodeInfo jIA = this.current.GetInfo(var);
				// num ends as the highest layer of any First node and num2 as the lowest layer of
				// any Last node.
				if (jIA.IsFirst())
				{
					if (num < array[var.Z])
					{
						num = array[var.Z];
					}
				}
				else if (jIA.IsLast())
				{
					if (num2 > array[var.Z])
					{
						num2 = array[var.Z];
					}
				}
				iRR2.P();
			}
			// When g.JR is zero num falls back to -1, so unconstrained nodes may start at layer 0;
			// when g.TR is zero num2 falls back to one past the top layer.
			if (g.JR == 0)
			{
				num = -1;
			}
			if (g.TR == 0)
			{
				num2 = num3 + 1;
			}
			// Example: First nodes reach layer 1 and Last nodes start at layer 5, so unconstrained
			// nodes get layer 2 and slack 3.
			int num8 = num + 1;
			int num9 = num2 - num8;
			IRR iRR3 = graph.CA();
			while (iRR3.Q)
			{
				VAR ir = iRR3.IR;
				VAR representative = this.current.GetRepresentative(ir);
				int num10 = -1;
				// Ignored nodes and nodes without a representative fall into the shared
				// unconstrained layer.
				if (representative != null && !this.current.IsIgnored(ir))
				{
					num10 = representative.Z;
				}
				if (num10 > -1)
				{
					layers[ir.Z] = array[num10];
					slacks[ir.Z] = array2[num10];
				}
				else
				{
					layers[ir.Z] = num8;
					slacks[ir.Z] = num9;
				}
				iRR3.P();
			}
		}
		/// <summary>
		/// Walks nodes in the order KAR.R returns and gives each one a layer one above the highest
		/// layer among the sources of its incoming edges, or 0 when it has none. Every source must
		/// have been visited before its targets for those layers to be final.
		/// </summary>
		private static void AssignLayers(zaldaNia.jalsaTro.Algorithms.Graph graph, KRR layers)
		{
			TAR tAR = KAR.R(graph);
			IRR iRR = tAR.EA();
			while (iRR.Q)
			{
				VAR ir = iRR.IR;
				int num = -1;
				PXR pxr = ir.ZR();
				while (pxr.Q)
				{
					OXR uR = pxr.UR;
					int num2 = layers.F(uR.Q);
					if (num < num2)
					{
						num = num2;
					}
					pxr.P();
				}
				layers.P(ir, ++num);
				iRR.P();
			}
		}
		/// <summary>
		/// Collects one two-element array of original nodes for each flagged helper edge whose two
		/// originals are non-null and have a non-null D. Returns WOL.cdw when F has not run.
		/// </summary>
		public virtual DRA R(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			if (this.current == null)
			{
				return WOL.cdw;
			}
			zaldaNia.jalsaTro.Algorithms.Graph obj = this.current.constraintGraph;
			DXR pairs = new KRA(obj.LA);
			PXR pxr = obj.GA();
			while (pxr.Q)
			{
				if (this.current.IsFlagged(pxr.UR))
				{
					VAR oA = this.current.GetInfo(pxr.UR.Q).Original;
					VAR oA2 = this.current.GetInfo(pxr.UR.P).Original;
					if (oA != null && oA.D != null && oA2 != null && oA2.D != null)
					{
						VAR[] oA3 = new VAR[]
						{
							oA,
							oA2
						};
						pairs.K(oA3);
					}
				}
				pxr.P();
			}
			return pairs;
		}
		/// <summary>
		/// Adds each layer of layers as a sequence constraint, then re-sorts every layer by helper
		/// order. Layers are only reordered when AddSequenceConstraints reports that adding them
		/// made KAR.R fail; otherwise the method returns before sorting. No index array is passed,
		/// so each layer is taken in its current list order.
		/// </summary>
		public virtual void Z(zaldaNia.jalsaTro.Algorithms.Graph graph, HTR layers, ETR dataProvider)
		{
			if (this.current == null)
			{
				return;
			}
			bool flag = graph.IR(DTR.LL) != null;
			TIA.LayerCursor aFL = new TIA.LayerCursor(layers);
			int[] array = null;
			BXR bXR = null;
			if (flag)
			{
				bXR = graph.IR(DTR.GL);
			}
			if (!this.AddSequenceConstraints(aFL, array, bXR))
			{
				return;
			}
			// array2 is reused across layers and only reallocated when a layer is larger than any
			// before it.
			VAR[] array2 = new VAR[0];
			int num = 0;
			int num2 = layers.V();
			System.Collections.IComparer comparer = new TIA.LayerComparer(this);
			while (num < num2)
			{
				FXR q = layers.W(num).O;
				if (array2.Length < q.Count)
				{
					array2 = new VAR[q.Count];
				}
				int num3 = 0;
				GRR sWR = q.WR;
				while (sWR != null)
				{
					array2[num3++] = (VAR)sWR.M;
					sWR = sWR.U();
				}
				// Only the first num3 slots are sorted, since array2 may be longer than the
				// current layer.
				MWR.T(array2, 0, num3, comparer);
				num3 = 0;
				// Writes the sorted nodes back into the existing list cells in order, so the list
				// keeps its cells and only their contents change.
				GRR sWR2 = q.WR;
				while (sWR2 != null)
				{
					VAR ar = array2[num3++];
					sWR2.M = ar;
					sWR2 = sWR2.U();
				}
				layers.W(num).G(q);
				num++;
			}
		}
		/// <summary>
		/// Adds every sequence, optionally pre-sorted by indices, and returns a comparer over
		/// helper order. The comparer reads current on each comparison, so a later F or D changes
		/// its answers. Throws when F has not run.
		/// </summary>
		public virtual System.Collections.IComparer G(zaldaNia.jalsaTro.Algorithms.Graph graph, FXR[] sequences, int[] indices)
		{
			if (this.current == null)
			{
				string message = "SequenceConstraintSupport has not been initialized.";
				throw new System.InvalidOperationException(message);
			}
			bool flag = graph.IR(DTR.LL) != null;
			this.AddSequenceConstraints(new TIA.ArrayCursor(sequences), indices, flag ? graph.IR(DTR.GL) : null);
			return new TIA.SequenceComparer(this);
		}
		private static VAR GetOrCreateRepresentative(VAR node, TIA.ConstraintData data)
		{
			VAR var = data.GetRepresentative(node);
			if (var == null)
			{
				return data.CreateRepresentative(node);
			}
			return var;
		}
		/// <summary>
		/// Returns false whenever no map is given, so without a map no new edge gets the highest
		/// weight below.
		/// </summary>
		private static bool IsUnmarked(VAR node, BXR marked)
		{
			return marked != null && !marked.K(node);
		}
		/// <summary>
		/// Requires KAR.R to succeed on the helper graph as it stands, else throws. For every
		/// sequence of two or more nodes it adds an edge from each node's representative to the
		/// representative of every later node. Example: a, b, c gives a→b, a→c and b→c. Creates
		/// representatives as needed and keeps them. The added edges are removed again at the end,
		/// but current.order is computed with them in place, so it reflects the new sequences.
		/// </summary>
		private bool AddSequenceConstraints(QE sequences, int[] indices, BXR marked)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = this.current.constraintGraph;
			bool result = false;
			// Starts from the stored order array and only reallocates when the helper graph has
			// outgrown it; new representatives can grow it, hence the second check below.
			int[] array = this.current.order;
			if (array.Length < graph.RA)
			{
				array = new int[graph.RA];
			}
			if (!KAR.R(graph, array))
			{
				throw new System.ArgumentException("Cyclic sequence constraints!");
			}
			DXR dXR = new FXR();
			NXR nXR = graph.RL();
			NXR nXR2 = graph.RL();
			while (sequences.J)
			{
				FXR fXR = (FXR)sequences.T();
				if (fXR.Count < 2)
				{
					continue;
				}
				VAR[] array2 = new VAR[fXR.Count];
				fXR.HR(array2);
				if (indices != null)
				{
					// With indices, each sequence is first sorted by indices[node.Z], which
					// decides the edge directions.
					MWR.T(array2, new TIA.IndexComparer(indices));
				}
				for (int num = 0; num < array2.Length - 1; num++)
				{
					VAR var = array2[num];
					bool flag = TIA.IsUnmarked(var, marked);
					VAR var2 = TIA.GetOrCreateRepresentative(var, this.current);
					for (int num2 = num + 1; num2 < array2.Length; num2++)
					{
						VAR var3 = array2[num2];
						bool flag2 = TIA.IsUnmarked(var3, marked);
						VAR var4 = TIA.GetOrCreateRepresentative(var3, this.current);
						OXR oXR = graph.GR(var2, var4);
						nXR2.Z(oXR, flag && flag2);
						nXR.Z(oXR, true);
						dXR.K(oXR);
					}
				}
			}
			if (array.Length < graph.RA)
			{
				array = new int[graph.RA];
			}
			// If KAR.R fails after adding the edges, every edge gets a weight for SIR.S and KAR.R
			// is run again, and the method reports true. Edges that existed before weigh 2n, new
			// edges between two unmarked nodes weigh 4n², and other new edges weigh 1, where n is
			// the number of new edges. Example: n = 3 gives 6, 36 and 1.
			if (!KAR.R(graph, array))
			{
				result = true;
				NXR nXR3 = graph.RL();
				double num3 = 1.0;
				double num4 = 2 * dXR.Count;
				double num5 = num4 * 2.0 * dXR.Count;
				PXR pxr = graph.GA();
				while (pxr.Q)
				{
					OXR uR = pxr.UR;
					if (!nXR.K(uR))
					{
						nXR3.Q(uR, num4);
					}
					else if (!nXR2.K(uR))
					{
						nXR3.Q(uR, num3);
					}
					else
					{
						nXR3.Q(uR, num5);
					}
					pxr.P();
				}
				SIR.S(graph, nXR3);
				KAR.R(graph, array);
			}
			this.current.order = array;
			graph.LL(nXR);
			graph.LL(nXR2);
			// Removes the edges added above that still have a non-null D; the new representatives
			// stay.
			QE qE = dXR.YR();
			while (qE.J)
			{
				OXR oXR2 = (OXR)qE.T();
				if (oXR2.D != null)
				{
					graph.DR(oXR2);
				}
			}
			return result;
		}
		/// <summary>
		/// previous.Merge(current) extends the older data with the newer nodes and returns it, so
		/// current becomes the older object. The reachability table is then dropped, so from here O
		/// decides numbered pairs by placement alone.
		/// </summary>
		public virtual void D(zaldaNia.jalsaTro.Algorithms.Graph graph, ETR dataProvider, bool considerFixedNodes)
		{
			if (this.previous != null)
			{
				this.current = this.previous.Merge(this.current);
				this.previous = null;
			}
			this.current.ReleaseReachability();
		}
		/// <summary>
		/// Parks the current set in previous and builds a new one from graph; Initialize does all
		/// of the construction.
		/// </summary>
		public virtual void F(zaldaNia.jalsaTro.Algorithms.Graph graph, ETR dataProvider, bool considerFixedNodes)
		{
			this.previous = this.current;
			this.current = new TIA.ConstraintData(graph, dataProvider, considerFixedNodes, this.ignoreGroups);
			this.current.Initialize();
		}
		private sealed class LayerComparer : System.Collections.IComparer
		{
			private readonly TIA owner;
			public LayerComparer(TIA owner)
			{
				this.owner = owner;
			}
			/// <summary>
			/// Orders nodes by the order value of their representatives; every compared node needs
			/// a representative.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				return MWR.J(this.owner.current.GetOrder((VAR)o1), this.owner.current.GetOrder((VAR)o2));
			}
		}
		private sealed class SequenceComparer : System.Collections.IComparer
		{
			private readonly TIA owner;
			public SequenceComparer(TIA owner)
			{
				this.owner = owner;
			}
			/// <summary>
			/// Same ordering as LayerComparer; it is the comparer G hands to its caller.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				return MWR.J(this.owner.current.GetOrder((VAR)o1), this.owner.current.GetOrder((VAR)o2));
			}
		}
		private sealed class IndexComparer : System.Collections.IComparer
		{
			private readonly int[] indices;
			public IndexComparer(int[] indices)
			{
				this.indices = indices;
			}
			/// <summary>
			/// indices must have an entry for the Z of every compared node.
			/// </summary>
			public int Compare(object o1, object o2)
			{
				return MWR.J(this.indices[((VAR)o1).Z], this.indices[((VAR)o2).Z]);
			}
		}
		/// <summary>
		/// Steps through a fixed array in index order; T throws past the end and O is not
		/// supported.
		/// </summary>
		private sealed class ArrayCursor : QE
		{
			private readonly object[] items;
			private int position;
			internal ArrayCursor(object[] items)
			{
				this.items = items;
				this.position = 0;
			}
			public bool J
			{
				get
				{
					return this.position < this.items.Length;
				}
			}
			public object T()
			{
				if (!this.J)
				{
					throw new System.InvalidOperationException();
				}
				object[] array = this.items;
				int num = this.position;
				this.position = num + 1;
				return array[num];
			}
			public void O()
			{
				throw new System.NotSupportedException();
			}
		}
		/// <summary>
		/// Yields the node list of each layer in turn; J reads the layer count on every call.
		/// </summary>
		private sealed class LayerCursor : QE
		{
			private readonly HTR layers;
			private int position;
			internal LayerCursor(HTR layers)
			{
				this.layers = layers;
				this.position = 0;
			}
			public bool J
			{
				get
				{
					return this.position < this.layers.V();
				}
			}
			public object T()
			{
				if (!this.J)
				{
					throw new System.InvalidOperationException();
				}
				HTR hTR = this.layers;
				int num = this.position;
				this.position = num + 1;
				return hTR.W(num).O;
			}
			public void O()
			{
				throw new System.NotSupportedException();
			}
		}
		/// <summary>
		/// Holds one constraint set: the helper graph, the map from layout objects to
		/// representatives, per-node NodeInfo, per-edge flags, the order from KAR.R and the
		/// reachability table. Initialize must run before the other members are used.
		/// </summary>
		private sealed class ConstraintData
		{
			/// <summary>
			/// Placement codes stored in NodeInfo.Placement, with 0 meaning no placement; because
			/// the codes are distinct bits, GetChildPlacements can OR them.
			/// </summary>
			internal const sbyte First = 1;
			internal const sbyte Last = 2;
			internal readonly zaldaNia.jalsaTro.Algorithms.Graph constraintGraph;
			private readonly KRR nodeInfos;
			/// <summary>
			/// Flagged edges weigh 1 in EdgeWeights and are the ones R reports; unflagged edges
			/// weigh the helper graph's AA value taken when the weights are built.
			/// </summary>
			private readonly NXR edgeFlags;
			/// <summary>
			/// Several keys can share one helper node, for instance all begin markers of one group.
			/// </summary>
			private readonly CTL representatives;
			private readonly zaldaNia.jalsaTro.Algorithms.Graph layoutGraph;
			private readonly ETR dataProvider;
			private readonly bool considerFixedNodes;
			private readonly bool ignoreGroups;
			/// <summary>
			/// Filled by KAR.R and indexed by helper node Z.
			/// </summary>
			internal int[] order;
			/// <summary>
			/// Set at the end of Initialize: entry [r][s] is true when s can be reached from r in
			/// the helper graph.
			/// </summary>
			internal bool[][] reachable;
			/// <summary>
			/// Helper node with an empty NodeInfo created in Initialize; Merge attaches to it the
			/// edges whose source has no original.
			/// </summary>
			internal VAR globalNode;
			internal ConstraintData(zaldaNia.jalsaTro.Algorithms.Graph layoutGraph, ETR dataProvider, bool considerFixedNodes, bool ignoreGroups)
			{
				this.layoutGraph = layoutGraph;
				this.dataProvider = dataProvider;
				this.considerFixedNodes = considerFixedNodes;
				this.ignoreGroups = ignoreGroups;
				this.constraintGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
				this.nodeInfos = this.constraintGraph.XL();
				this.edgeFlags = this.constraintGraph.RL();
				this.representatives = new OOL();
				this.globalNode = null;
			}
			/// <summary>
			/// True when the node's provider entry has AR equal to EIR.L.
			/// </summary>
			internal bool IsIgnored(VAR node)
			{
				QTR qTR = this.dataProvider.U(node);
				return qTR != null && EIR.L == qTR.AR;
			}
			internal bool IsMarked(VAR node)
			{
				QTR qTR = this.dataProvider.U(node);
				return qTR != null && EIR.R == qTR.AR;
			}
			private bool HasIgnoredOriginal(TIA.NodeInfo info)
			{
				return info.Original != null && this.dataProvider.U(info.Original) != null && EIR.L == this.dataProvider.U(info.Original).AR;
			}
			internal bool IsFlagged(OXR edge)
			{
				return this.edgeFlags.K(edge);
			}
			/// <summary>
			/// The node must have a representative, and order must have been refilled after that
			/// representative was created.
			/// </summary>
			internal int GetOrder(VAR node)
			{
				return this.order[this.GetRepresentative(node).Z];
			}
			/// <summary>
			/// Adds to this set a representative, reusing the same NodeInfo object, for every node
			/// of other whose original has none here. Each new First node gets a flagged edge to
			/// every non-First node and each new Last node one from every non-Last node, unless the
			/// edge already exists. Edges of other are then copied onto these representatives.
			/// Throws when KAR.R fails on the result.
			/// </summary>
			internal TIA.ConstraintData Merge(TIA.ConstraintData other)
			{
				DXR dXR = new KRA();
				DXR dXR2 = new KRA();
				zaldaNia.jalsaTro.Algorithms.Graph aGL = other.constraintGraph;
				IRR iRR = aGL.CA();
				while (iRR.Q)
				{
					TIA.NodeInfo jIA = other.GetInfo(iRR.IR);
					if (jIA.Original != null && this.GetRepresentative(jIA.Original) == null)
					{
						VAR var = this.constraintGraph.KR();
						this.representatives.G(jIA.Original, var);
						this.nodeInfos.D(var, jIA);
						if (jIA.Placement == 1)
						{
							dXR.K(var);
						}
						else if (jIA.Placement == 2)
						{
							dXR2.K(var);
						}
					}
					iRR.P();
				}
				for (int i = 0; i < dXR.Count; i++)
				{
					VAR var2 = (VAR)dXR.UA(i);
					IRR iRR2 = this.constraintGraph.CA();
					while (iRR2.Q)
					{
						VAR ir = iRR2.IR;
						if (this.GetInfo(ir).Placement != 1 && var2.ER(ir) == null)
						{
							this.edgeFlags.Z(this.constraintGraph.GR(var2, ir), true);
						}
						iRR2.P();
					}
				}
				for (int j = 0; j < dXR2.Count; j++)
				{
					VAR var3 = (VAR)dXR2.UA(j);
					IRR iRR3 = this.constraintGraph.CA();
					while (iRR3.Q)
					{
						VAR ir2 = iRR3.IR;
						if (this.GetInfo(ir2).Placement != 2 && ir2.ER(var3) == null)
						{
							this.edgeFlags.Z(this.constraintGraph.GR(ir2, var3), true);
						}
						iRR3.P();
					}
				}
				PXR pxr = aGL.GA();
				while (pxr.Q)
				{
					OXR uR = pxr.UR;
					TIA.NodeInfo source = other.GetInfo(uR.Q);
					TIA.NodeInfo target = other.GetInfo(uR.P);
					// A source without original maps to the global node; an edge whose target has
					// no original is not copied.
					if (source.Original == null)
					{
						if (target.Original != null)
						{
							VAR var4 = this.GetRepresentative(target.Original);
							if (this.globalNode.ER(var4) == null)
							{
								this.edgeFlags.Z(this.constraintGraph.GR(this.globalNode, var4), other.IsFlagged(uR));
							}
						}
					}
					else if (target.Original != null)
					{
						VAR var5 = this.GetRepresentative(source.Original);
						VAR var6 = this.GetRepresentative(target.Original);
						if (var5.ER(var6) == null)
						{
							this.edgeFlags.Z(this.constraintGraph.GR(var5, var6), other.IsFlagged(uR));
						}
						else if (var5.ER(this.globalNode) == null)
						{
							this.edgeFlags.Z(this.constraintGraph.GR(var5, this.globalNode), other.IsFlagged(uR));
						}
					}
					pxr.P();
				}
				if (this.order.Length < this.constraintGraph.RA)
				{
					this.order = new int[this.constraintGraph.RA];
				}
				if (!KAR.R(this.constraintGraph, this.order))
				{
					throw new System.ArgumentException("Cyclic sequence constraints!");
				}
				return this;
			}
			/// <summary>
			/// Builds the helper graph in stages: representatives and placements from the sequence
			/// graph, edges from its edges, rerouting over groups, pruning for fixed nodes, begin
			/// and end nodes for groups, placement edges, group nesting edges and a chain of layer
			/// nodes. It then weights edges, fills order, numbers every node and computes
			/// reachability.
			/// </summary>
			internal void Initialize()
			{
				BXR bXR = this.layoutGraph.IR(BIA.R);
				zaldaNia.jalsaTro.Algorithms.Graph sequenceGraph = (zaldaNia.jalsaTro.Algorithms.Graph)bXR.O(this.layoutGraph);
				CTL cTL = (CTL)sequenceGraph.IR(XIA.R).O(null);
				BXR bXR2 = sequenceGraph.IR(XIA.L);
				KRR kRR = sequenceGraph.XL();
				COL cOL = new COL();
				BXR bXR3 = this.layoutGraph.IR(ODR.R);
				BXR bXR4 = this.layoutGraph.IR(TIA.agi);
				HTR hTR = null;
				if (bXR4 != null)
				{
					hTR = (HTR)bXR4.O(this.layoutGraph);
				}
				VKR.IKR[] array = new VKR.IKR[this.layoutGraph.XA];
				int num = -1;
				IRR iRR = this.layoutGraph.CA();
				while (iRR.Q)
				{
					QTR qTR = this.dataProvider.U(iRR.IR);
					VAR var;
					// Nodes whose entry has AR equal to EIR.G or EIR.F are replaced by the entry's
					// Q and get no layer range.
					if (qTR != null && (EIR.G == qTR.AR || EIR.F == qTR.AR))
					{
						var = qTR.Q;
						qTR = null;
					}
					else
					{
						var = iRR.IR;
					}
					VKR.IKR iKR = null;
					if (qTR != null)
					{
						VKR vKR = qTR.V;
						if (vKR != null)
						{
							// Without a layer source the range is a single layer; with one it
							// comes from vKR.MR applied to the node's layer. num tracks the
							// highest upper bound.
							if (hTR == null)
							{
								int ir = vKR.IR;
								iKR = new VKR.IKR(ir, ir);
								if (ir > num)
								{
									num = ir;
								}
							}
							else
							{
								OLR oLR = hTR.W(qTR.K).V;
								iKR = vKR.MR(oLR);
								if (iKR != null && iKR.L() > num)
								{
									num = iKR.L();
								}
							}
						}
					}
					array[iRR.IR.Z] = iKR;
					// Each distinct node gets one representative, and only when it appears in the
					// sequence map or has a layer range.
					if (!cOL.Contains(var))
					{
						cOL.K(var);
						object key = (bXR3 != null) ? bXR3.O(var) : var;
						object obj = cTL.K(key);
						if (obj != null || iKR != null)
						{
							VAR var2 = this.CreateRepresentative(var);
							TIA.NodeInfo jIA = this.GetInfo(var2);
							jIA.Original = var;
							if (obj != null)
							{
								object value = bXR2.O(obj);
								// A stored true makes the node First and false makes it Last; any
								// other value leaves it unplaced.
								if (true.Equals(value))
								{
									jIA.Placement = 1;
								}
								else if (false.Equals(value))
								{
									jIA.Placement = 2;
								}
								kRR.D(obj, var2);
							}
						}
					}
					iRR.P();
				}
				PXR pxr = sequenceGraph.GA();
				while (pxr.Q)
				{
					VAR var3 = (VAR)kRR.O(pxr.UR.Q);
					VAR var4 = (VAR)kRR.O(pxr.UR.P);
					if (var3 != null && var4 != null)
					{
						VAR el = this.GetInfo(var3).Original;
						VKR.IKR iKR2 = (el.D == this.layoutGraph) ? array[el.Z] : null;
						VAR el2 = this.GetInfo(var4).Original;
						VKR.IKR iKR3 = (el2.D == this.layoutGraph) ? array[el2.Z] : null;
						// An edge is skipped only when both endpoints have ranges and those ranges
						// do not overlap.
						if (iKR2 == null || iKR3 == null || this.Overlaps(iKR2, iKR3))
						{
							this.edgeFlags.Z(this.constraintGraph.GR(var3, var4), true);
						}
					}
					pxr.P();
				}
				sequenceGraph.AL(kRR);
				this.globalNode = this.constraintGraph.KR();
				this.nodeInfos.D(this.globalNode, new TIA.NodeInfo());
				TVR tVR = (TVR)this.layoutGraph.IR(DTR.K).O(this.layoutGraph);
				// Each helper edge crossing group borders is moved up the group tree. Example: s
				// in group A and t in group B, both under T, give path s, A, T, null; t climbs to
				// B, whose parent T is on the path, so the edge becomes A→B. When both sides end
				// on the same ancestor the edge is deleted.
				if (!this.ignoreGroups && tVR.RL)
				{
					PXR pxr2 = this.constraintGraph.GA();
					while (pxr2.Q)
					{
						OXR uR = pxr2.UR;
						VAR source = this.GetInfo(uR.Q).Original;
						VAR target = this.GetInfo(uR.P).Original;
						VAR sourceGroup = tVR.UL(source);
						VAR targetGroup = tVR.UL(target);
						if (sourceGroup != targetGroup)
						{
							if (sourceGroup != null && targetGroup != null)
							{
								DXR path = new KRA();
								path.K(source);
								COL ancestors = new COL();
								VAR group = sourceGroup;
								while (group != null)
								{
									path.K(group);
									ancestors.K(group);
									group = tVR.UL(group);
								}
								path.K(group);
								ancestors.K(group);
								group = target;
								while (!ancestors.Contains(tVR.UL(group)))
								{
									group = tVR.UL(group);
								}
								VAR targetAncestor = group;
								VAR commonGroup = tVR.UL(group);
								VAR sourceAncestor = (VAR)path.UA(path.IndexOf(commonGroup) - 1);
								if (sourceAncestor == targetAncestor)
								{
									this.constraintGraph.DR(uR);
								}
								else
								{
									VAR targetRep = this.GetRepresentative(targetAncestor);
									if (targetRep == null)
									{
										targetRep = this.CreateRepresentative(targetAncestor);
										this.GetInfo(targetRep).Original = targetAncestor;
									}
									VAR sourceRep = this.GetRepresentative(sourceAncestor);
									if (sourceRep == null)
									{
										sourceRep = this.CreateRepresentative(sourceAncestor);
										this.GetInfo(sourceRep).Original = sourceAncestor;
									}
									this.constraintGraph.YR(uR, sourceRep, targetRep);
								}
							}
							else if (sourceGroup != null)
							{
								VAR topGroup = sourceGroup;
								while (sourceGroup != null)
								{
									topGroup = sourceGroup;
									sourceGroup = tVR.UL(sourceGroup);
								}
								VAR topRep = this.GetRepresentative(topGroup);
								if (topRep == null)
								{
									topRep = this.CreateRepresentative(topGroup);
									this.GetInfo(topRep).Original = topGroup;
								}
								if (uR.P == topRep)
								{
									this.constraintGraph.DR(uR);
								}
								else
								{
									this.constraintGraph.YR(uR, topRep, uR.P);
								}
							}
							else
							{
								VAR topGroup2 = targetGroup;
								while (targetGroup != null)
								{
									topGroup2 = targetGroup;
									targetGroup = tVR.UL(targetGroup);
								}
								VAR topRep2 = this.GetRepresentative(topGroup2);
								if (topRep2 == null)
								{
									topRep2 = this.CreateRepresentative(topGroup2);
									this.GetInfo(topRep2).Original = topGroup2;
								}
								if (uR.Q == topRep2)
								{
									this.constraintGraph.DR(uR);
								}
								else
								{
									this.constraintGraph.YR(uR, uR.Q, topRep2);
								}
							}
						}
						pxr2.P();
					}
				}
				// Edges where neither original is set in bXR5 and both have a non-null D are
				// removed, and nodes whose original is not set lose their placement.
				if (this.considerFixedNodes)
				{
					BXR bXR5 = this.layoutGraph.IR(DTR.GL);
					if (bXR5 != null)
					{
						DXR dXR = new KRA(this.constraintGraph.LA);
						PXR pxr3 = this.constraintGraph.GA();
						while (pxr3.Q)
						{
							OXR uR2 = pxr3.UR;
							VAR el3 = this.GetInfo(uR2.Q).Original;
							VAR el4 = this.GetInfo(uR2.P).Original;
							if (!bXR5.K(el3) && el3.D != null && !bXR5.K(el4) && el4.D != null)
							{
								dXR.K(uR2);
							}
							pxr3.P();
						}
						for (int i = 0; i < dXR.Count; i++)
						{
							this.constraintGraph.DR((OXR)dXR.UA(i));
						}
						IRR iRR2 = this.constraintGraph.CA();
						while (iRR2.Q)
						{
							TIA.NodeInfo jIA2 = this.GetInfo(iRR2.IR);
							if (jIA2.Placement != 0 && !bXR5.K(jIA2.Original))
							{
								jIA2.Placement = 0;
							}
							iRR2.P();
						}
					}
				}
				// Collects begin and end markers per owning group in first-seen order and makes
				// sure every owner, or plain node, has a representative whose Original is that
				// owner.
				CTL beginMarkers = new OOL();
				CTL endMarkers = new OOL();
				DXR groups = new KRA();
				COL groupSet = new COL();
				IRR iRR3 = this.layoutGraph.CA();
				while (iRR3.Q)
				{
					VAR ir2 = iRR3.IR;
					QTR qTR2 = this.dataProvider.U(ir2);
					VAR owner;
					bool isGroupBorder;
					if (qTR2 != null && qTR2.AR == EIR.GroupBegin)
					{
						owner = qTR2.Q;
						DXR dXR2 = (DXR)beginMarkers.K(owner);
						if (dXR2 == null)
						{
							dXR2 = new KRA();
							beginMarkers.G(owner, dXR2);
						}
						dXR2.K(ir2);
						isGroupBorder = true;
					}
					else if (qTR2 != null && qTR2.AR == EIR.GroupEnd)
					{
						owner = qTR2.Q;
						DXR dXR3 = (DXR)endMarkers.K(owner);
						if (dXR3 == null)
						{
							dXR3 = new KRA();
							endMarkers.G(owner, dXR3);
						}
						dXR3.K(ir2);
						isGroupBorder = true;
					}
					else
					{
						owner = ir2;
						isGroupBorder = false;
					}
					if (isGroupBorder && !groupSet.Contains(owner))
					{
						groups.K(owner);
						groupSet.K(owner);
					}
					VAR var5 = this.GetRepresentative(owner);
					if (var5 == null)
					{
						var5 = this.CreateRepresentative(owner);
					}
					this.GetInfo(var5).Original = owner;
					iRR3.P();
				}
				CTL beginNodes = new OOL();
				CTL endNodes = new OOL();
				int groupCount = groups.Count;
				for (int j = 0; j < groupCount; j++)
				{
					VAR group2 = (VAR)groups.UA(j);
					VAR groupRep = this.GetRepresentative(group2);
					TIA.NodeInfo groupInfo = this.GetInfo(groupRep);
					// A placed group passes its placement to descendants that have none; see
					// PropagatePlacement.
					if (groupInfo.Placement != 0)
					{
						this.PropagatePlacement(tVR, tVR.SL(group2), groupInfo.Placement);
					}
					// The begin node takes a copy of every edge entering the group representative,
					// flags included, and becomes the representative of every begin marker.
					VAR beginNode = this.constraintGraph.KR();
					this.nodeInfos.D(beginNode, new TIA.NodeInfo());
					beginNodes.G(group2, beginNode);
					PXR inEdges = groupRep.ZR();
					while (inEdges.Q)
					{
						OXR inEdge = inEdges.UR;
						VAR edgeSource = inEdge.Q;
						if (edgeSource.ER(beginNode) == null)
						{
							OXR copy = this.constraintGraph.GR(edgeSource, beginNode);
							this.edgeFlags.Z(copy, this.edgeFlags.K(inEdge));
						}
						inEdges.P();
					}
					int minLayer = int.MaxValue;
					DXR beginList = (DXR)beginMarkers.K(group2);
					VAR[] begins = (VAR[])((DRA)beginList).HR(new VAR[beginList.Count]);
					for (int k = 0; k < begins.Length; k++)
					{
						this.representatives.G(begins[k], beginNode);
						VAR oldRep = this.GetRepresentative(begins[k]);
						if (oldRep != null && beginNode != oldRep)
						{
							this.constraintGraph.FR(oldRep);
						}
						// Original becomes the marker with the lowest K; on ties the first one
						// wins.
						int layer = this.dataProvider.U(begins[k]).K;
						if (minLayer > layer)
						{
							minLayer = layer;
							this.GetInfo(beginNode).Original = begins[k];
						}
					}
					// The end node mirrors the begin node using the group's outgoing edges and its
					// end markers.
					VAR endNode = this.constraintGraph.KR();
					this.nodeInfos.D(endNode, new TIA.NodeInfo());
					endNodes.G(group2, endNode);
					PXR outEdges = groupRep.QR();
					while (outEdges.Q)
					{
						OXR outEdge = outEdges.UR;
						VAR edgeTarget = outEdge.P;
						if (edgeTarget.HR(endNode) == null)
						{
							OXR copy2 = this.constraintGraph.GR(endNode, edgeTarget);
							this.edgeFlags.Z(copy2, this.edgeFlags.K(outEdge));
						}
						outEdges.P();
					}
					minLayer = int.MaxValue;
					DXR endList = (DXR)endMarkers.K(group2);
					VAR[] ends = (VAR[])((DRA)endList).HR(new VAR[endList.Count]);
					for (int m = 0; m < ends.Length; m++)
					{
						this.representatives.G(ends[m], endNode);
						VAR oldRep2 = this.GetRepresentative(ends[m]);
						if (oldRep2 != null && endNode != oldRep2)
						{
							this.constraintGraph.FR(oldRep2);
						}
						int layer2 = this.dataProvider.U(ends[m]).K;
						if (minLayer > layer2)
						{
							minLayer = layer2;
							this.GetInfo(endNode).Original = ends[m];
						}
					}
					if (beginNode != endNode && beginNode.ER(endNode) == null)
					{
						this.constraintGraph.GR(beginNode, endNode);
					}
				}
				// Group representatives are deleted and their map entries removed, leaving the
				// begin and end nodes in their place.
				int groupCount2 = groups.Count;
				for (int n = 0; n < groupCount2; n++)
				{
					VAR group3 = (VAR)groups.UA(n);
					VAR groupRep2 = this.GetRepresentative(group3);
					this.constraintGraph.FR(groupRep2);
					this.representatives.F(group3);
				}
				CTL placementCache = new OOL();
				KRR insideGroup = this.constraintGraph.XL();
				int groupCount3 = groups.Count;
				for (int p = 0; p < groupCount3; p++)
				{
					VAR group4 = (VAR)groups.UA(p);
					VAR beginNode2 = (VAR)beginNodes.K(group4);
					VAR endNode2 = (VAR)endNodes.K(group4);
					int placement = this.ComputeGroupPlacement(group4, tVR, this.dataProvider);
					if (placement != 0)
					{
						IRR children = tVR.LL(group4).EA();
						while (children.Q)
						{
							VAR childRep = this.GetRepresentative(children.IR);
							if (childRep != null)
							{
								insideGroup.Z(childRep, placement != 0);
							}
							children.P();
						}
					}
					// Any First child makes the begin node First, and the end node too when the
					// whole group is First; Last children act the same way on the end node.
					if ((this.GetChildPlacements(group4, placementCache, tVR) & 1) != 0)
					{
						this.GetInfo(beginNode2).Placement = 1;
						if (placement == 1)
						{
							this.GetInfo(endNode2).Placement = 1;
						}
					}
					if ((this.GetChildPlacements(group4, placementCache, tVR) & 2) != 0)
					{
						this.GetInfo(endNode2).Placement = 2;
						if (placement == 2)
						{
							this.GetInfo(beginNode2).Placement = 2;
						}
					}
				}
				IRR iRR4 = this.constraintGraph.CA();
				while (iRR4.Q)
				{
					VAR ir3 = iRR4.IR;
					if (ir3 != this.globalNode)
					{
						// insideGroup also covers nodes whose original is marked with EIR.R and
						// has no Q; the global node is left out.
						bool flag = insideGroup.K(ir3) || this.HasMarkedOriginal(ir3, this.dataProvider);
						insideGroup.Z(ir3, flag);
					}
					iRR4.P();
				}
				IRR iRR5 = this.constraintGraph.CA();
				while (iRR5.Q)
				{
					VAR node = iRR5.IR;
					if (node != this.globalNode)
					{
						TIA.NodeInfo info = this.GetInfo(node);
						bool nodeInside = insideGroup.K(node);
						sbyte placement2 = info.Placement;
						// A First node gets a flagged edge to every other node, except same-placed
						// nodes (kept only when this node is inside a group and the other is not),
						// nodes passing IsWithinGroupOfTypeG and nodes with an ignored original.
						// The self case is always excluded by the first rule.
						if (placement2 == 1)
						{
							IRR others = this.constraintGraph.CA();
							while (others.Q)
							{
								VAR other = others.IR;
								TIA.NodeInfo otherInfo = this.GetInfo(other);
								bool skip = otherInfo.Placement == 1 && (!nodeInside || insideGroup.K(other));
								if (!skip && !this.IsWithinGroupOfTypeG(tVR, this.dataProvider, node, other) && !this.HasIgnoredOriginal(otherInfo))
								{
									OXR edge = node.ER(other);
									if (edge == null)
									{
										edge = this.constraintGraph.GR(node, other);
									}
									this.edgeFlags.Z(edge, true);
								}
								others.P();
							}
						}
						else if (placement2 == 2)
						{
							IRR others2 = this.constraintGraph.CA();
							while (others2.Q)
							{
								VAR other2 = others2.IR;
								TIA.NodeInfo otherInfo2 = this.GetInfo(other2);
								bool skip2 = otherInfo2.Placement == 2 && (!nodeInside || insideGroup.K(other2));
								if (!skip2 && !this.IsWithinGroupOfTypeF(tVR, this.dataProvider, node, other2) && !this.HasIgnoredOriginal(otherInfo2))
								{
									OXR edge2 = node.HR(other2);
									if (edge2 == null)
									{
										edge2 = this.constraintGraph.GR(other2, node);
									}
									this.edgeFlags.Z(edge2, true);
								}
								others2.P();
							}
						}
						QTR qTR3 = this.dataProvider.U(info.Original);
						if (qTR3 != null)
						{
							VAR group5 = qTR3.Q;
							// A begin marker node gets edges to the begin nodes of child groups
							// and to the representatives of plain children, skipping children
							// whose entry is EIR.G or EIR.F.
							if (qTR3.AR == EIR.GroupBegin)
							{
								IRR children2 = tVR.SL(group5).EA();
								while (children2.Q)
								{
									if (tVR.VA(children2.IR))
									{
										VAR childBegin = (VAR)beginNodes.K(children2.IR);
										if (node != childBegin && childBegin != null && node.ER(childBegin) == null)
										{
											this.constraintGraph.GR(node, childBegin);
										}
									}
									else
									{
										QTR qTR4 = this.dataProvider.U(children2.IR);
										if (qTR4 == null || (EIR.G != qTR4.AR && EIR.F != qTR4.AR))
										{
											VAR childRep2 = this.GetRepresentative(children2.IR);
											if (node != childRep2 && childRep2 != null && node.ER(childRep2) == null)
											{
												this.constraintGraph.GR(node, childRep2);
											}
										}
									}
									children2.P();
								}
							}
							else if (qTR3.AR == EIR.GroupEnd)
							{
								IRR children3 = tVR.SL(group5).EA();
								while (children3.Q)
								{
									if (tVR.VA(children3.IR))
									{
										VAR childEnd = (VAR)endNodes.K(children3.IR);
										if (node != childEnd && childEnd != null && node.HR(childEnd) == null)
										{
											this.constraintGraph.GR(childEnd, node);
										}
									}
									else
									{
										QTR qTR5 = this.dataProvider.U(children3.IR);
										if (qTR5 == null || (EIR.G != qTR5.AR && EIR.F != qTR5.AR))
										{
											VAR childRep3 = this.GetRepresentative(children3.IR);
											if (node != childRep3 && childRep3 != null && node.HR(childRep3) == null)
											{
												this.constraintGraph.GR(childRep3, node);
											}
										}
									}
									children3.P();
								}
							}
						}
					}
					iRR5.P();
				}
				this.constraintGraph.AL(insideGroup);
				// Builds a chain L0→L1→… of num helper nodes and places each ranged node between
				// them: an edge from L[lo-1] when lo > 0 and one to L[hi] when hi < num. Example:
				// num = 4 and range [2,2] give L1→rep and rep→L2.
				if (num > 0)
				{
					VAR[] layerNodes = new VAR[num];
					for (int q = 0; q < layerNodes.Length; q++)
					{
						layerNodes[q] = this.CreateRepresentative(null);
						if (q > 0)
						{
							this.constraintGraph.GR(layerNodes[q - 1], layerNodes[q]);
						}
					}
					IRR iRR6 = this.layoutGraph.CA();
					while (iRR6.Q)
					{
						VAR ir4 = iRR6.IR;
						QTR qTR6 = this.dataProvider.U(ir4);
						if (qTR6 != null)
						{
							VKR vKR2 = qTR6.V;
							if (vKR2 != null)
							{
								int num2 = -1;
								int num3 = -1;
								if (hTR == null)
								{
									num2 = (num3 = vKR2.IR);
								}
								else
								{
									OLR oLR2 = hTR.W(qTR6.K).V;
									VKR.IKR iKR4 = vKR2.MR(oLR2);
									num2 = iKR4.R();
									num3 = iKR4.L();
								}
								if (num2 >= 0)
								{
									if (num2 > 0)
									{
										this.constraintGraph.GR(layerNodes[num2 - 1], this.GetRepresentative(ir4));
									}
									if (num3 < layerNodes.Length)
									{
										this.constraintGraph.GR(this.GetRepresentative(ir4), layerNodes[num3]);
									}
								}
							}
						}
						iRR6.P();
					}
				}
				int aA = this.constraintGraph.AA;
				// Flagged edges weigh 1 and all others weigh aA.
				SIR.S(this.constraintGraph, new TIA.ConstraintData.EdgeWeights(this, aA));
				this.order = new int[this.constraintGraph.RA];
				if (!KAR.R(this.constraintGraph, this.order))
				{
					throw new System.ArgumentException("Cyclic sequence constraints!");
				}
				IRR iRR7 = this.constraintGraph.CA();
				while (iRR7.Q)
				{
					// Index is set to Z for every node present now, which lets O use the
					// reachability table for them.
					this.GetInfo(iRR7.IR).Index = iRR7.IR.Z;
					iRR7.P();
				}
				double[] costs = new double[this.constraintGraph.LA];
				double[][] distances = (double[][])DOL.R(typeof(double), this.constraintGraph.RA, this.constraintGraph.RA);
				// Unit edge costs fill distances, and a pair is reachable when its distance is
				// finite.
				QTL.L(costs, 1.0);
				EAR.V(this.constraintGraph, true, costs, distances);
				this.reachable = (bool[][])DOL.R(typeof(bool), distances.Length, distances.Length);
				for (int r = 0; r < this.reachable.Length; r++)
				{
					for (int s = 0; s < this.reachable[r].Length; s++)
					{
						this.reachable[r][s] = !double.IsInfinity(distances[r][s]);
					}
				}
			}
			/// <summary>
			/// True only for an original whose entry has no Q and AR equal to EIR.R.
			/// </summary>
			private bool HasMarkedOriginal(VAR node, ETR provider)
			{
				TIA.NodeInfo jIA = this.GetInfo(node);
				if (jIA.Original == null)
				{
					return false;
				}
				QTR qTR = provider.U(jIA.Original);
				if (qTR == null)
				{
					return false;
				}
				if (qTR.Q != null)
				{
					return false;
				}
				return qTR.AR == EIR.R;
			}
			/// <summary>
			/// Treats R() and L() as the ends of a closed interval. Example: [1,3] and [3,5]
			/// overlap, [1,2] and [4,5] do not.
			/// </summary>
			private bool Overlaps(VKR.IKR first, VKR.IKR second)
			{
				return first.L() >= second.R() && first.R() <= second.L();
			}
			internal void ReleaseReachability()
			{
				this.reachable = null;
			}
			internal TIA.NodeInfo GetInfo(VAR node)
			{
				return (TIA.NodeInfo)this.nodeInfos.O(node);
			}
			internal VAR GetRepresentative(VAR node)
			{
				return (VAR)this.representatives.K(node);
			}
			/// <summary>
			/// Adds a helper node with a fresh NodeInfo and maps node to it; callers set Original
			/// themselves.
			/// </summary>
			internal VAR CreateRepresentative(VAR node)
			{
				VAR var = this.constraintGraph.KR();
				this.representatives.G(node, var);
				this.nodeInfos.D(var, new TIA.NodeInfo());
				return var;
			}
			/// <summary>
			/// True only when both originals exist, other's entry has AR equal to EIR.G, and
			/// hierarchy.WL holds for node's original and that entry's Q.
			/// </summary>
			private bool IsWithinGroupOfTypeG(TVR hierarchy, ETR provider, VAR node, VAR other)
			{
				VAR el = this.GetInfo(node).Original;
				VAR var = this.GetInfo(other).Original;
				if (el != null)
				{
					if (var != null)
					{
						QTR qTR = provider.U(var);
						if (qTR != null && EIR.G == qTR.AR)
						{
							return hierarchy.WL(el, qTR.Q);
						}
					}
				}
				return false;
			}
			/// <summary>
			/// Same test as IsWithinGroupOfTypeG, for entries with AR equal to EIR.F.
			/// </summary>
			private bool IsWithinGroupOfTypeF(TVR hierarchy, ETR provider, VAR node, VAR other)
			{
				VAR el = this.GetInfo(node).Original;
				VAR var = this.GetInfo(other).Original;
				if (el != null)
				{
					if (var != null)
					{
						QTR qTR = provider.U(var);
						if (qTR != null && EIR.F == qTR.AR)
						{
							return hierarchy.WL(el, qTR.Q);
						}
					}
				}
				return false;
			}
			/// <summary>
			/// Only children without a placement take the given one, and each subgroup recurses
			/// with its own resulting placement. Example: parent 1, child group already 2 keeps 2
			/// and passes 2 down.
			/// </summary>
			private void PropagatePlacement(TVR hierarchy, TAR children, sbyte placement)
			{
				IRR iRR = children.EA();
				while (iRR.Q)
				{
					VAR var = this.GetRepresentative(iRR.IR);
					if (var != null && this.GetInfo(var).Placement == 0)
					{
						this.GetInfo(var).Placement = placement;
					}
					sbyte b = (var != null) ? this.GetInfo(var).Placement : (sbyte)0;
					if (b != 0 && hierarchy.VA(iRR.IR))
					{
						this.PropagatePlacement(hierarchy, hierarchy.SL(iRR.IR), b);
					}
					iRR.P();
				}
			}
			/// <summary>
			/// ORs the placements of the group's children and caches the result per group. Example:
			/// children placed 1 and 2 give 3.
			/// </summary>
			private int GetChildPlacements(VAR group, CTL cache, TVR hierarchy)
			{
				object obj = cache.K(group);
				if (obj == null)
				{
					int num = 0;
					IRR iRR = hierarchy.LL(group).EA();
					while (iRR.Q)
					{
						VAR var = this.GetRepresentative(iRR.IR);
						if (var != null)
						{
							num |= this.GetInfo(var).Placement;
						}
						iRR.P();
					}
					obj = num;
					cache.G(group, obj);
				}
				return DOL.L((System.IConvertible)obj);
			}
			/// <summary>
			/// Returns 0 when children mix First and Last, when no child has AR equal to
			/// default(EIR), or when such a child is unplaced; otherwise 1 when no child is Last,
			/// else 2.
			/// </summary>
			private int ComputeGroupPlacement(VAR group, TVR hierarchy, ETR provider)
			{
				int num = 0;
				bool noLast = true;
				bool noFirst = true;
				IRR iRR = hierarchy.LL(group).EA();
				while (iRR.Q)
				{
					VAR ir = iRR.IR;
					VAR var = this.GetRepresentative(ir);
					if (var != null)
					{
						int num2 = this.GetInfo(var).Placement;
						if (num2 == 2)
						{
							noLast = false;
						}
						else if (num2 == 1)
						{
							noFirst = false;
						}
						if (!noLast && !noFirst)
						{
							return 0;
						}
						QTR qTR = provider.U(ir);
						if (qTR != null && qTR.AR == default(EIR))
						{
							num++;
							if (num2 == 0)
							{
								return 0;
							}
						}
					}
					iRR.P();
				}
				if (num == 0)
				{
					return 0;
				}
				if (noLast)
				{
					return 1;
				}
				return 2;
			}
			/// <summary>
			/// Edge weights handed to SIR.S in Initialize.
			/// </summary>
			private sealed class EdgeWeights : UB
			{
				private readonly int defaultWeight;
				private readonly TIA.ConstraintData owner;
				public EdgeWeights(TIA.ConstraintData owner, int defaultWeight)
				{
					this.owner = owner;
					this.defaultWeight = defaultWeight;
				}
				public override int F(object edge)
				{
					if (this.owner.edgeFlags.K(edge))
					{
						return 1;
					}
					return this.defaultWeight;
				}
			}
		}
		/// <summary>
		/// Placement is 0, 1 or 2; Index stays -1 until Initialize numbers the node.
		/// </summary>
		private sealed class NodeInfo
		{
			internal VAR Original;
			internal sbyte Placement;
			internal int Index;
			internal NodeInfo()
			{
				this.Original = null;
				this.Placement = 0;
				this.Index = -1;
			}
			internal bool IsFirst()
			{
				return 1 == this.Placement;
			}
			internal bool IsLast()
			{
				return 2 == this.Placement;
			}
		}
	}
}
