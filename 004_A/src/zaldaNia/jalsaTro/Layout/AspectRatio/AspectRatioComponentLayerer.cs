/*
 * Assigns layers to a graph with several connected components. Each component is first layered on
 * its own by a core layerer into its own layer set. The components, sorted with SizeComparer, are
 * then stacked by LayerPacker into shared layers, each at the offset whose resulting extent
 * deviates least from AspectRatio. When the graph has a grouping-support provider, packing only
 * seeds a node-to-layer map; GroupInfo objects then re-place components inside their groups, and
 * the layer numbers are compacted and written into the caller's layers. AZ stores the graph in a
 * field that the size helpers and all nested classes read, so they need AZ to have run first.
 */
using System;
using System.Collections;
using A;

namespace zaldaNia.jalsaTro.Layout.AspectRatio
{
	/// <summary>
	/// Assigns layers component by component using a core layerer and stacks the components
	/// into common layers so that the result comes close to the desired aspect ratio.
	/// </summary>
	public class AspectRatioComponentLayerer : RNE
	{
		/// <summary>
		/// Gap between neighbouring nodes in a layer and between consecutive layers, in the same
		/// units as node widths and heights, used in every size estimate here.
		/// </summary>
		private const double Spacing = 30d;

		private static readonly MY NoInsets = new MY(0d, 0d, 0d, 0d);

		/// <summary>
		/// Graph of the current AZ call, read by GetInsets, the node size helpers and the nested
		/// packer and group classes.
		/// </summary>
		private FZE graph;

		private RNE coreLayerer;

		private double aspectRatio = 1d;

		/// <summary>
		/// When false, every node counts as 1 wide and 1 high, so sizes reflect node counts rather
		/// than geometry.
		/// </summary>
		private bool considerNodeSizes = true;

		public AspectRatioComponentLayerer(RNE coreLayerer)
		{
			this.coreLayerer = coreLayerer;
		}

		/// <summary>
		/// The layerer that assigns the layers within a single component.
		/// </summary>
		public virtual RNE CoreLayerer
		{
			get
			{
				return coreLayerer;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				coreLayerer = value;
			}
		}

		/// <summary>
		/// Whether the sizes of the nodes are taken into account.
		/// </summary>
		public virtual bool ConsiderNodeSizes
		{
			get
			{
				return considerNodeSizes;
			}
			set
			{
				considerNodeSizes = value;
			}
		}

		/// <summary>
		/// The desired ratio of width to height.
		/// </summary>
		public virtual double AspectRatio
		{
			get
			{
				return aspectRatio;
			}
			set
			{
				aspectRatio = value;
			}
		}

		/// <summary>
		/// Grouping is handled only when a provider exists under the GROUPING_SUPPORT key and its
		/// value for the graph is a VKE with BC set; a missing provider or a null value both mean
		/// no grouping.
		/// </summary>
		private bool IsGroupingSupported(FZE graph)
		{
			OBE provider = graph.RE("AspectRatioComponentLayerer.GROUPING_SUPPORT");
			if (provider == null)
			{
				return false;
			}
			VKE support = (VKE) provider.Q(graph);
			if (support == null)
			{
				return false;
			}
			return support.BC;
		}

