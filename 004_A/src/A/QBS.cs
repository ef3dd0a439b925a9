/*
 * Clusters a graph by repeatedly taking the top edge from a priority queue keyed by negated edge
 * scores, hiding it, and running a two-sided labelled search to see whether the edge's component
 * split. QBS.cluster drives the loop, and a VBS state owns the queue, the per-node component ids
 * and the component list. ABS swaps full rescoring for local rescoring, and IBS batches rescoring.
 * After every split the quality measure is evaluated, and the partition is snapshotted as an FBS
 * when it qualifies as the best. Leaf edges are parked at an Infinite priority, which the Z < 1
 * test in hasCandidate excludes once only such edges are at the front. MBS is an indexed slot over
 * the L array of KBE nodes that asks its OSS view to enlarge that array, and JBS is a node
 * container over VSE.
 */
namespace A
{
	using System;
	using System.Text;
	using DefaultGraph = zaldaNia.jalsaTro.Algorithms.Graph;

	/// <summary>
	/// Reads and writes slot index of the owner's L array. Every setter that finds L too short
	/// calls view.S with the current length and retries by recursion, so it relies on view.S making
	/// L longer than index or the recursion never ends.
	/// </summary>
	internal sealed class MBS : XBE
	{
		internal int index;
		internal System.String debug;
		internal bool debugMode;
		internal OSS view;
		
		/// <summary>
		/// Boxed tables shared by G: POS2NEG[i] holds i and NEG2POS[i] holds -i, for i from 0 to
		/// 126.
		/// </summary>
		internal static readonly int?[] POS2NEG;
		internal static readonly int?[] NEG2POS;
		
		static MBS()
		{
			{
				POS2NEG = new int?[127];
				NEG2POS = new int?[127];
				for (int i = (POS2NEG.Length - 1); i >= 0; i--)
				{
					POS2NEG[i] = (i);
				}
				for (int i = (NEG2POS.Length - 1); i >= 0; i--)
				{
					NEG2POS[i] = (- i);
				}
			}
		}
		
		internal MBS(int newIndex, System.String newDebug, OSS vi)
		{
			this.index = newIndex;
			this.debug = newDebug;
			this.view = vi;
		}
		
