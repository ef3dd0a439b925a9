using System;

namespace A
{
	/// <summary>
	/// A node placer that arranges the children of a local root in horizontal layers below it.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Nodes on the same layer are aligned according to <see cref="VerticalAlignment"/>. Consecutive layers
	/// are separated by <see cref="LayerSpacing"/>.
	/// </para>
	/// <para>
	/// If <see cref="DendrogramStyle"/> is enabled, all leaves are placed on the bottom-most layer.
	/// </para>
	/// </remarks>
	public class LayeredNodePlacer : NHC
	{
		internal const double DefaultLayerSpacing = 40d;

		/// <summary>
		/// Key of the data provider that maps each node to its layer.
		/// </summary>
		internal static readonly object DP_KEY_DISTANCE_TO_PARENT_MAP = "LayeredNodePlacer.DP_KEY_DISTANCE_TO_PARENT_MAP";

		private NHC.EHC rootAlignment;
		private bool polylineLabeling;
		private bool dendrogramStyle;
		private object id;
		private int routingStyle;
		private double verticalAlignment = 0.5;
		private double busAlignment = 0.3;
		private double layerSpacing = 40d;

		/// <summary>
		/// Creates a new LayeredNodePlacer instance with the given matrix and identifier.
		/// </summary>
		/// <param name="matrix">the modification matrix</param>
		/// <param name="id">
		/// An object that establishes a grouping of placers. Only child nodes whose placer has an equal
		/// identifier are arranged on common layers.
		/// </param>
		public LayeredNodePlacer(NHC.SHC matrix, object id) : base(matrix)
		{
			rootAlignment = NHC.EHC.F;
			this.id = id;
		}

		/// <summary>
		/// Creates a new LayeredNodePlacer instance.
		/// </summary>
		public LayeredNodePlacer() : this(NHC.SHC.S, "TheDefaultKey")
		{}

		/// <summary>
		/// Gets or sets whether all leaves are placed on the bottom-most layer.
		/// </summary>
		public virtual bool DendrogramStyle
		{
			get
			{
				return dendrogramStyle;
			}

			set
			{
				dendrogramStyle = value;
			}
		}

		protected override KUC NE(KSE localRoot)
		{
			return KUC.L;
		}

