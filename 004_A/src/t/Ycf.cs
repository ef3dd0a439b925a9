using System;
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	/// <summary>
	/// A cost scaling algorithm for minimum cost flow. </summary>
	internal sealed partial class Ycf
	{
		private Graph graph;

		private int[] lowerCapacities;
		private int[] upperCapacities;
		private int[] costs;

		private int[] supplies;
		private int[] excesses;

		private int[] flows;
		private int[] residuals;

		private int edgeCount;
		private int nodeCount;
		private int infiniteCapacity;

		private Counters counters;
		private bool verbose;
		private bool defaultContext;

		private NodeHeap heap;
		private NodeEntry[] entries;
		private int[] potentials;

		private int epsilon;

		public Ycf()
		{
			counters = new Counters();
			verbose = false;
			defaultContext = true;
		}

		public string Statistics
		{
			get
			{
				return counters.ToString();
			}
		}

		public bool Verbose
		{
			set
			{
				verbose = value;
			}
		}

		public GJ Context
		{
			set
			{
				// Only records that a context was given. The value itself is not stored.
				defaultContext = false;
			}
		}

		/// <summary>
		/// Computes a minimum cost flow, using a scaling algorithm.
		/// The lower capacities of all edges are zero. </summary>
		/// <param name="graph"> the graph </param>
		/// <param name="upperCapacities"> upper capacity bound for each edge </param>
		/// <param name="costs"> flow cost per unit on each edge </param>
		/// <param name="supply"> supply of each node </param>
		/// <param name="resultFlow"> resulting flow on each edge </param>
		/// <param name="duals"> resulting dual values of each node </param>
		/// <returns> the cost of the flow </returns>
		public int h(Graph graph, IDataProvider upperCapacities, IDataProvider costs, IDataProvider supply, IEdgeMap resultFlow, INodeMap duals)
		{
			// A freshly created edge map serves as the lower capacities, so they are read as the
			// map's default values.
			IEdgeMap lowerCapacities = graph.CreateEdgeMap();
			return m(graph, (IDataProvider)lowerCapacities, upperCapacities, costs, supply, resultFlow, duals);
		}

		/// <summary>
		/// Computes a maximum flow from the source to the sink and
		/// routes it at minimum cost, using a scaling algorithm. </summary>
		/// <param name="graph"> the graph </param>
		/// <param name="source"> the source of the flow </param>
		/// <param name="sink"> the sink of the flow </param>
		/// <param name="upperCapacities"> upper capacity bound for each edge </param>
		/// <param name="costs"> flow cost per unit on each edge </param>
		/// <param name="resultFlow"> resulting flow on each edge </param>
		/// <param name="duals"> resulting dual values of each node </param>
		/// <returns> the cost of the flow </returns>
		public int m(Graph graph, Node source, Node sink, IDataProvider upperCapacities, IDataProvider costs, IEdgeMap resultFlow, INodeMap duals)
		{
			int maxFlow = NetworkFlows.CalcMaxFlow(graph, source, sink, upperCapacities, resultFlow);

			// The source gets +maxFlow and the sink -maxFlow, so the supplies sum to zero as
			// Initialize expects.
			INodeMap supply = graph.CreateNodeMap();
			supply.SetInt(source, maxFlow);
			supply.SetInt(sink, -maxFlow);

			return h(graph, upperCapacities, costs, (IDataProvider)supply, resultFlow, duals);
		}

		// before algorithm runs
		private void Initialize(Graph graph, IDataProvider lowerCapacityProvider, IDataProvider upperCapacityProvider, IDataProvider costProvider, IDataProvider supplyProvider)
		{
			this.graph = graph;
			edgeCount = this.graph.EdgeCount;
			nodeCount = this.graph.NodeCount;
			lowerCapacities = new int[edgeCount];
			upperCapacities = new int[edgeCount];
			costs = new int[edgeCount];

			supplies = new int[nodeCount];
			excesses = new int[nodeCount];

			heap = new NodeHeap(nodeCount);
			entries = new NodeEntry[nodeCount];
			potentials = new int[nodeCount];

			// read the supplies of the nodes
			int supplySum = 0;
			// infiniteCapacity starts at 1 and adds every positive supply. For supplies 3, -1, -2
			// it becomes 1 + 3 = 4.
			infiniteCapacity = 1;
			for (INodeCursor nc = this.graph.GetNodeCursor(); nc.Ok; nc.Next())
			{
				Node node = nc.Node;
				// Node and edge indices are used directly as array positions, so they must run
				// from 0 to count - 1.
				int i = node.Index;
				entries[i] = new NodeEntry(node, i);
				supplies[i] = supplyProvider.GetInt(node);
				supplySum += supplies[i];
				if (supplies[i] > 0)
				{
					infiniteCapacity += supplies[i];
				}
			}
			// A nonzero total supply only prints a warning, and the computation continues.
			if (supplySum != 0)
			{
				Console.Out.WriteLine("Warning: supply constraint broken!");
			}

			// determine lower and upper bounds on the arc flows
			for (IEdgeCursor ec = this.graph.GetEdgeCursor(); ec.Ok; ec.Next())
			{
				Edge edge = ec.Edge;
				int e = edge.Index;
				costs[e] = costProvider.GetInt(edge);
				// Without a provider, lower capacities keep the array's zero values.
				if (lowerCapacityProvider != null)
				{
					lowerCapacities[e] = lowerCapacityProvider.GetInt(edge);
				}
				upperCapacities[e] = upperCapacityProvider.GetInt(edge);
				if (lowerCapacities[e] < 0 || upperCapacities[e] < 0)
				{
					throw new InvalidGraphStructureException("found negative capacity");
				}
				if (lowerCapacities[e] > upperCapacities[e])
				{
					throw new InvalidGraphStructureException("found lCap > uCap");
				}
				// An unbounded upper capacity is capped at infiniteCapacity, which no feasible
				// flow can exceed because it is larger than the total positive supply.
				if (upperCapacities[e] == int.MaxValue)
				{
					upperCapacities[e] = infiniteCapacity;
					// Since lCap <= uCap was already checked, an infinite lower capacity can only
					// occur here, where the upper capacity is int.MaxValue too.
					if (lowerCapacities[e] == int.MaxValue)
					{
						throw new InvalidGraphStructureException("found infinite lCap");
					}
				}
			}
		}

		/// <summary>
		/// A heap entry for a node </summary>
		internal sealed class NodeEntry
		{
			/// <summary>
			/// the key in the heap </summary>
			internal int key;

			internal Node node;

			/// <summary>
			/// the index of the node </summary>
			internal int index;

			/// <summary>
			/// the index in the heap </summary>
			internal int heapIndex;

			internal NodeEntry(Node node, int index)
			{
				this.node = node;
				this.index = index;
			}

		}

		/// <summary>
		/// A binary min-heap of node entries, ordered by their keys.
		/// </summary>
		internal sealed class NodeHeap
		{

			/// <summary>
			/// the entries of the heap, index 0 is used as sentinel </summary>
			private NodeEntry[] cms;

			/// <summary>
			/// the current number of nodes </summary>
			private int J;

			/// <summary>
			/// Creates a new priority queue.
			/// </summary>
			internal NodeHeap(int capacity)
			{
				// Two extra slots hold the sentinel at index 0 and the spare slot J + 1 used by
				// SiftDown.
				cms = new NodeEntry[capacity + 2];
				J = 0;
			}

			/// <summary>
			/// Adds the given element to the queue.
			/// </summary>
			/// <param name="key">the key of the element</param>
			/// <param name="entry">the element</param>
			public void Insert(int key, NodeEntry entry)
			{
				J++;
				entry.key = key;
				entry.heapIndex = J;
				SiftUp(J, entry);
			}

			/// <summary>
			/// Removes all entries from this queue.
			/// </summary>
			public void Clear()
			{
				// Nulls the used slots 1..J so the heap drops its references to the entries.
				int i = 1;
				while (i <= J)
				{
					cms[i] = null;
					i++;
				}
				J = 0;
			}

			/// <summary>
			/// Restore heap invariant by shifting up.
			/// </summary>
			/// <param name="position"> the position to start at </param>
			/// <param name="entry"> the entry to place </param>
			public void SiftUp(int position, NodeEntry entry)
			{
				// Slot 0 holds the entry itself as a sentinel. At the root, bm becomes 0 and
				// fe.key equals entry.key, so the loop stops without a bounds check.
				cms[0] = entry;
				int bm = position / 2;
				NodeEntry fe = cms[bm];
				while (fe.key > entry.key)
				{
					cms[position] = fe;
					fe.heapIndex = position;
					position = bm;
					bm >>= 1;
					fe = cms[bm];
				}
				cms[position] = entry;
				entry.heapIndex = position;
			}

			/// <summary>
			/// Restore heap invariant by shifting down.
			/// </summary>
			/// <param name="position"> the position to start at </param>
			/// <param name="entry"> the entry to place </param>
			public void SiftDown(int position, NodeEntry entry)
			{
				int f = position << 1;

				// Copies the last entry into the spare slot past the end. The array is sized
				// capacity + 2 so that this slot exists even for a full heap.
				cms[J + 1] = cms[J];

				while (f <= J)
				{
					NodeEntry ce = cms[f];
					// The right child is read only when f < J, so it lies within the heap.
					if (f < J && cms[f + 1].key < ce.key)
					{
						ce = cms[++f];
					}

					if (!(entry.key > ce.key))
					{
						break;
					}

					cms[position] = ce;
					ce.heapIndex = position;
					position = f;
					f <<= 1;
				}

				cms[position] = entry;
				entry.heapIndex = position;
			}

			/// <summary>
			/// Removes the given element from the queue. </summary>
			/// <param name="entry"> element to remove. </param>
			public void Remove(NodeEntry entry)
			{
				// The last entry fills the hole left by the removed one. It moves up if its key is
				// not larger, otherwise down. If the removed entry is the last one, it is simply
				// dropped.
				NodeEntry c = cms[J];
				cms[J] = null;
				J--;

				if (!(ReferenceEquals(entry, c)))
				{
					if (c.key <= entry.key)
					{
						SiftUp(entry.heapIndex, c);
					}
					else
					{
						SiftDown(entry.heapIndex, c);
					}
				}
			}

			/// <summary>
			/// Changes the key of the given nodes and balances the queue. </summary>
			/// <param name="entry"> the entry to be changed </param>
			/// <param name="key"> the new key </param>
			public void DecreaseKey(NodeEntry entry, int key)
			{
				// Only sifts up, so the new key must not be larger than the old one.
				entry.key = key;
				SiftUp(entry.heapIndex, entry);
			}

			/// <summary>
			/// Gets the minimum element in this heap.
			/// </summary>
			public NodeEntry Min()
			{
				return cms[1];
			}

			/// <summary>
			/// Provides the information whether the queue is empty.
			/// </summary>
			/// <value> <tt>true</tt> if the queue is empty, <tt>false</tt> otherwise. </value>
			public bool IsEmpty
			{
				get
				{
					return J == 0;
				}
			}

			/// <summary>
			/// Gets the number of nodes in this heap.
			/// </summary>
			public int Count()
			{
				return J;
			}

		}

		/// <summary>
		/// Internal class to collect certain counters </summary>
		private sealed class Counters
		{

			private string elapsedTime;
			internal int scalings;
			internal int augmentations;
			internal int extractMins;
			private Timer timer;

			internal Counters()
			{
				timer = new Timer();
			}

			/// <summary>
			/// Resets all counters to zero.
			/// </summary>
			public void Reset()
			{
				scalings = 0;
				augmentations = 0;
				extractMins = 0;
				elapsedTime = "0";

				// The timer restarts together with the counters, so the elapsed time covers only
				// the latest run.
				timer.Reset();
				timer.Start();
			}

			/// <summary>
			/// Updates the timer value.
			/// </summary>
			public void UpdateTime()
			{
				// The statistics show the time captured by the last call here, not the live timer.
				elapsedTime = timer.ToString();
			}

			/// <summary>
			/// Prints a statistic </summary>
			/// <returns> String </returns>
			public override string ToString()
			{
				return "\nMinCostFlow-Statistics:\n   Time: " + elapsedTime + "\n   Scalings: " + scalings + "\n   Augmentations : " + augmentations + "\n   ExtractMins: " + extractMins;
			}

		}
	}

}