		/// <summary>
		/// The owner must be a KBE, or the cast throws InvalidCastException before any retry.
		/// </summary>
		public void H(System.Object owner, System.Object value)
		{
			try
			{
				if (((KBE) owner).L.Length > this.index)
				{
					((KBE) owner).L[this.index] = value;
				}
				else
				{
					KBE node = (KBE) owner;
					view.S(node, node.L.Length, view.wv);
					H(owner, value);
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				// grow the storage and retry
				KBE node = (KBE) owner;
				view.S(node, node.L.Length, view.wv);
				H(owner, value);
			}
		}
		
		/// <summary>
		/// Unlike the setters, a too-short array is not grown in the normal branch; the read simply
		/// yields null. Only the IndexOutOfRangeException path calls view.S, and it still returns
		/// null rather than retrying.
		/// </summary>
		public System.Object Q(System.Object owner)
		{
			try
			{
				if (((KBE) owner).L.Length > this.index)
				{
					return ((KBE) owner).L[this.index];
				}
				return null;
			}
			catch (System.IndexOutOfRangeException)
			{
				KBE node = (KBE) owner;
				view.S(node, node.L.Length, view.wv);
				return null;
			}
		}
		
		public void U(System.Object owner, bool value_Renamed)
		{
			try
			{
				if (((KBE) owner).L.Length > this.index)
				{
					((KBE) owner).L[this.index] = value_Renamed;
				}
				else
				{
					KBE node = (KBE) owner;
					view.S(node, node.L.Length, view.wv);
					U(owner, value_Renamed);
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				KBE node = (KBE) owner;
				view.S(node, node.L.Length, view.wv);
				U(owner, value_Renamed);
			}
		}
		
		/// <summary>
		/// A missing slot or a null entry both read as false. A stored value that is not a boxed
		/// bool fails the unboxing cast.
		/// </summary>
		public bool M(System.Object owner)
		{
			System.Object val;
			
			try
			{
				if (((KBE) owner).L.Length > this.index)
				{
					// obtain the value
					val = ((KBE) owner).L[this.index];
					
					// return the value
					if (val == null)
						return false;
					else
						return MAC.R((System.IConvertible) (bool) val);
				}
				else
					return false;
			}
			catch (System.IndexOutOfRangeException)
			{
				KBE node = (KBE) owner;
				view.S(node, node.L.Length, view.wv);
				return M(owner);
			}
		}
		
		/// <summary>
		/// Values strictly between -127 and 127 are taken from the tables; for example -5 reads
		/// NEG2POS[5] and 40 reads POS2NEG[40], while -127 or 200 are stored as they are.
		/// </summary>
		public void G(System.Object owner, int value_Renamed)
		{
			try
			{
				if (((KBE) owner).L.Length > this.index)
				{
					if (value_Renamed < 0)
					{
						// there is a cached value for small negative numbers
						if (value_Renamed > - NEG2POS.Length)
							((KBE) owner).L[this.index] = NEG2POS[- value_Renamed];
						else
							((KBE) owner).L[this.index] = (value_Renamed);
					}
					else if (value_Renamed < POS2NEG.Length)
					{
						// there is a cached value for positive numbers below 127
						((KBE) owner).L[this.index] = POS2NEG[value_Renamed];
					}
					else
					{
						// boxing can not be avoided
						((KBE) owner).L[this.index] = (value_Renamed);
					}
				}
				else
				{
					KBE node = (KBE) owner;
					view.S(node, node.L.Length, view.wv);
					G(owner, value_Renamed);
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				KBE node = (KBE) owner;
				view.S(node, node.L.Length, view.wv);
				G(owner, value_Renamed);
			}
		}
		
		/// <summary>
		/// A missing slot or a null entry reads as 0; any other value is converted through MAC.P,
		/// so it must implement IConvertible.
		/// </summary>
		public int J(System.Object owner)
		{
			System.Object val;
			
			try
			{
				if (((KBE) owner).L.Length > this.index)
				{
					// obtain the value
					val = ((KBE) owner).L[this.index];
					
					// return the value
					if (val == null)
						return 0;
					else
						return MAC.P((System.IConvertible) val);
				}
				else
					return 0;
			}
			catch (System.IndexOutOfRangeException)
			{
				KBE node = (KBE) owner;
				view.S(node, node.L.Length, view.wv);
				return J(owner);
			}
		}
		
		public void O(System.Object owner, double value_Renamed)
		{
			try
			{
				if (((KBE) owner).L.Length > this.index)
				{
					((KBE) owner).L[this.index] = value_Renamed;
				}
				else
				{
					KBE node = (KBE) owner;
					view.S(node, node.L.Length, view.wv);
					O(owner, value_Renamed);
				}
			}
			catch (System.IndexOutOfRangeException)
			{
				KBE node = (KBE) owner;
				view.S(node, node.L.Length, view.wv);
				O(owner, value_Renamed);
			}
		}
		
		/// <summary>
		/// A missing slot or a null entry reads as 0d; any other value is converted by MAC.V.
		/// </summary>
		public double D(System.Object owner)
		{
			System.Object val;
			
			try
			{
				if (((KBE) owner).L.Length > this.index)
				{
					// obtain the value
					val = ((KBE) owner).L[this.index];
					
					// return the value
					if (val == null)
						return 0d;
					else
						return MAC.V((System.IConvertible) val);
				}
				else
					return 0d;
			}
			catch (System.IndexOutOfRangeException)
			{
				KBE node = (KBE) owner;
				view.S(node, node.L.Length, view.wv);
				return D(owner);
			}
		}
		
		public override System.String ToString()
		{
			return "" + this.GetType() + " : " + this.debug + " : " + this.index;
		}
		
		// returns if debug was set
		public bool K()
		{
			return debugMode;
		}
		
		/// <summary>
		/// Only sets the flag that K reports; nothing here clears it again.
		/// </summary>
		public void R()
		{
			this.debugMode = true;
		}
	}
	
	/// <summary>
	/// A container that ignores node degree: F and V add the cell the same way, and T hands entries
	/// back through nodes.XS.
	/// </summary>
	internal class JBS : DBS
	{
		private VSE nodes;
		
		public JBS()
		{
			this.nodes = new VSE();
		}
		
		/// <summary>
		/// Returns null instead of calling XS when nodes.G is set, the same test the traversal
		/// loops below use to stop.
		/// </summary>
		public virtual KSE T()
		{
			if (!nodes.G)
				return nodes.XS();
			else
				return null;
		}
		
		public virtual void F(KSE cell, int nodeDegree)
		{
			this.nodes.M((object) cell);
		}
		
		public virtual void V(KSE cell, int nodeDegree)
		{
			this.nodes.M((object) cell);
		}
		
		public virtual bool R()
		{
			return this.nodes.G;
		}
		
		public virtual void K()
		{
			nodes.Clear();
		}
	}
	
	/// <summary>
	/// Holds the clustering settings and the scoreCalculator that setMode, setScoreOption and
	/// setLeafOrderingStrategy forward to.
	/// </summary>
	internal class QBS
	{
		internal const int MODE_DEFAULT = 0;
		internal const int MODE_PIVOT = 1;
		internal const int MODE_LOCAL = 2;
		internal const int MODE_RANDOM = 3;

		private readonly KBS scoreCalculator;
		private int mode;
		private LBS qualityMeasure;
		private int minimalFragmentSize;
		private int minimumClusterCount;
		private int maximumClusterCount;
		private bool protectLeafEdges;
		private double batchRatio;
		private bool batchUpdates;

		/// <summary>
		/// setMinimalFragmentSize(1) ends up storing 2, because that setter turns anything at or
		/// below 1 into 2.
		/// </summary>
		internal QBS()
		{
			{
				this.setMinimumClusterCount(2);
				this.setMaximumClusterCount(System.Int32.MaxValue);
				this.setMinimalFragmentSize(1);
				scoreCalculator = new KBS();
				qualityMeasure = LBS.K();
				mode = MODE_DEFAULT;
				protectLeafEdges = true;
				batchUpdates = false;
				batchRatio = 1.0;
			}
		}

		/// <summary>
		/// BE is called before the walk, then each item reached through SE gets target += addend,
		/// until O turns false; subtractValues and copyValues follow the same pattern.
		/// </summary>
		internal static void addValues(JU cursor, WBE target, OBE addend)
		{
			cursor.BE();
			while (cursor.O)
			{
				target.O(cursor.SE, target.D(cursor.SE) + addend.D(cursor.SE));
				cursor.G();
			}
		}

		internal static void subtractValues(JU cursor, WBE target, OBE subtrahend)
		{
			cursor.BE();
			while (cursor.O)
			{
				target.O(cursor.SE, target.D(cursor.SE) - subtrahend.D(cursor.SE));
				cursor.G();
			}
		}

		internal static void copyValues(JU cursor, OBE source, GBE target)
		{
			cursor.BE();
			while (cursor.O)
			{
				target.G(cursor.SE, source.J(cursor.SE));
				cursor.G();
			}
		}

		/// <summary> Labels the nodes reachable from both end points of the removed edge.
		/// Returns 1 if the end points are still connected, 2 if the removal split the
		/// component into two parts. Nodes on the source side get the positive label.
		/// </summary>
		internal static int countComponentsAfterRemoval(ABE removedEdge, IEE labels, int label)
		{
			// Both end points are seeded, with +label and -label. The edge must already be out of
			// their adjacency, or the first step from O would reach G and return 1; cluster hides
			// the edge before calling.
			VSE tovisit = new VSE();
			tovisit.M((object) removedEdge.O);
			labels.G(removedEdge.O, label);
			tovisit.M((object) removedEdge.G);
			labels.G(removedEdge.G, -label);
			while (!tovisit.G)
			{
				KSE vnode = tovisit.XS();
				int color = labels.J(vnode);
				for (YBE alledges = vnode.ME(); alledges.O; alledges.G())
				{
					KSE onode = alledges.PE.W(vnode);
					int ocolor = labels.J(onode);
					// Nodes with labels from earlier calls match neither +color nor -color, so
					// they are relabelled. Because cluster raises label on each call, the labels
					// map never needs clearing.
					if (ocolor == color)
						continue;
					if (ocolor == -color)
					{
						// both end points are still connected
						return 1;
					}
					labels.G(onode, color);
					tovisit.M((object) onode);
				}
			}
			// Both searches ran out without meeting, so every node of the old component now
			// carries +label or -label.
			return 2;
		}

		/// <summary> Collects the nodes within the given distance of the end points of the
		/// specified edge together with the edges between them.
		/// </summary>
		internal static void collectNeighborhood(ABE start, int maxDistance, VSE nodes, UBE edges, IEE distances)
		{
			if (start == null)
				return;
			// The marked map keeps each edge from being appended to edges twice, since an edge is
			// seen from both of its ends.
			XBE marked = TJC.R();
			VSE tovisit = new VSE();
			tovisit.M((object) start.O);
			distances.G(start.O, 1);
			tovisit.M((object) start.G);
			distances.G(start.G, 1);
			while (!tovisit.G)
			{
				KSE node = tovisit.XS();
				int distance = distances.J(node);
				nodes.M((object) node);
				for (YBE cursor = node.ME(); cursor.O; cursor.G())
				{
					ABE edge = cursor.PE;
					KSE opposite = edge.W(node);
					// Distance 0 means not yet reached. The end points sit at 1; with maxDistance
					// 2 their neighbours get 2, and nodes beyond that are never queued.
					if (distance + 1 <= maxDistance && distances.J(opposite) <= 0)
					{
						distances.G(opposite, distance + 1);
						tovisit.M((object) opposite);
					}
					// The check follows the labelling above, so an edge to a node just queued is
					// collected as well. Edges leading to unreached nodes are left out.
					if (distances.J(opposite) > 0 && !marked.M(edge))
					{
						edges.M((object) edge);
						marked.U(edge, true);
					}
				}
			}
		}

		/// <summary>
		/// Resets all settings before applying the thresholds, so earlier calls leave no trace. For
		/// example, 0.5 gives pivot mode with batch ratio 4 and batchUpdates still false, 0.9 gives
		/// default mode, and 0.2 gives local mode.
		/// </summary>
		internal virtual void setQualityTimeRatio(double ratio)
		{
			if (ratio < 0d || ratio > 1d)
				throw new System.ArgumentException("Ratio must be within [0,1]");
			this.setProtectLeafEdges(true);
			this.setMinimumClusterCount(2);
			this.setMaximumClusterCount(System.Int32.MaxValue);
			this.setMinimalFragmentSize(4);
			this.setMode(MODE_DEFAULT);
			this.setBatchUpdates(false);
			this.setBatchRatio(1d);
			this.setLeafOrderingStrategy(2);
			if (ratio > 0.84)
			{
				this.setMode(MODE_DEFAULT);
			}
			else if (ratio > 0.69)
			{
				this.setMode(MODE_PIVOT);
			}
			else if (ratio > 0.29)
			{
				this.setMode(MODE_PIVOT);
				this.setBatchRatio(4d);
			}
			else
			{
				this.setMode(MODE_LOCAL);
				this.setLeafOrderingStrategy(2);
			}
		}

		internal virtual LBS getQualityMeasure()
		{
			return qualityMeasure;
		}

		internal virtual void setQualityMeasure(LBS measure)
		{
			if (measure == null)
				throw new System.ArgumentException();
			this.qualityMeasure = measure;
		}

		internal virtual int getMinimalFragmentSize()
		{
			return minimalFragmentSize;
		}

		/// <summary>
		/// Values at or below 1 become 2, so minimalFragmentSize is always at least 2.
		/// </summary>
		internal virtual void setMinimalFragmentSize(int minimalFragmentSize)
		{
			if (minimalFragmentSize > 1)
				this.minimalFragmentSize = minimalFragmentSize;
			else
				this.minimalFragmentSize = 2;
		}

		internal virtual void setScoreOption(bool option)
		{
			scoreCalculator.S(option);
		}

		internal virtual int getMaximumClusterCount()
		{
			return maximumClusterCount;
		}

		/// <summary>
		/// Any value at or below 1 means no limit (Int32.MaxValue).
		/// </summary>
		internal virtual void setMaximumClusterCount(int max)
		{
			if (max > 1)
				this.maximumClusterCount = max;
			else
				this.maximumClusterCount = System.Int32.MaxValue;
		}

		internal virtual int getMinimumClusterCount()
		{
			return minimumClusterCount;
		}

		/// <summary>
		/// Values at or below 0 become 1.
		/// </summary>
		internal virtual void setMinimumClusterCount(int min)
		{
			if (min > 0)
				this.minimumClusterCount = min;
			else
				this.minimumClusterCount = 1;
		}

		internal virtual int getMode()
		{
			return this.mode;
		}

		/// <summary>
		/// No range check is made. cluster only distinguishes MODE_LOCAL, so other values reach
		/// only the score calculator and GenerateDescription, which prints "no mode" for unknown
		/// values.
		/// </summary>
		internal virtual void setMode(int m)
		{
			this.mode = m;
			scoreCalculator.P(m);
		}

		internal virtual double getBatchRatio()
		{
			return batchRatio;
		}

		internal virtual void setBatchRatio(double ratio)
		{
			this.batchRatio = ratio;
		}

		internal virtual bool isBatchUpdates()
		{
			return batchUpdates;
		}

		internal virtual void setBatchUpdates(bool v)
		{
			this.batchUpdates = v;
		}

		internal virtual void setLeafOrderingStrategy(int strategy)
		{
			scoreCalculator.S(strategy);
		}

		internal virtual void setProtectLeafEdges(bool v)
		{
			this.protectLeafEdges = v;
		}

		internal virtual KBS getScoreCalculator()
		{
			return scoreCalculator;
		}

		/// <summary>
		/// For example, pivot mode with batch updates, ratio 4, min 2, max Int32.MaxValue and split
		/// 4 gives "pivot_4 min:2 max:2147483647 split:4". The ratio part is appended only in
		/// default and pivot modes when batchUpdates is set.
		/// </summary>
		internal virtual string GenerateDescription()
		{
			var buffl = new StringBuilder();
			switch (mode)
			{
				case (MODE_LOCAL):
					buffl.Append("local");
					buffl.Append('_').Append(scoreCalculator.P());
					break;
				case (MODE_DEFAULT):
					buffl.Append("default");
					if (batchUpdates)
						buffl.Append('_').Append(batchRatio);
					break;
				case (MODE_RANDOM):
					buffl.Append("random");
					break;
				case (MODE_PIVOT):
					buffl.Append("pivot");
					if (batchUpdates)
						buffl.Append('_').Append(batchRatio);
					break;
				default:
					buffl.Append("no mode");
					break;
			}

			buffl.Append(" min:").Append(minimumClusterCount);
			buffl.Append(" max:").Append(maximumClusterCount);
			buffl.Append(" split:").Append(minimalFragmentSize);

			return buffl.ToString();
		}

		/// <summary> Removes edges in the order of decreasing score until the maximum number of
		/// components is reached and writes the best partition found into the given map.
		/// Returns the number of components of that partition.
		/// </summary>
		internal virtual int cluster(DefaultGraph graph, IEE clusterIds)
		{
			KDC edgeHider = new KDC(graph);
			ABE[] edges = graph.AS();
			VBS state;
			// Local mode wins over batchUpdates, because ABS is chosen first.
			if (mode == MODE_LOCAL)
				state = new ABS(this, graph);
			else if (batchUpdates)
				state = new IBS(this, graph);
			else
				state = new VBS(this, graph);

			VSE[] components = PEE.S(graph);
			for (int i = 0; i < components.Length; i++)
			{
				state.addComponent(components[i]);
			}

			// The starting partition, with the graph's existing components and no edges removed,
			// is the first best.
			FBS best = FBS.create(graph, state.getComponentIds(), state.getComponentCount(),
				qualityMeasure.F(edges, state.getComponentIds(), state.getComponentCount()));
			// The labels map is shared by all countComponentsAfterRemoval calls. label starts at 1
			// and is raised before each use, so 0 never collides with a live label.
			IEE labels = TJC.S(new int[graph.XE]);
			int label = 1;
			QX abortHandler = QX.EE(graph);

			try
			{
			while (state.getComponentCount() < maximumClusterCount && state.hasCandidate())
			{
				abortHandler.O();
				ABE edge = state.nextEdge();
				edgeHider.J(edge);
				// The component is looked up before any split, while edge.O still holds the old
				// id.
				VSE component = state.getComponent(edge.O);
				label = label + 1;
				int result = countComponentsAfterRemoval(edge, labels, label);
				if (result == 1)
				{
					state.updateComponent(component);
				}
				else if (result == 2)
				{
					// the edge removal split the component
					state.splitComponent(component, labels);
					FBS candidate = FBS.create(graph, state.getComponentIds(), state.getComponentCount(),
						qualityMeasure.F(edges, state.getComponentIds(), state.getComponentCount()));
					// A partition whose count equals minimumClusterCount is taken even if its
					// quality is lower. Otherwise only strictly higher quality replaces best, so
					// ties keep the earlier, coarser partition.
					if (candidate.getClusterCount() == minimumClusterCount || candidate.getQuality() > best.getQuality())
					{
						best = candidate;
					}
				}
				else
				{
					throw new System.InvalidOperationException("There shouldn't be more than 2 components after an edge removal.");
				}
			}

				// Runs only on normal exit, so clusterIds is left untouched if abortHandler.O or
				// the loop throws.
				copyValues((JU) graph.IS(), (OBE) best.getClusterIds(), (GBE) clusterIds);
			}
			finally
			{
				// The state's maps are released and edgeHider.D runs whether or not the loop
				// completed.
				state.dispose();
				edgeHider.D();
			}
			return best.getClusterCount();
		}

		/// <summary>
		/// An immutable snapshot of one partition, with its component count and quality.
		/// </summary>
		internal class FBS
		{
			private readonly DefaultGraph graph;
			private readonly IEE set;
			private readonly int count;
			private readonly double weight;

			private FBS(DefaultGraph graph, IEE set, int count, double weight)
			{
				this.graph = graph;
				this.set = set;
				this.count = count;
				this.weight = weight;
			}

			internal static FBS create(DefaultGraph graph, IEE set, int count, double weight)
			{
				// The ids are copied because the state's componentIds map keeps changing as later
				// splits reassign nodes.
				IEE a = TJC.S(new int[graph.XE]);
				copyValues((JU) graph.IS(), (OBE) set, (GBE) a);
				return new FBS(graph, a, count, weight);
			}

			internal virtual IEE getClusterIds()
			{
				return set;
			}

			internal virtual int getClusterCount()
			{
				return count;
			}

			internal virtual double getQuality()
			{
				return weight;
			}

			internal virtual DefaultGraph getGraph()
			{
				return graph;
			}
		}

		/// <summary>
		/// Per-run clustering state. componentIds maps each node to its index in components, and
		/// the queue holds the edges of components larger than the minimal fragment size.
		/// </summary>
		internal class VBS
		{
			/// <summary>
			/// Equal to double.MaxValue; used to park protected leaf edges.
			/// </summary>
			private const double Infinite = 1.7976931348623157E+308;
			internal DefaultGraph graph;
			internal XBE weights;
			internal IEE componentIds;
			internal int componentCount;
			internal IES components;
			private readonly RDC queue;
			private readonly XBE queueData;
			private readonly QBS algorithm;

			internal VBS(QBS algorithm, DefaultGraph graph)
			{
				this.algorithm = algorithm;
				this.graph = graph;
				this.weights = graph.BC();
				this.queueData = graph.BC();
				this.queue = new RDC(graph.ES, queueData, queueData);
				this.componentIds = TJC.S(new int[graph.XE]);
				componentCount = 0;
				this.components = new IES();
			}

			internal virtual void dispose()
			{
				this.queue.O();
				graph.SC(this.weights);
				graph.SC(this.queueData);
				graph = null;
			}

			/// <summary>
			/// The component's id is the current componentCount, which matches the position where
			/// components.M appends it. Components of minimalFragmentSize nodes or fewer are never
			/// scored, so their edges never become candidates; with size 4, a 4-node component
			/// stays out of the queue.
			/// </summary>
			internal virtual void addComponent(VSE component)
			{
				for (REE cursor = component.OS(); cursor.O; cursor.G())
				{
					componentIds.G(cursor.RE, componentCount);
				}
				components.M(component);
				if (component.Count > System.Math.Max(algorithm.minimalFragmentSize, 1))
				{
					algorithm.scoreCalculator.L(graph, component, weights);
					for (REE cursor = component.OS(); cursor.O; cursor.G())
					{
						for (ABE edge = cursor.RE.AE; edge != null; edge = edge.SE)
						{
							// Inserted with -weight, so higher scores get lower keys. Leaf
							// protection is not applied here; nextEdge handles leaf edges when
							// they come up.
							queue.T(edge, -weights.D(edge));
						}
					}
				}
				componentCount++;
			}

			internal virtual VSE[] splitComponent(VSE component, IEE labels)
			{
				var k = 2;
				var lists = new VSE[k];
				for (var i = 0; i < k; i++)
				{
					lists[i] = new VSE();
				}
				// Read before any reassignment. The nodes labelled <= 0 (the G side) keep this id,
				// and the positive O side gets newId.
				int oldId = componentIds.J(component.GS());
				int newId = componentCount;
				for (REE cursor = component.OS(); cursor.O; cursor.G())
				{
					if (labels.J(cursor.RE) <= 0)
					{
						lists[0].I(cursor.RE);
						componentIds.G(cursor.RE, oldId);
					}
					else
					{
						lists[1].I(cursor.RE);
						componentIds.G(cursor.RE, newId);
					}
				}
				// An empty placeholder occupies the new index so that updateComponent can store
				// the new list there with SS. Ids must be reassigned first, because
				// updateComponent finds each list's slot through its first node.
				components.M(new VSE());
				componentCount++;
				for (var i = 0; i < k; i++)
				{
					this.updateComponent(lists[i]);
				}
				return lists;
			}

			/// <summary>
			/// Large components are rescored; small ones have their edges dropped from the queue,
			/// which ends their part in the run.
			/// </summary>
			internal virtual void updateComponent(VSE component)
			{
				components.SS(componentIds.J(component.GS()), component);
				if (component.Count > System.Math.Max(algorithm.minimalFragmentSize, 1))
				{
					recomputeScores(component);
					return;
				}
				removeEdges(component);
			}

			internal virtual void recomputeScores(VSE component)
			{
				algorithm.scoreCalculator.L(graph, component, weights);
				for (REE cursor = component.OS(); cursor.O; cursor.G())
				{
					for (ABE edge = cursor.RE.AE; edge != null; edge = edge.SE)
					{
						updatePriority(edge);
					}
				}
			}

			/// <summary>
			/// The key is changed in place with F, unlike nextEdge, which reinserts with T after V
			/// has taken the edge out.
			/// </summary>
			internal virtual void updatePriority(ABE edge)
			{
				if (algorithm.protectLeafEdges && this.isLeafEdge(edge))
				{
					queue.F(edge, Infinite);
					return;
				}
				queue.F(edge, -weights.D(edge));
			}

			internal virtual void removeEdges(VSE component)
			{
				for (REE cursor = component.OS(); cursor.O; cursor.G())
				{
					for (ABE edge = cursor.RE.AE; edge != null; edge = edge.SE)
					{
						queue.H(edge);
					}
				}
			}

			/// <summary>
			/// KE is checked against 2 for the edge's own end points. The G end is examined only
			/// when the O end had KE 2, because the method returns early otherwise.
			/// </summary>
			internal virtual void protectNeighbors(ABE edge)
			{
				if (!algorithm.protectLeafEdges || edge.O.KE != 2)
					return;
				for (YBE cursor = edge.O.ME(); cursor.O; cursor.G())
				{
					if (!cursor.PE.Equals((object) edge))
						queue.F(cursor.PE, Infinite);
				}
				if (edge.G.KE != 2)
					return;
				for (YBE cursor = edge.G.ME(); cursor.O; cursor.G())
				{
					if (!cursor.PE.Equals((object) edge))
						queue.F(cursor.PE, Infinite);
				}
			}

			internal virtual ABE nextEdge()
			{
				ABE edge = (ABE) queue.V();
				// Leaf edges are parked at Infinite and the next edge is taken. When hasCandidate
				// fails, the last edge taken is returned even if it is a leaf edge.
				while (algorithm.protectLeafEdges && isLeafEdge(edge) && hasCandidate())
				{
					queue.T(edge, Infinite);
					edge = (ABE) queue.V();
				}
				protectNeighbors(edge);
				return edge;
			}

			/// <summary>
			/// True while the queue is not empty (M) and queue.Z is below 1; Infinite-parked edges
			/// fail this test.
			/// </summary>
			internal virtual bool hasCandidate()
			{
				return !queue.M && queue.Z < 1d;
			}

			internal virtual bool isLeafEdge(ABE edge)
			{
				return edge.O.KE < 2 || edge.G.KE < 2;
			}

			internal virtual VSE getComponent(KSE node)
			{
				return (VSE) components.NS(componentIds.J(node));
			}

			internal virtual int getComponentCount()
			{
				return componentCount;
			}

			internal virtual IEE getComponentIds()
			{
				return componentIds;
			}

			internal virtual RDC getQueue()
			{
				return queue;
			}
		}

		/// <summary>
		/// Local mode. Instead of rescoring a whole component after each removal, only the edges
		/// near the removed edge are adjusted: their scores are subtracted in nextEdge and rescored
		/// and added back after the removal.
		/// </summary>
		internal class ABS : VBS
		{
			internal readonly VSE localNodes;
			internal readonly UBE localEdges;
			internal IEE distances;
			internal readonly XBE localScores;
			private readonly QBS owner;
			private bool addBackPending;

			internal ABS(QBS algorithm, DefaultGraph graph) : base(algorithm, graph)
			{
				owner = algorithm;
				localScores = graph.BC();
				this.localNodes = new VSE();
				this.localEdges = new UBE();
			}

			/// <summary>
			/// localScores must be handed back before base.dispose sets graph to null.
			/// </summary>
			internal override void dispose()
			{
				graph.SC(localScores);
				localNodes.Clear();
				localEdges.Clear();
				distances = null;
				base.dispose();
			}

			internal override VSE[] splitComponent(VSE component, IEE labels)
			{
				addBackScores(component);
				return base.splitComponent(component, labels);
			}

			/// <summary>
			/// Adds back, rescored within component, the scores nextEdge subtracted, and queues the
			/// local edges again. This reuses the distances filled by the last nextEdge, so it must
			/// run after nextEdge for the same edge.
			/// </summary>
			private void addBackScores(VSE component)
			{
				// The flag is cleared first, because base.splitComponent then calls
				// updateComponent twice and the scores must not be added back again.
				addBackPending = false;
				owner.scoreCalculator.S(graph, component, distances, localScores);
				addValues((JU) localEdges.DS(), (WBE) weights, (OBE) localScores);
				for (YBE cursor = localEdges.DS(); cursor.O; cursor.G())
				{
					updatePriority(cursor.PE);
				}
			}

			/// <summary>
			/// Left empty, so base.updateComponent does not rescore the whole component; the
			/// add-back in addBackScores takes its place.
			/// </summary>
			internal override void recomputeScores(VSE component)
			{
			}

			internal override void updateComponent(VSE component)
			{
				// Without a split, the neighbourhood scores subtracted in nextEdge are added back here.
				if (addBackPending)
				{
					addBackScores(component);
				}
				base.updateComponent(component);
			}

			internal override ABE nextEdge()
			{
				ABE edge = base.nextEdge();
				localNodes.Clear();
				localEdges.Clear();
				// A fresh map is needed because collectNeighborhood treats any value above 0 as
				// already reached.
				distances = TJC.S(new int[graph.XE]);
				collectNeighborhood(edge, owner.scoreCalculator.P(), localNodes, localEdges, distances);
				owner.scoreCalculator.S(graph, localNodes, distances, localScores);
				// The old contributions of the neighbourhood around the removed edge are
				// subtracted now and added back in splitComponent or updateComponent after the
				// removal. This way only local scores change instead of the whole component being
				// recomputed.
				subtractValues((JU) localEdges.DS(), (WBE) weights, (OBE) localScores);
				// The removed edge itself is dropped from localEdges, so it is neither added back
				// nor requeued.
				localEdges.Remove(edge);
				addBackPending = true;
				return edge;
			}
		}

		/// <summary>
		/// Batched mode. A component that changes is remembered in pending, and rescoring happens
		/// only once batchSize edges have been taken since the last flush; until then, edges keep
		/// their old priorities.
		/// </summary>
		internal class IBS : VBS
		{
			internal int updateCount;
			internal readonly ZBS pending;
			internal int batchSize;
			private readonly QBS owner;

			internal IBS(QBS algorithm, DefaultGraph graph) : base(algorithm, graph)
			{
				owner = algorithm;
				this.updateCount = 0;
				// The size is MAC.T(sqrt(graph.ES * batchRatio)), capped so that graph.ES /
				// batchSize is at least 15. For example, ES 100 and ratio 1 give 10, and since 100
				// / 10 is under 15 the size becomes MAC.T(100 / 15f). A size of 0 or 1 makes every
				// update flush.
				batchSize = (int) MAC.T(System.Math.Sqrt(graph.ES * owner.batchRatio));
				if ((double) graph.ES / (double) batchSize < 15d)
				{
					batchSize = MAC.T(graph.ES / 15f);
				}
				this.pending = new ZBS(batchSize);
			}

			internal override void dispose()
			{
				pending.clear();
				base.dispose();
			}

			internal override ABE nextEdge()
			{
				updateCount++;
				return base.nextEdge();
			}

			internal override VSE[] splitComponent(VSE component, IEE labels)
			{
				// The old component's node set is no longer a component; the two halves are added
				// to pending through updateComponent.
				this.pending.remove((object) component);
				return base.splitComponent(component, labels);
			}

			internal override void updateComponent(VSE component)
			{
				components.SS(componentIds.J(component.GS()), component);
				if (component.Count <= System.Math.Max(owner.minimalFragmentSize, 1))
				{
					pending.remove((object) component);
					removeEdges(component);
					return;
				}
				pending.add((object) component);
				if (this.updateCount < batchSize)
					return;
				// Every pending component is rescored together, then the counter and the pending
				// set start over.
				HG cursor = pending.getCursor();
				while (cursor.I)
				{
					recomputeScores((VSE) cursor.Z());
				}
				this.updateCount = 0;
				pending.clear();
			}
		}

		/// <summary>
		/// An insertion-ordered set: list keeps the order, and cells maps each item to its list
		/// cell so that membership tests and removal need no list scan.
		/// </summary>
		internal class ZBS
		{
			internal readonly IVC cells;
			internal readonly MBE list;

			internal ZBS(int capacity)
			{
				cells = new VAC(capacity);
				list = new MBE();
			}

			internal virtual void clear()
			{
				cells.U();
				list.Clear();
			}

			/// <summary>
			/// An item already recorded in cells is not added again.
			/// </summary>
			internal virtual void add(object item)
			{
				if (!cells.Q(item))
				{
					QEE cell = list.V(item);
					cells.D(item, cell);
				}
			}

			internal virtual void remove(object item)
			{
				if (cells.Q(item))
				{
					QEE cell = (QEE) cells.J(item);
					list.ME(cell);
				}
			}

			internal virtual HG getCursor()
			{
				return list.HE();
			}
		}
	}
}