		protected override FYC PE(KSE localRoot, KUC direction)
		{
			FYC shape = ZE(localRoot);
			if (localRoot.VE == 0)
			{
				AssignPorts(localRoot, (sbyte)direction, shape);
				return shape;
			}
			OBE layers = L.RE(DP_KEY_DISTANCE_TO_PARENT_MAP);
			if (layers == null)
			{
				throw new InvalidOperationException("distances not set!");
			}
			Layer rootLayer = (Layer)layers.Q(localRoot);
			SVC rootExtent = new SVC(HE.G(), L.JC(localRoot));
			// The anchor is the point inside the root's box at the fraction VerticalAlignment of
			// its height; with a top of 10, a height of 30 and the default 0.5 it lies at 25.
			double rootAnchor = rootExtent.K() + rootExtent.V() * verticalAlignment;
			// Everything on the root's layer ends at this line, so the bus is measured from the
			// deepest node of the layer and not from this root alone.
			double layerBottom = rootAnchor + rootLayer.BottomExtent;
			// The bus lies BusAlignment of the spacing below the layer; with the defaults of 40
			// and 0.3 it is 12 below the layer bottom.
			RY busPoint = new RY(0d, layerBottom + layerSpacing * busAlignment);
			HFC.MFC busBend = new HFC.MFC(busPoint);
			FYC childrenShape = null;
			bool skipsLayer = false;
			for (ABE edge = localRoot.AE; edge != null; edge = edge.SE)
			{
				KSE child = edge.G;
				FYC childShape = QE(child);
				Layer childLayer = (Layer)layers.Q(child);
				// Children may sit more than one layer below the root when an intermediate layer
				// is skipped, so the distance comes from the layer list and not from a single
				// spacing.
				double distance = GetLayerDistance(rootLayer, childLayer);
				double childAnchor = rootAnchor + distance;
				SVC childExtent = new SVC(HE.G(), L.JC(child));
				double childOffset = childExtent.K() + childExtent.V() * verticalAlignment;
				// The child's own anchor offset is subtracted so that its anchor, not its top
				// edge, lands on the layer's alignment line.
				childShape.CE(childAnchor - childOffset);
				if (childrenShape != null)
				{
					QU border = childrenShape.F(1);
					// A child that skips a layer, and every child after it, gets a rebuilt border,
					// so that siblings on deeper layers are not pushed apart by the border of a
					// shallower neighbour.
					if (skipsLayer || rootLayer.Index - childLayer.Index < -1)
					{
						// The flag follows the current child, so a later sibling on the next layer
						// switches back to the plain border.
						skipsLayer = rootLayer.Index - childLayer.Index < -1;
						border = new QU(border.D, border.J, border.U);
					}
					childShape.AE(border, chl);
				}
				childShape.W();
				childShape.KE();
				if (childrenShape != null)
				{
					childrenShape.BE(childShape);
				} else
				{
					childrenShape = childShape;
				}
			}
			// The root is aligned only after all children are merged, since its position depends
			// on their combined shape.
			rootAlignment.Z(shape, J, chl);
			shape.KE();
			for (ABE edge = localRoot.AE; edge != null; edge = edge.SE)
			{
				KSE child = edge.G;
				if (IsOrthogonal() || PolylineLabeling || DendrogramStyle)
				{
					FYC childShape = QE(child);
					HFC.DFC connector = AE(edge, childShape);
					// Orthogonal and dendrogram routing both lead every edge through the shared
					// bus bend, so all child edges meet at one height.
					if (IsOrthogonal() || DendrogramStyle)
					{
						connector.L(busBend);
						connector.T(1);
						if (IsOrthogonal())
						{
							connector.R(0);
						}
					}
					connector.T();
				} else
				{
					// Other edges lose their bends and are drawn straight.
					L.ZC(edge).V();
				}
			}
			shape.BE(J);
			AssignPorts(localRoot, (sbyte)direction, shape);
			return shape;
		}

		/// <summary>
		/// Returns the vertical distance between the alignment lines of two layers.
		/// </summary>
		private double GetLayerDistance(Layer parentLayer, Layer childLayer)
		{
			// Each skipped layer adds one more spacing; from layer 2 to layer 4 with extents of 10
			// below and 8 above and a spacing of 40, this gives 10 + 8 + 2 * 40 = 98 before the
			// extents of layer 3 are added.
			double distance = parentLayer.BottomExtent + childLayer.TopExtent + (childLayer.Index - parentLayer.Index) * layerSpacing;
			LayerList layers = parentLayer.Owner;
			for (int i = parentLayer.Index + 1; i < childLayer.Index; i++)
			{
				Layer layer = layers.GetLayer(i);
				distance += layer.BottomExtent + layer.TopExtent;
			}
			return distance;
		}

		private bool IsOrthogonal()
		{
			return routingStyle == 1;
		}

		/// <summary>
		/// Assigns the connector of the local root according to its port constraint and the given direction.
		/// </summary>
		private void AssignPorts(KSE localRoot, sbyte direction, FYC shape)
		{
			// A routing style of 0, or a root with no incoming edge, leaves the connector as it
			// is.
			if (routingStyle == 0 || localRoot.IE == null)
			{
				return;
			}
			RHE constraint = ME(localRoot);
			HFC.JFC ports = IE(localRoot, shape);
			// Each direction maps the port constraint of the incoming edge to fixed connector
			// sides; constraint values missing from a case leave the connector unchanged, except
			// for direction 2, which falls back to side 1.
			switch (direction)
			{
				case 0:
					switch ((sbyte)constraint.J)
					{
						case 2:
							ports.P(0, true);
							ports.T(0, true);
							break;
						case 4:
							ports.R(0, true);
							break;
						case 8:
							ports.T(0, true);
							break;
					}
					break;
				case 1:
					switch ((sbyte)constraint.J)
					{
						case 1:
							ports.L(1, true);
							break;
						case 2:
							ports.P(0, true);
							break;
						case 8:
							ports.T(0, true);
							ports.L(1, true);
							break;
					}
					break;
				case 2:
					switch ((sbyte)constraint.J)
					{
						case 1:
							ports.L(0, true);
							ports.T(1, true);
							break;
						case 2:
							ports.P(0, true);
							ports.T(1, true);
							break;
						case 4:
							ports.R(1, true);
							break;
						default:
							ports.T(1, true);
							break;
					}
					break;
				case 3:
					switch ((sbyte)constraint.J)
					{
						case 1:
							ports.L(0, true);
							break;
						case 2:
							ports.P(0, true);
							break;
						case 4:
							ports.R(0, true);
							ports.L(1, true);
							break;
					}
					break;
				default:
					break;
			}
			shape.W();
		}

