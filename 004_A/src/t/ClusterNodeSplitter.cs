/*
 * Prepares a cluster graph for node splitting and reverses that work afterwards. The constructor
 * always registers a border-info map under BorderInfoKey, and registers an insets map under
 * InsetsKey only when the graph provides data under xv.T. LI builds the YGi splitter over
 * clusterGraph.d() and feeds it nodes, representatives and selected edges. It then attaches copier
 * listeners that carry each map's value from a node to its split parts and from parts to a merged
 * node. LC reverses this and needs LI to have run first, since it calls into splitter.
 */
namespace T
{
	/// <summary>
	/// Splits grouped nodes and carries their insets and border information over to the split nodes.
	/// </summary>
	internal sealed partial class ClusterNodeSplitter : lJ
	{
		private Yxs clusterGraph;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private YxR partition;
		private YGi splitter;
		private Yl insetsProvider;
		private fY insetsMap;
		private fY borderInfoMap;
		private YGs insetsListener;
		private YGs borderInfoListener;

		public ClusterNodeSplitter(Yxs clusterGraph, fB nodes)
		{
			this.clusterGraph = clusterGraph;
			q = nodes;
			graph = clusterGraph.d();
			// Without this provider, insetsMap stays null, and LI and LC then skip everything that
			// concerns insets.
			insetsProvider = graph.mg(xv.T);
			if (insetsProvider != null)
			{
				insetsMap = graph.xO();
				graph.W((object)InsetsKey, (Yl)insetsMap);
			}
			borderInfoMap = graph.xO();
			graph.W((object)BorderInfoKey, (Yl)borderInfoMap);
			partition = clusterGraph.e();
		}

		public void s(YGi value)
		{
		}

		public void t(int value)
		{
		}

		public void LI()
		{
			YxZ.G(clusterGraph, q);
			clusterGraph.E();
			YxD.k(new SplitterCallback(this), partition);
			clusterGraph.xG();
			// Every node of clusterGraph.d() is paired with clusterGraph.E(node), and the nodes
			// for which F holds are also passed to splitter.E.
			splitter = new YGi(clusterGraph.d());
			for (fp nodeCursor = clusterGraph.d().xx(); nodeCursor.X; nodeCursor.v())
			{
				YZ node = nodeCursor.k;
				YZ representative = clusterGraph.E(node);
				((YYf)splitter).Q(node, representative);
				if (clusterGraph.F(node))
				{
					splitter.E(node);
				}
			}
			for (fN edgeCursor = graph.xG(); edgeCursor.X; edgeCursor.v())
			{
				fU edge = edgeCursor.T;
				// Only edges for which eH or ex holds are handed to the splitter.
				if (clusterGraph.eH(edge) || clusterGraph.ex(edge))
				{
					splitter.eC(edge);
				}
			}
			splitter.B();
			// Listeners are attached after splitter.B and before the final splitter.d call.
			if (insetsMap != null)
			{
				insetsListener = new InsetsCopier(insetsMap);
				splitter.b(insetsListener);
			}
			borderInfoListener = new BorderInfoCopier(borderInfoMap);
			splitter.b(borderInfoListener);
			// The root comes from partition.gy().it().h, and its node is the first one of
			// clusterGraph.NZ(root.a()).
			Yxh root = (Yxh)partition.gy().it().h;
			YZ rootNode = clusterGraph.NZ(root.a()).X().k;
			splitter.d(splitter.Q(rootNode));
		}

		public YGi u()
		{
			return splitter;
		}

		/// <summary>
		/// Undoes LI by releasing the maps, detaching the listeners and restoring the nodes through
		/// YNN.k.
		/// </summary>
		public void LC()
		{
			if (insetsMap != null)
			{
				graph.WK(insetsMap);
			}
			if (insetsListener != null)
			{
				splitter.a(insetsListener);
			}
			if (borderInfoListener != null)
			{
				splitter.a(borderInfoListener);
			}
			// borderInfoMap is always released, while the insets map is released only when it was
			// created.
			graph.WK(borderInfoMap);
			splitter.P();
			YNN.k(clusterGraph, q);
		}

		/// <summary>
		/// These keys are how InsetsConstraintStage finds the two maps on the graph.
		/// </summary>
		public static readonly string InsetsKey = "y.layout.orthogonal.cluster.NodeSplitter.INSETS_KEY";
		public static readonly string BorderInfoKey = "y.layout.orthogonal.cluster.NodeSplitter.BORDER_INFO_KEY";

		private sealed class SplitterCallback : YxE
		{
			private readonly ClusterNodeSplitter owner;

			internal SplitterCallback(ClusterNodeSplitter owner)
			{
				this.owner = owner;
			}
		}

		internal sealed class InsetsCopier : YGs
		{
			internal fY map;

			internal InsetsCopier(fY map)
			{
				this.map = map;
			}

			/// <summary>
			/// Gives every part the value that the original node holds in the map.
			/// </summary>
			public void Lg(YZ original, YZ[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					map.U(parts[i], map.S(original));
				}
			}

			/// <summary>
			/// The merged node takes the value stored for the first part node.
			/// </summary>
			public void LH(YZ[] parts, YZ merged)
			{
				map.U(merged, map.S(parts[0]));
			}

			public void xJ(YZ node, Face[] before, Face[] after)
			{
			}

			public void xg(YZ node, Face[] before, Face[] after)
			{
			}
		}

		internal sealed class BorderInfoCopier : YGs
		{
			internal fY map;

			internal BorderInfoCopier(fY map)
			{
				this.map = map;
			}

			/// <summary>
			/// Same copying as InsetsCopier, applied to the border-info map.
			/// </summary>
			public void Lg(YZ original, YZ[] parts)
			{
				for (int i = 0; i < parts.Length; i++)
				{
					map.U(parts[i], map.S(original));
				}
			}

			public void LH(YZ[] parts, YZ merged)
			{
				map.U(merged, map.S(parts[0]));
			}

			public void xJ(YZ node, Face[] before, Face[] after)
			{
			}

			public void xg(YZ node, Face[] before, Face[] after)
			{
			}
		}
	}
}