		/// <summary>
		/// With a single component the core layerer works directly on the caller's layers.
		/// Otherwise nodes are bucketed into Component objects by their index in componentMap, each
		/// is layered separately, and the components are then packed. The map goes to graph.EC on
		/// both paths.
		/// </summary>
		public virtual void AZ(FZE graph, WVE layers, GVE data)
		{
			this.graph = graph;
			bool groupingSupported = IsGroupingSupported(graph);
			RNE core = CoreLayerer;
			IEE componentMap = graph.XS();
			// Each node's entry in componentMap is used below as an index into an array of
			// componentCount slots.
			int componentCount = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph) graph, componentMap);
			if (componentCount == 1)
			{
				core.AZ(graph, layers, data);
			}
			else
			{
				// The first node seen for an index creates its Component; later nodes with that
				// index are added to it.
				Component[] components = new Component[componentCount];
				for (REE nodes = graph.IS(); nodes.O; nodes.G())
				{
					KSE node = nodes.RE;
					int index = componentMap.J(node);
					if (components[index] != null)
					{
						components[index].Add(node);
					}
					else
					{
						components[index] = new Component(this, node, index);
					}
				}

				// Each component is layered into its own layer set from layers.T(), with hider.Q
				// given the component's id beforehand; hider.G is called once after the loop.
				VDC hider = new VDC(graph, componentMap);
				for (int i = 0; i < componentCount; i++)
				{
					Component component = components[i];
					hider.Q(component.Id);
					component.Layers = layers.T();
					core.AZ(graph, component.Layers, data);
				}
				hider.G();

				JVC.S(components, new SizeComparer(this));
				LayerPacker packer = new LayerPacker(this);
				// Without grouping the packer writes straight into the caller's layers; with
				// grouping it fills a separate set that only serves to seed layerMap.
				WVE targetLayers = groupingSupported ? layers.T() : layers;
				for (int i = 0; i < componentCount; i++)
				{
					packer.Place(components[i], targetLayers);
				}

				if (groupingSupported)
				{
					// layerMap starts as each node's packed layer index; GroupInfo.Arrange reads
					// it and overwrites entries of the components it places.
					IEE layerMap = TJC.L();
					for (int i = 0; i < targetLayers.V(); i++)
					{
						for (REE nodes = targetLayers.R(i).Q.OS(); nodes.O; nodes.G())
						{
							layerMap.G(nodes.RE, i);
						}
					}

					VSE allNodes = new VSE(graph.IS());
					VKE support = (VKE) graph.RE("AspectRatioComponentLayerer.GROUPING_SUPPORT").Q(graph);
					support.W();
					OIC hierarchy = new OIC(graph);
					// There is one GroupInfo per group node plus one for the hierarchy root.
					VSE groups = CollectGroupNodes(hierarchy);
					IEE groupMap = TJC.L();
					for (REE cursor = groups.OS(); cursor.O; cursor.G())
					{
						KSE group = cursor.RE;
						groupMap.H(group, new GroupInfo(this, group, hierarchy));
					}
					GroupInfo rootInfo = new GroupInfo(this, hierarchy.Z, hierarchy);
					AssignComponentsToGroups(components, hierarchy, rootInfo, groupMap);
					// Arrange on a group reads the finished ranges, rows and width of its child
					// groups, so a child must be arranged before its parent. Groups are taken in
					// the order CollectGroupNodes returns, and the root comes last.
					for (REE cursor = groups.OS(); cursor.O; cursor.G())
					{
						GroupInfo info = (GroupInfo) groupMap.Q(cursor.RE);
						info.Arrange(layerMap, groupMap);
					}
					rootInfo.Arrange(layerMap, groupMap);

					// After the nodes are sorted by assigned layer, gaps in the numbering are
					// closed. For example, layers 0, 0, 2, 5 become 0, 0, 1, 2.
					allNodes.XE(new LayerComparer(layerMap));
					int layerIndex = 0;
					int lastLayer = layerMap.J(allNodes.GS());
					for (REE cursor = allNodes.OS(); cursor.O; cursor.G())
					{
						KSE node = cursor.RE;
						int layer = layerMap.J(node);
						if (layer != lastLayer)
						{
							layerIndex++;
							lastLayer = layer;
						}
						layerMap.G(node, layerIndex);
					}
					// layers.K is called for each compacted index with the M value of the packed
					// layer at that index, or the default ORE past the packed count. Each node is
					// then given to the layer at its compacted index.
					for (int i = 0; i <= layerIndex; i++)
					{
						ORE type = i < targetLayers.V() ? targetLayers.R(i).M : default(ORE);
						layers.K(type, i);
					}
					for (REE cursor = allNodes.OS(); cursor.O; cursor.G())
					{
						KSE node = cursor.RE;
						layers.R(layerMap.J(node)).I(node);
					}
					hierarchy.W();
					support.G();
				}
			}
			graph.EC(componentMap);
		}

		/// <summary>
		/// A null node, a missing provider under GIC.T and a null result from MAC.S all yield zero
		/// insets.
		/// </summary>
		internal MY GetInsets(KSE node)
		{
			if (node == null)
			{
				return NoInsets;
			}
			OBE provider = graph.RE(GIC.T);
			MY insets = provider != null ? MAC.S(provider.Q(node)) : null;
			if (insets != null)
			{
				return insets;
			}
			return NoInsets;
		}

		/// <summary>
		/// Keeps the nodes under the hierarchy root for which hierarchy.D holds, in the order left
		/// after WE. That order decides which GroupInfo is arranged first.
		/// </summary>
		private VSE CollectGroupNodes(OIC hierarchy)
		{
			VSE result = new VSE();
			VSE nodes = hierarchy.M(hierarchy.Z);
			nodes.WE();
			for (REE cursor = nodes.OS(); cursor.O; cursor.G())
			{
				KSE node = cursor.RE;
				if (hierarchy.D(node))
				{
					result.M(node);
				}
			}
			return result;
		}

		/// <summary>
		/// A component goes to a group only if all its nodes share one parent. A component spanning
		/// several parents is skipped, so its nodes keep their packed layers and count as ordinary
		/// children of their own groups in ComputeLayerSizes.
		/// </summary>
		private void AssignComponentsToGroups(Component[] components, OIC hierarchy, GroupInfo rootInfo, IEE groupMap)
		{
			for (int i = 0; i < components.Length; i++)
			{
				Component component = components[i];
				VSE nodes = component.Nodes;
				KSE firstParent = hierarchy.I(nodes.GS());
				bool sameParent = true;
				for (REE cursor = nodes.OS(); cursor.O; cursor.G())
				{
					KSE parent = hierarchy.I(cursor.RE);
					if (firstParent == null ? parent != null : !firstParent.Equals(parent))
					{
						sameParent = false;
						break;
					}
				}
				if (!sameParent)
				{
					continue;
				}
				if (firstParent != hierarchy.Z)
				{
					GroupInfo info = (GroupInfo) groupMap.Q(firstParent);
					info.Add(component);
				}
				else
				{
					rootInfo.Add(component);
				}
			}
		}

		internal double GetNodeWidth(KSE node)
		{
			if (!considerNodeSizes)
			{
				return 1d;
			}
			return graph.SN(node);
		}

		internal double GetNodeHeight(KSE node)
		{
			if (!considerNodeSizes)
			{
				return 1d;
			}
			return graph.CN(node);
		}

		/// <summary>
		/// Each ratio's deviation is a factor of at least 1 in either direction, so too wide and
		/// too tall are weighed alike. With AspectRatio 1, a candidate of 2 deviates by 2 and a
		/// current of 0.4 by 2.5, so the candidate wins. Callers accept offset 0 unconditionally,
		/// so the initial bestRatio of 0 is never compared.
		/// </summary>
		internal bool IsBetterRatio(double candidate, double current)
		{
			double candidateDeviation = candidate > aspectRatio ? candidate / aspectRatio : aspectRatio / candidate;
			double currentDeviation = current > aspectRatio ? current / aspectRatio : aspectRatio / current;
			return candidateDeviation < currentDeviation;
		}

		/// <summary>
		/// Orders nodes by their layerMap index, so nodes of one layer end up adjacent for the
		/// renumbering in AZ.
		/// </summary>
		private sealed class LayerComparer : IComparer
		{
			private readonly IEE layerMap;

			public LayerComparer(IEE layerMap)
			{
				this.layerMap = layerMap;
			}

			public int Compare(object o1, object o2)
			{
				return TLE.I(layerMap.J(o1), layerMap.J(o2));
			}
		}

		/// <summary>
		/// Layout state of one group: the layer range its content occupies, one [max height, total
		/// width] row per layer relative to firstLayer, and the overall width and height, which
		/// include insets once Arrange finishes.
		/// </summary>
		private class GroupInfo
		{
			private double[][] layerSizes;
			private int firstLayer;
			private int lastLayer;
			private KSE groupNode;
			private double height;
			private double width;
			private MBE components;
			private OIC hierarchy;
			private int childCount;
			private readonly AspectRatioComponentLayerer owner;

			public GroupInfo(AspectRatioComponentLayerer owner, KSE groupNode, OIC hierarchy)
			{
				this.owner = owner;
				this.groupNode = groupNode;
				this.hierarchy = hierarchy;
				childCount = hierarchy.M(groupNode).Count;
				components = new MBE();
			}

			public virtual void Add(Component component)
			{
				components.M(component);
			}

			/// <summary>
			/// A group without children leaves firstLayer at int.MaxValue and lastLayer at 0, which
			/// Arrange checks before touching rows. Child groups contribute their already computed
			/// range.
			/// </summary>
			private void ComputeLayerRange(IEE layerMap, IEE groupMap)
			{
				firstLayer = int.MaxValue;
				lastLayer = 0;
				for (REE cursor = hierarchy.Q(groupNode).OS(); cursor.O; cursor.G())
				{
					KSE child = cursor.RE;
					if (!hierarchy.D(child))
					{
						int layer = layerMap.J(child);
						firstLayer = Math.Min(firstLayer, layer);
						lastLayer = Math.Max(lastLayer, layer);
					}
					else
					{
						GroupInfo info = (GroupInfo) groupMap.Q(child);
						firstLayer = Math.Min(firstLayer, info.firstLayer);
						lastLayer = Math.Max(lastLayer, info.lastLayer);
					}
				}
			}

			/// <summary>
			/// Nodes marked in handled belong to components attached to this group and are skipped
			/// here because Arrange places them afterwards. A child group adds its full width to
			/// every layer it spans.
			/// </summary>
			private void ComputeLayerSizes(IEE layerMap, IEE handled, IEE groupMap)
			{
				// Evaluate rejects any offset that would need more rows than this.
				int rows = owner.graph.BS + 1;
				layerSizes = (double[][]) MAC.S(typeof(double), rows, 2);
				for (REE cursor = hierarchy.Q(groupNode).OS(); cursor.O; cursor.G())
				{
					KSE child = cursor.RE;
					if (handled.M(child))
					{
						continue;
					}
					if (!hierarchy.D(child))
					{
						int layer = layerMap.J(child) - firstLayer;
						layerSizes[layer][0] = Math.Max(layerSizes[layer][0], owner.GetNodeHeight(child));
						bool empty = layerSizes[layer][1] == 0d;
						layerSizes[layer][1] += owner.GetNodeWidth(child) + (empty ? 0d : Spacing);
					}
					else
					{
						GroupInfo info = (GroupInfo) groupMap.Q(child);
						int shift = info.firstLayer - firstLayer;
						for (int i = 0; i < info.lastLayer + 1 - info.firstLayer; i++)
						{
							int layer = i + shift;
							layerSizes[layer][0] = Math.Max(layerSizes[layer][0], info.layerSizes[i][0]);
							bool empty = layerSizes[layer][1] == 0d;
							layerSizes[layer][1] += info.width + (empty ? 0d : Spacing);
						}
					}
				}
				// Width is the widest row; height sums the row heights with Spacing between rows.
				for (int i = 0; i < lastLayer + 1 - firstLayer; i++)
				{
					width = Math.Max(width, layerSizes[i][1]);
					height += layerSizes[i][0] + (i == 0 ? 0d : Spacing);
				}
			}

			private void MarkComponentNodes(IEE handled)
			{
				for (JU cursor = components.JE(); cursor.O; cursor.G())
				{
					Component component = (Component) cursor.SE;
					for (REE nodes = component.Nodes.OS(); nodes.O; nodes.G())
					{
						KSE node = nodes.RE;
						handled.U(node, true);
					}
				}
			}

			/// <summary>
			/// Offsets run from 0 to lastLayer + 1 - firstLayer; the last one puts the component
			/// just below the range. For example, firstLayer 3 and lastLayer 5 give offsets 0 to 3.
			/// The first offset that fits within the current width and height is taken at once.
			/// Otherwise the best ratio wins, and trying stops when Evaluate runs out of rows.
			/// </summary>
			public virtual void Arrange(IEE layerMap, IEE groupMap)
			{
				IEE handled = TJC.L();
				MarkComponentNodes(handled);
				ComputeLayerRange(layerMap, groupMap);
				ComputeLayerSizes(layerMap, handled, groupMap);
				if (!components.G)
				{
					for (JU cursor = components.JE(); cursor.O; cursor.G())
					{
						Component component = (Component) cursor.SE;
						int bestOffset = 0;
						double bestRatio = 0d;
						int offsetCount = lastLayer + 2 - firstLayer;
						for (int offset = 0; offset < offsetCount; offset++)
						{
							LY size = Evaluate(component, offset);
							if (size == null)
							{
								break;
							}
							if (size.S <= width && size.P <= height)
							{
								bestOffset = offset;
								break;
							}
							double ratio = size.S / size.P;
							if (offset == 0 || owner.IsBetterRatio(ratio, bestRatio))
							{
								bestOffset = offset;
								bestRatio = ratio;
							}
						}
						PlaceComponent(component, bestOffset, layerMap);
					}
					// Placements may have moved nodes in layerMap, so the range is recomputed from
					// the children.
					ComputeLayerRange(layerMap, groupMap);
				}
				// P and T widen the group, and S and L heighten it. S and L also go onto the first
				// and last rows, which a parent group reads through layerSizes.
				MY insets = owner.GetInsets(groupNode);
				width += insets.P + insets.T;
				height += insets.S + insets.L;
				if (firstLayer <= lastLayer)
				{
					layerSizes[0][0] += insets.S;
					layerSizes[lastLayer - firstLayer][0] += insets.L;
				}
			}

			/// <summary>
			/// Merges the component's rows at the offset, growing width and height, and moves each
			/// node's layerMap entry to firstLayer + offset + its own layer index. A row past
			/// lastIndex extends the range by one and adds Spacing.
			/// </summary>
			private void PlaceComponent(Component component, int offset, IEE layerMap)
			{
				int lastIndex = lastLayer - firstLayer;
				double[][] sizes = component.GetLayerSizes();
				for (int i = 0; i < sizes.Length; i++)
				{
					int index = i + offset;
					bool empty = layerSizes[index][1] == 0d;
					layerSizes[index][1] += sizes[i][1] + (empty ? 0d : Spacing);
					width = Math.Max(width, layerSizes[index][1]);
					double growth = sizes[i][0] - layerSizes[index][0];
					if (growth > 0d)
					{
						height += growth;
						layerSizes[index][0] += growth;
					}
					if (index > lastIndex)
					{
						height += Spacing;
						lastLayer++;
						lastIndex++;
					}
				}
				WVE componentLayers = component.Layers;
				for (int i = 0; i < componentLayers.V(); i++)
				{
					XVE layer = componentLayers.R(i);
					for (REE nodes = layer.Q.OS(); nodes.O; nodes.G())
					{
						layerMap.G(nodes.RE, firstLayer + offset + i);
					}
				}
			}

			/// <summary>
			/// Uses the same arithmetic as PlaceComponent on local copies and changes nothing.
			/// Returns null when the component would need rows beyond layerSizes.
			/// </summary>
			private LY Evaluate(Component component, int offset)
			{
				int lastIndex = lastLayer - firstLayer;
				double totalHeight = height;
				double maxWidth = width;
				double[][] sizes = component.GetLayerSizes();
				for (int i = 0; i < sizes.Length; i++)
				{
					int index = i + offset;
					if (index >= layerSizes.Length)
					{
						return null;
					}
					bool empty = layerSizes[index][1] == 0d;
					double layerWidth = layerSizes[index][1] + sizes[i][1] + (empty ? 0d : Spacing);
					maxWidth = Math.Max(maxWidth, layerWidth);
					double growth = sizes[i][0] - layerSizes[index][0];
					if (growth > 0d)
					{
						totalHeight += growth;
					}
					if (index > lastIndex)
					{
						totalHeight += Spacing;
						lastIndex++;
					}
				}
				return new LY(maxWidth, totalHeight);
			}
		}

		/// <summary>
		/// One connected component: its nodes, its componentMap index as Id, its own layering, and
		/// cached per-layer rows that the Layers setter invalidates.
		/// </summary>
		private class Component
		{
			private VSE nodes;
			private object id;
			private WVE layers;
			private double[][] layerSizes;
			private readonly AspectRatioComponentLayerer owner;
			private bool dirty = true;

			public Component(AspectRatioComponentLayerer owner, KSE node, int id)
			{
				this.owner = owner;
				nodes = new VSE(node);
				this.id = id;
			}

			public virtual object Id
			{
				get
				{
					return id;
				}
			}

			public virtual WVE Layers
			{
				get
				{
					return layers;
				}
				set
				{
					layers = value;
					dirty = true;
				}
			}

			public virtual VSE Nodes
			{
				get
				{
					return nodes;
				}
			}

			public virtual void Add(KSE node)
			{
				nodes.M(node);
			}

			/// <summary>
			/// Squared diagonal of the stacked extent. Rows 20 and 40 high and 100 and 50 wide give
			/// height 20 + 30 + 40 = 90 and width 100, so 8100 + 10000 = 18100. Without layers it
			/// is 0.
			/// </summary>
			public virtual double SquaredSize
			{
				get
				{
					double totalHeight = 0d;
					double maxWidth = 0d;
					GetLayerSizes();
					if (layerSizes != null)
					{
						for (int i = 0; i < layers.V(); i++)
						{
							if (i > 0)
							{
								totalHeight += Spacing;
							}
							totalHeight += layerSizes[i][0];
							maxWidth = Math.Max(maxWidth, layerSizes[i][1]);
						}
					}
					return totalHeight * totalHeight + maxWidth * maxWidth;
				}
			}

			/// <summary>
			/// Row width includes Spacing between nodes, so nodes 40 and 60 wide give 40 + 60 + 30
			/// = 130. The rows stay cached until Layers is reassigned.
			/// </summary>
			public virtual double[][] GetLayerSizes()
			{
				if (layers == null)
				{
					return null;
				}
				if (!dirty)
				{
					return layerSizes;
				}
				layerSizes = (double[][]) MAC.S(typeof(double), layers.V(), 2);
				for (int i = 0; i < layers.V(); i++)
				{
					XVE layer = layers.R(i);
					double maxHeight = 0d;
					double totalWidth = 0d;
					for (QEE cell = layer.Q.LE; cell != null; cell = cell.T())
					{
						KSE node = (KSE) cell.K;
						maxHeight = Math.Max(maxHeight, owner.GetNodeHeight(node));
						totalWidth += owner.GetNodeWidth(node);
					}
					layerSizes[i][0] = maxHeight;
					layerSizes[i][1] = totalWidth + (layer.Q.Count - 1) * Spacing;
				}
				dirty = false;
				return layerSizes;
			}
		}

		private class SizeComparer : IComparer
		{
			private readonly AspectRatioComponentLayerer owner;

			internal SizeComparer(AspectRatioComponentLayerer owner)
			{
				this.owner = owner;
			}

			public virtual int Compare(object o1, object o2)
			{
				Component first = (Component) o1;
				Component second = (Component) o2;
				// Arguments go to TLE.I as second then first, inverting the order that first then
				// second would give.
				return TLE.I(second.SquaredSize, first.SquaredSize);
			}
		}

		/// <summary>
		/// Keeps per-layer width and height totals and the overall extent, so each further
		/// component can be tried at every offset without re-measuring earlier ones.
		/// </summary>
		private class LayerPacker
		{
			private double[] layerWidths;
			private double[] layerHeights;
			private double height;
			private double width;
			private int layerCount;
			private readonly AspectRatioComponentLayerer owner;

			public LayerPacker(AspectRatioComponentLayerer owner)
			{
				this.owner = owner;
				layerWidths = new double[owner.graph.BS];
				layerHeights = new double[owner.graph.BS];
			}

			/// <summary>
			/// The current size of the packed layers.
			/// </summary>
			public virtual LY Size
			{
				get
				{
					return new LY(width, height);
				}
			}

			/// <summary>
			/// Offsets from 0 through the current layer count are tried, and the last one stacks
			/// below all layers. An offset that leaves the packed size unchanged is taken at once.
			/// Example: at 200 by 100 with layer 0 at width 120 and height 40, a one-layer
			/// component 50 wide and 30 high at offset 0 gives 120 + 30 + 50 = 200 with no height
			/// growth.
			/// </summary>
			public virtual void Place(Component component, WVE layers)
			{
				WVE componentLayers = component.Layers;
				if (componentLayers.V() == 0)
				{
					return;
				}
				if (layers.V() == 0)
				{
					Apply(componentLayers, layers, 0);
					return;
				}
				double[][] sizes = component.GetLayerSizes();
				double bestRatio = 0d;
				int bestOffset = 0;
				for (int offset = 0; offset <= layers.V(); offset++)
				{
					LY size = Evaluate(sizes, layers, offset);
					if (size.S == width && size.P == height)
					{
						bestOffset = offset;
						break;
					}
					double ratio = size.S / size.P;
					if (offset == 0 || owner.IsBetterRatio(ratio, bestRatio))
					{
						bestOffset = offset;
						bestRatio = ratio;
					}
				}
				Apply(componentLayers, layers, bestOffset);
			}

			/// <summary>
			/// Each layer the component adds beyond the existing ones costs a Spacing of height,
			/// except the very first layer of all.
			/// </summary>
			private LY Evaluate(double[][] sizes, WVE layers, int offset)
			{
				double totalHeight = height;
				double maxWidth = width;
				int existingLayers = layers.V();
				for (int i = 0; i < sizes.Length; i++)
				{
					int index = i + offset;
					for (; existingLayers <= index; existingLayers++)
					{
						if (existingLayers > 0)
						{
							totalHeight += Spacing;
						}
					}
					// A layer counts as empty only while both its width and height are 0, which
					// decides whether a Spacing gap precedes the component's row.
					bool empty = layerHeights[index] == 0d && layerWidths[index] == 0d;
					double layerWidth = layerWidths[index] + sizes[i][1] + (empty ? 0d : Spacing);
					maxWidth = Math.Max(maxWidth, layerWidth);
					double growth = sizes[i][0] - layerHeights[index];
					if (growth > 0d)
					{
						totalHeight += growth;
					}
				}
				return new LY(maxWidth, totalHeight);
			}

			/// <summary>
			/// Appends layers with the source layer's M value until the index exists, then passes
			/// each node to target.I while updating layerWidths, layerHeights, width and height.
			/// </summary>
			private void Apply(WVE componentLayers, WVE layers, int offset)
			{
				for (int i = 0; i < componentLayers.V(); i++)
				{
					XVE source = componentLayers.R(i);
					int index = i + offset;
					while (layers.V() <= index)
					{
						layers.K(source.M, layers.V());
						if (layerCount > 0)
						{
							height += Spacing;
						}
						layerCount++;
					}
					XVE target = layers.R(index);
					double maxHeight = 0d;
					for (QEE cell = source.Q.LE; cell != null; cell = cell.T())
					{
						KSE node = (KSE) cell.K;
						maxHeight = Math.Max(maxHeight, owner.GetNodeHeight(node));
						if (!target.Q.G)
						{
							layerWidths[index] += Spacing;
						}
						layerWidths[index] += owner.GetNodeWidth(node);
						target.I(node);
					}
					double growth = maxHeight - layerHeights[index];
					if (growth > 0d)
					{
						layerHeights[index] += growth;
						height += growth;
					}
					width = Math.Max(width, layerWidths[index]);
				}
			}
		}
	}
}