		public override FHC LE(DUC layouter, FZE graph, KSE root)
		{
			OBE layers = graph.RE(DP_KEY_DISTANCE_TO_PARENT_MAP);
			// A root that already has a layer was placed by an enclosing processor of the same
			// group, so no second processor is created and the existing layers are reused.
			if (layers != null && layers.Q(root) != null)
			{
				return null;
			}
			if (dendrogramStyle)
			{
				DendrogramProcessor dendrogramProcessor = new DendrogramProcessor(this, layouter, graph, root);
				dendrogramProcessor.Spacing = chl;
				return dendrogramProcessor;
			} else
			{
				DefaultProcessor processor = new DefaultProcessor(this, layouter, graph, root);
				processor.Spacing = chl;
				return processor;
			}
		}

		/// <summary>
		/// Gets or sets the alignment of the local root relative to its children.
		/// </summary>
		public virtual NHC.EHC RootAlignment
		{
			get
			{
				return rootAlignment;
			}

			set
			{
				rootAlignment = value;
			}
		}

		/// <summary>
		/// Gets or sets the relative vertical alignment of nodes within their layer.
		/// </summary>
		public virtual double VerticalAlignment
		{
			get
			{
				return verticalAlignment;
			}

			set
			{
				verticalAlignment = value;
			}
		}

		/// <summary>
		/// Gets the identifier that groups placers whose children share layers.
		/// </summary>
		public virtual object Id
		{
			get
			{
				return id;
			}
		}

		/// <summary>
		/// Gets or sets the distance between two layers.
		/// </summary>
		public virtual double LayerSpacing
		{
			get
			{
				return layerSpacing;
			}

			set
			{
				layerSpacing = value;
			}
		}

		/// <summary>
		/// Gets or sets the routing style of the edges to the children.
		/// </summary>
		public virtual RUC RoutingStyle
		{
			get
			{
				return (RUC)routingStyle;
			}

			set
			{
				routingStyle = (int)value;
			}
		}

		/// <summary>
		/// Gets or sets the relative position of the bus within the space between two layers.
		/// </summary>
		public virtual double BusAlignment
		{
			get
			{
				return busAlignment;
			}

			set
			{
				busAlignment = value;
			}
		}

		/// <summary>
		/// Gets or sets whether edges to the children are routed as polylines.
		/// </summary>
		public virtual bool PolylineLabeling
		{
			get
			{
				return polylineLabeling;
			}

			set
			{
				polylineLabeling = value;
			}
		}

		/// <summary>
		/// Assigns each node of the subtree to the layer below its parent.
		/// </summary>
		internal class DefaultProcessor : FHC
		{
			private DUC layouter;
			private readonly FZE graph;
			private readonly KSE root;
			private double spacing;
			private IEE layerMap;
			private readonly LayeredNodePlacer placer;

			internal DefaultProcessor(LayeredNodePlacer placer, DUC layouter, FZE graph, KSE root)
			{
				this.placer = placer;
				this.layouter = layouter;
				this.graph = graph;
				this.root = root;
			}

			public virtual void Z(WBE placers, WBE map2, WBE map3)
			{
				// The layer map is created only when no enclosing processor has registered one,
				// and only its creator removes it again in Q.
				if (graph.RE(DP_KEY_DISTANCE_TO_PARENT_MAP) == null)
				{
					layerMap = graph.XS();
					graph.LC(DP_KEY_DISTANCE_TO_PARENT_MAP, layerMap);
				}
				CreateLayers(graph.RE(DP_KEY_DISTANCE_TO_PARENT_MAP), placers);
			}

			internal virtual LayerList CreateLayers(OBE layers, WBE placers)
			{
				LayerList layerList = new LayerList(placer, graph);
				layerList.Spacing = spacing;
				VSE stack = new VSE();
				stack.M(root);
				while (stack.Count > 0)
				{
					KSE node = stack.XS();
					Layer layer;
					// Every node except the subtree root goes one layer below its parent, so the
					// parent must already be taken from the stack.
					if (node != root && node.IE != null)
					{
						KSE parent = node.IE.O;
						Layer parentLayer = (Layer)layers.Q(parent);
						layer = parentLayer.Next();
					} else
					{
						layer = layerList.AddLayer(0);
					}
					DUC.MUC nodeShape = layouter.DKE(node);
					FYC shape = new FYC(placer.Q, nodeShape);
					layer.Add(node, shape, placer.Q);
					((GBE)layers).H(node, layer);
					WFC nodePlacer = GetNodePlacer((OBE)placers, node);
					// Only children whose placer has an equal Id share these layers; other
					// subtrees are not descended into and lay out their own layers.
					if (nodePlacer is LayeredNodePlacer && placer.Id.Equals(((LayeredNodePlacer)nodePlacer).Id))
					{
						for (ABE edge = node.AE; edge != null; edge = edge.SE)
						{
							stack.M(edge.G);
						}
					}
				}
				return layerList;
			}

			private WFC GetNodePlacer(OBE placers, KSE node)
			{
				object nodePlacer = placers.Q(node);
				if (!(nodePlacer is WFC))
				{
					// A node with no placer of its own uses the layouter's default placer.
					return layouter.OKE;
				}
				return (WFC)nodePlacer;
			}

			public virtual void Q()
			{
				if (layerMap != null)
				{
					graph.EC(layerMap);
					graph.TC(DP_KEY_DISTANCE_TO_PARENT_MAP);
					layerMap = null;
				}
			}

			public virtual double Spacing
			{
				get
				{
					return spacing;
				}

				set
				{
					spacing = value;
				}
			}
		}

		/// <summary>
		/// Assigns the nodes of the tree to layers such that all leaves share the bottom-most layer.
		/// </summary>
		internal class DendrogramProcessor : FHC
		{
			private DUC layouter;
			private FZE graph;
			private KSE treeRoot;
			private IEE layerMap;
			private int layerCount;
			private double spacing;
			private readonly LayeredNodePlacer placer;

			internal DendrogramProcessor(LayeredNodePlacer placer, DUC layouter, FZE graph, KSE root)
			{
				this.placer = placer;
				this.layouter = layouter;
				this.graph = graph;
				// The depth map is only needed to size the layer array, so it is released right
				// after the tree depth is read.
				IEE depths = graph.XS();
				treeRoot = PCE.Q(graph);
				PCE.G(graph, depths);
				layerCount = depths.J(treeRoot);
				graph.EC(depths);
			}

			public virtual void Z(WBE placers, WBE map2, WBE map3)
			{
				if (graph.RE(DP_KEY_DISTANCE_TO_PARENT_MAP) == null)
				{
					layerMap = graph.XS();
					graph.LC(DP_KEY_DISTANCE_TO_PARENT_MAP, layerMap);
				}
				CreateLayers(graph.RE(DP_KEY_DISTANCE_TO_PARENT_MAP), placers);
			}

			internal virtual LayerList CreateLayers(OBE layers, WBE placers)
			{
				LayerList layerList = new LayerList(placer, graph);
				layerList.Spacing = spacing;
				Layer[] layerArray = new Layer[layerCount];
				for (int i = 0; i < layerCount; i++)
				{
					layerArray[i] = layerList.AddLayer(i);
				}
				VSE nodes = new VSE();
				// On an empty graph no nodes are collected and no layers get nodes.
				if (!graph.CS)
				{
					KSE start = graph.TS;
					for (REE cursor = graph.IS(); cursor.O; cursor.G())
					{
						// The traversal starts at a node without incoming edges, and falls back to
						// the first node when there is none.
						if (cursor.RE.FE == 0)
						{
							start = cursor.RE;
							break;
						}
					}
					UX dfs = new PostOrderCollector(nodes);
					dfs.SE = true;
					dfs.NE(graph, start);
				}
				// The collector puts each finished node in front of the list, so reversing it
				// puts every child before its parent, as the bottom-up rule below needs.
				nodes.WE();
				for (REE cursor = nodes.OS(); cursor.O; cursor.G())
				{
					KSE node = cursor.RE;
					Layer layer;
					if (node.VE == 0)
					{
						// Leaves always take the bottom layer, which is what makes the style a
						// dendrogram.
						layer = layerArray[layerCount - 1];
					} else if (node == treeRoot)
					{
						layer = layerArray[0];
					} else
					{
						int minChildLayer = int.MaxValue;
						for (REE successors = node.YE(); successors.O; successors.G())
						{
							Layer childLayer = (Layer)layers.Q(successors.RE);
							if (childLayer.Index < minChildLayer)
							{
								minChildLayer = childLayer.Index;
							}
						}
						// A parent goes one layer above its highest child; with children on layers
						// 3 and 5 it lands on layer 2. This needs every child to already have a
						// layer.
						layer = layerArray[minChildLayer - 1];
					}
					DUC.MUC nodeShape = layouter.DKE(node);
					FYC shape = new FYC(placer.Q, nodeShape);
					layer.Add(node, shape, placer.Q);
					((GBE)layers).H(node, layer);
				}
				return layerList;
			}

			public virtual void Q()
			{
				if (layerMap != null)
				{
					graph.EC(layerMap);
					graph.TC(DP_KEY_DISTANCE_TO_PARENT_MAP);
					layerMap = null;
				}
			}

			public virtual double Spacing
			{
				get
				{
					return spacing;
				}

				set
				{
					spacing = value;
				}
			}

			/// <summary>
			/// Collects the nodes in the order in which their traversal is finished.
			/// </summary>
			private sealed class PostOrderCollector : UX
			{
				private readonly VSE nodes;

				public PostOrderCollector(VSE nodes)
				{
					this.nodes = nodes;
				}

				protected override void PE(KSE node, int dfsNumber, int componentNumber)
				{
					nodes.V(node);
				}
			}
		}

		/// <summary>
		/// Holds the layers of a subtree in the order of their indices.
		/// </summary>
		internal class LayerList
		{
			private DBE layers;
			private FZE graph;
			private double spacing;
			private readonly LayeredNodePlacer placer;

			internal LayerList(LayeredNodePlacer placer, FZE graph)
			{
				this.placer = placer;
				layers = new IES();
				this.graph = graph;
			}

			/// <summary>
			/// Adds a new layer to the end of the list.
			/// </summary>
			/// <param name="layer">the index of the layer to add</param>
			/// <returns>the instance of the new layer</returns>
			internal virtual Layer AddLayer(int layer)
			{
				Layer li;
				// Layers must be added in index order with no gaps, so that a list position always
				// equals the layer index.
				if (layers.Count != layer)
				{
					throw new InvalidOperationException("Cannot try to create layer with index " + layer + ". First create layer " + layers.Count);
				}
				li = new Layer(layer, this);
				li.Spacing = placer.layerSpacing;
				li.Alignment = placer.verticalAlignment;
				layers.M(li);
				return li;
			}

			/// <summary>
			/// Gets the layer at the given layer index.
			/// </summary>
			/// <param name="layer">the index of the layer to get</param>
			/// <returns>the layer that was found at the given index or <c>null</c></returns>
			internal virtual Layer GetLayer(int layer)
			{
				if (layers.Count > layer)
				{
					return (Layer)layers.NS(layer);
				}
				return null;
			}

			internal Layer GetOrAddLayer(int layer)
			{
				// Only the next missing index can be created this way, because AddLayer rejects
				// gaps.
				if (layers.Count <= layer)
				{
					return AddLayer(layer);
				}
				return (Layer)layers.NS(layer);
			}

			internal virtual FZE Graph
			{
				get
				{
					return graph;
				}
			}

			internal virtual double Spacing
			{
				get
				{
					return spacing;
				}

				set
				{
					spacing = value;
				}
			}

			internal virtual DBE Layers
			{
				get
				{
					return layers;
				}
			}
		}

		/// <summary>
		/// Describes information about a specific layer.
		/// </summary>
		/// <remarks>
		/// It holds the nodes of the layer and the extents of their shapes above and below the alignment line.
		/// </remarks>
		internal class Layer
		{
			private int index;
			private LayerList owner;
			private VSE nodes;
			private double spacing;
			private double topExtent;
			private double bottomExtent;
			private double alignment;

			internal Layer(int index, LayerList owner)
			{
				nodes = new VSE();
				this.owner = owner;
				this.index = index;
			}

			/// <summary>
			/// Adds a node to the current layer and updates the extents of the layer.
			/// </summary>
			/// <param name="node">the node to add to this layer</param>
			/// <param name="shape">the shape of the node</param>
			/// <param name="matrix">the modification matrix</param>
			internal virtual void Add(KSE node, FYC shape, NHC.SHC matrix)
			{
				nodes.M(node);
				SVC extent = new SVC(matrix.G(), owner.Graph.IC(node));
				double anchor = extent.K() + extent.V() * alignment;
				// The extents keep the largest reach of any node above and below the alignment
				// line, so the layer grows with its tallest members and never shrinks.
				double top = anchor - shape.U();
				double bottom = shape.Q() - anchor;
				if (top > topExtent)
				{
					topExtent = top;
				}
				if (bottom > bottomExtent)
				{
					bottomExtent = bottom;
				}
			}

			/// <summary>
			/// Updates the extents of the layer with the shape of the given node enlarged by the given distances.
			/// </summary>
			internal virtual void Add(KSE node, DUC layouter, NHC.SHC matrix, double extraTop, double extraBottom)
			{
				DUC.MUC nodeShape = layouter.DKE(node);
				FYC shape = new FYC(matrix, nodeShape);
				SVC extent = new SVC(matrix.G(), owner.Graph.IC(node));
				double anchor = extent.K() + extent.V() * alignment;
				// The extra distances widen the layer for space that belongs to the node but not
				// to its shape.
				double top = anchor - shape.U() + extraTop;
				double bottom = shape.Q() - anchor + extraBottom;
				if (top > topExtent)
				{
					topExtent = top;
				}
				if (bottom > bottomExtent)
				{
					bottomExtent = bottom;
				}
			}

			/// <summary>
			/// Gets the extent below the alignment line of this layer.
			/// </summary>
			public virtual double BottomExtent
			{
				get
				{
					return bottomExtent;
				}
			}

			/// <summary>
			/// Gets the extent above the alignment line of this layer.
			/// </summary>
			public virtual double TopExtent
			{
				get
				{
					return topExtent;
				}
			}

			/// <summary>
			/// Gets the collection of nodes that are associated with this layer.
			/// </summary>
			internal virtual VSE Nodes
			{
				get
				{
					return nodes;
				}
			}

			/// <summary>
			/// Gets the index of this layer.
			/// </summary>
			internal virtual int Index
			{
				get
				{
					return index;
				}
			}

			/// <summary>
			/// Gets the list this layer belongs to.
			/// </summary>
			internal virtual LayerList Owner
			{
				get
				{
					return owner;
				}
			}

			/// <summary>
			/// Gets or sets the relative vertical alignment of the nodes in this layer.
			/// </summary>
			public virtual double Alignment
			{
				get
				{
					return alignment;
				}

				set
				{
					alignment = value;
				}
			}

			/// <summary>
			/// Returns the layer that follows this one, creating it if necessary.
			/// </summary>
			internal virtual Layer Next()
			{
				return Owner.GetOrAddLayer(index + 1);
			}

			/// <summary>
			/// Returns the distance from the alignment line of this layer to the alignment line of the next layer.
			/// </summary>
			public virtual double GetDistanceToNext()
			{
				// Calling this creates the next layer when it does not exist yet, which is then an
				// empty layer with zero extents.
				Layer next = Next();
				double nextTop = next.TopExtent;
				return BottomExtent + spacing + nextTop;
			}

			/// <summary>
			/// Gets or sets the distance to the next layer.
			/// </summary>
			public virtual double Spacing
			{
				get
				{
					return spacing;
				}

				set
				{
					spacing = value;
				}
			}
		}
	}
}
