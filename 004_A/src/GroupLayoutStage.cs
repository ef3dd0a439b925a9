/*
 * Pins group nodes marked as fixed during an organic layout and keeps their members inside them.
 * AssignLayer does nothing on a flat graph. Otherwise it first gives each fixed group an inner
 * containment calculator and an outer rounded-rectangle force. It then links each outer force to
 * the list of its nearest fixed ancestor, or to a shared root list. Next it maps every other node
 * to one of those lists and sets preferred lengths for edges that meet fixed groups. The map is
 * served through PresetProviderStage, which is added as a force model and stays registered until
 * ReleaseState removes it and disposes the map.
 */
using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grouping;


internal class GroupLayoutStage : ILayerAssigner
{
	private readonly OrganicLayouter layouter;

	/// <summary>
	/// Maps each node that is not a pinned fixed group to a calculator list. The map is created on
	/// every non-flat run and is read after AssignLayer returns, so only ReleaseState disposes it.
	/// </summary>
	private INodeMap nodeCalculators;

	private PresetProviderStage presetProvider;

	internal GroupLayoutStage(OrganicLayouter layouter)
	{
		this.layouter = layouter;
	}

	/// <summary>
	/// When the graph has no fixed-group data, a constant provider is returned, so every group node
	/// counts as fixed.
	/// </summary>
	private IDataProvider GetFixedGroupProvider(LayoutGraph graph)
	{
		IDataProvider result = graph.GetDataProvider(FixedGroupLayout.FixedGroupNodeDpKey);
		if (result == null)
		{
			result = global::zaldaNia.Algorithms.Util.DataProviders.CreateConstantDataProvider(true);
		}
		return result;
	}

	public virtual void AssignLayer(OrganicLayoutContext context, OrganicLayoutState state)
	{
		LayoutGraph graph = state.GetLayoutGraph();
		if (GroupingSupport.IsFlat(graph))
		{
			return;
		}
		IDataProvider insetsProvider = graph.GetDataProvider(GroupingKeys.GroupNodeInsetsDpKey);
		nodeCalculators = graph.CreateNodeMap();
		GroupingSupport grouping = new GroupingSupport(graph);
		INodeMap innerCalculators = graph.CreateNodeMap();
		INodeMap outerCalculators = graph.CreateNodeMap();
		ObjectArrayList rootCalculators = new ObjectArrayList();
		// These insets are used when no insets provider is registered or it yields null for a
		// group.
		Insets defaultInsets = new Insets(5.0, 5.0, 5.0, 5.0);
		IDataProvider fixedGroups = GetFixedGroupProvider(graph);
		int fixedGroupCount = 0;
		INodeCursor nodeCursor = graph.GetNodeCursor();
		while (nodeCursor.Ok)
		{
			Node node = nodeCursor.Node;
			if (grouping.IsGroupNode(node) && fixedGroups.GetBool(node))
			{
				fixedGroupCount++;
				Insets insets = defaultInsets;
				if (insetsProvider != null)
				{
					Insets groupInsets = LangSupport.ToInsets(insetsProvider.Get(node));
					if (groupInsets != null)
					{
						insets = groupInsets;
					}
				}
				// The inner region is the group box shrunk by its insets. For example, a 100x60
				// group at (0,0) with 5 on each side gives an inner box of (5,5,90,50), and the
				// margin is min(90,50)/10 = 5.
				double innerX = graph.GetX(node) + insets.left;
				double innerY = graph.GetY(node) + insets.Top;
				double innerWidth = graph.GetWidth(node) - insets.left - insets.right;
				double innerHeight = graph.GetHeight(node) - insets.Top - insets.bottom;
				double margin = Math.Min(innerWidth, innerHeight) / 10.0;
				// The group's own containment calculator is the first entry of its inner list. The
				// second pass adds the outer forces of nested fixed groups to the same list.
				WeightedCalculator innerCalculator = new WeightedCalculator(new RectangleRegion(innerX, innerY, innerWidth, innerHeight, margin), WeightedCalculator.ConstantCurve, 0.0, 1.0);
				innerCalculator.Factor = 10.0;
				ObjectArrayList childCalculators = new ObjectArrayList(1);
				childCalculators.Add(innerCalculator);
				innerCalculators.Set(node, childCalculators);
				// The outer force covers the group box grown by the margin on every side and uses
				// the margin as its corner radius. For the example above that is (-5,-5,110,70)
				// with radius 5.
				WeightedCalculator outerCalculator = new WeightedCalculator(new RoundedRectangleForce(graph.GetX(node) - margin, graph.GetY(node) - margin, graph.GetWidth(node) + 2.0 * margin, graph.GetHeight(node) + 2.0 * margin, margin), WeightedCalculator.DefaultCurve, 0.0, 1.0);
				outerCalculator.TimeModel = WeightedCalculator.SteepCurve;
				outerCalculator.Factor = 10.0;
				outerCalculators.Set(node, outerCalculator);
				// The group is pinned in the layout state. The member pass below skips nodes that
				// are both pinned and fixed groups, so these get no calculator list.
				state.GetNodeData(node).SetEnergy(1.0);
				state.GetNodeData(node).SetFixed(true);
			}
			nodeCursor.Next();
		}
		// Second pass: a fixed group's outer force joins the inner list of its nearest fixed
		// ancestor, or the root list shared by nodes that have none. Nested groups then repel
		// each other inside the parent. This needs every group's calculators from the first pass.
		if (fixedGroupCount > 0)
		{
			INodeCursor groupCursor = graph.GetNodeCursor();
			while (groupCursor.Ok)
			{
				Node group = groupCursor.Node;
				if (grouping.IsGroupNode(group) && fixedGroups.GetBool(group))
				{
					Node ancestor;
					// The search climbs parents until it reaches a fixed group or the grouping
					// root. A fixed group whose parents are all unfixed therefore lands in the
					// root list.
					for (ancestor = grouping.GetParent(group); ancestor != grouping.Root; ancestor = grouping.GetParent(ancestor))
					{
						if (fixedGroups.GetBool(ancestor))
						{
							break;
						}
					}
					if (ancestor != grouping.Root)
					{
						((ObjectArrayList)innerCalculators.Get(ancestor)).Add(outerCalculators.Get(group));
					}
					else
					{
						rootCalculators.Add(outerCalculators.Get(group));
					}
				}
				groupCursor.Next();
			}
		}
		if (fixedGroupCount > 0)
		{
			INodeCursor memberCursor = graph.GetNodeCursor();
			while (memberCursor.Ok)
			{
				Node member = memberCursor.Node;
				// A node that is not pinned, or not a fixed group, gets the list of its nearest
				// fixed ancestor. So its force set is that ancestor's containment plus the outer
				// forces of its fixed sibling groups.
				if (!state.GetNodeData(member).IsFixed() || !fixedGroups.GetBool(member))
				{
					Node ancestor;
					for (ancestor = grouping.GetParent(member); ancestor != grouping.Root; ancestor = grouping.GetParent(ancestor))
					{
						if (fixedGroups.GetBool(ancestor))
						{
							break;
						}
					}
					if (ancestor != grouping.Root)
					{
						nodeCalculators.Set(member, innerCalculators.Get(ancestor));
					}
					else
					{
						nodeCalculators.Set(member, rootCalculators);
					}
				}
				memberCursor.Next();
			}
			IEdgeCursor edgeCursor = graph.GetEdgeCursor();
			while (edgeCursor.Ok)
			{
				Edge edge = edgeCursor.Edge;
				// Only edges that GroupingSupport does not count as normal get a preferred length
				// here. All other edges keep the length set by earlier stages.
				if (!grouping.IsNormalEdge(edge))
				{
					Node source = edge.Source;
					Node target = edge.Target;
					Node sourceParent = grouping.GetParent(source);
					Node targetParent = grouping.GetParent(target);
					bool sourceInFixedGroup = sourceParent != grouping.Root && fixedGroups.GetBool(sourceParent);
					bool targetInFixedGroup = targetParent != grouping.Root && fixedGroups.GetBool(targetParent);
					// When an edge joins two different fixed groups, its preferred length is the
					// distance between their centers. For example, centers (50,30) and (150,30)
					// give 100.
					if (sourceInFixedGroup && targetInFixedGroup && targetParent != sourceParent)
					{
						double sourceCenterX = graph.GetCenterX(sourceParent);
						double sourceCenterY = graph.GetCenterY(sourceParent);
						double targetCenterX = graph.GetCenterX(targetParent);
						double targetCenterY = graph.GetCenterY(targetParent);
						double distance = Math.Sqrt((targetCenterX - sourceCenterX) * (targetCenterX - sourceCenterX) + (targetCenterY - sourceCenterY) * (targetCenterY - sourceCenterY));
						state.GetEdgeData(edge).SetPreferredLength(distance);
					}
					else if (targetInFixedGroup && sourceParent == grouping.Root)
					{
						double halfWidth = graph.GetWidth(targetParent) / 2.0;
						double halfHeight = graph.GetHeight(targetParent) / 2.0;
						double halfDiagonal = Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
						state.GetEdgeData(edge).SetPreferredLength(halfDiagonal * 0.3);
					}
					else if (targetParent == grouping.Root && sourceInFixedGroup)
					{
						double halfWidth = graph.GetWidth(sourceParent) / 2.0;
						double halfHeight = graph.GetHeight(sourceParent) / 2.0;
						double halfDiagonal = Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
						state.GetEdgeData(edge).SetPreferredLength(halfDiagonal * 0.3);
					}
				}
				edgeCursor.Next();
			}
			// The stage is only registered when at least one fixed group exists. With none,
			// presetProvider stays null and ReleaseState has nothing to remove from the layouter.
			presetProvider = new PresetProviderStage(nodeCalculators);
			layouter.AddForceModel(presetProvider);
		}
		// Only the per-group maps are disposed here. nodeCalculators still holds references to the
		// inner lists, and those lists are plain objects that live on after their map is gone.
		graph.DisposeNodeMap(innerCalculators);
		graph.DisposeNodeMap(outerCalculators);
		grouping.Dispose();
	}

	/// <summary>
	/// This must be called after the layout. It frees the map built by AssignLayer and unregisters
	/// the force model, so the next run starts with no leftover calculators.
	/// </summary>
	internal virtual void ReleaseState(OrganicLayoutState state)
	{
		if (nodeCalculators != null)
		{
			state.GetLayoutGraph().DisposeNodeMap(nodeCalculators);
			nodeCalculators = null;
		}
		if (presetProvider != null)
		{
			layouter.RemoveForceModel(presetProvider);
			presetProvider = null;
		}
	}

	/// <summary>
	/// Serves a prebuilt node map as the stage's data provider. It hands out the same instance on
	/// every call, whatever graph is passed in.
	/// </summary>
	internal class PresetProviderStage : DataProviderStep
	{
		private IDataProvider provider;

		internal PresetProviderStage(IDataProvider provider)
		{
			this.provider = provider;
		}

		protected override IDataProvider CreateDataProvider(LayoutGraph graph)
		{
			return provider;
		}
	}

	internal class RoundedRectangleForce : IPathCalculator
	{
		private double width;

		private double height;

		private double x;

		private double y;

		private double centerX;

		private double centerY;

		/// <summary>
		/// The cached center is recomputed from the new bounds. Each single-value setter below also
		/// refreshes its own center coordinate.
		/// </summary>
		public virtual void SetBounds(double x, double y, double width, double height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			centerX = this.x + this.width / 2.0;
			centerY = this.y + this.height / 2.0;
		}

		public virtual double CornerRadius
		{
			get
			{
				return cornerRadius;
			}
			set
			{
				cornerRadius = value;
			}
		}

		public virtual double Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
				centerY = y + value / 2.0;
			}
		}

		public virtual double Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
				centerX = x + value / 2.0;
			}
		}

		public virtual double X
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
				centerX = value + width / 2.0;
			}
		}

		public virtual double Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
				centerY = value + height / 2.0;
			}
		}

		private double cornerRadius = 50.0;

		public RoundedRectangleForce()
		{
			centerX = x + width / 2.0;
			centerY = y + height / 2.0;
		}

		public RoundedRectangleForce(double x, double y, double width, double height, double cornerRadius)
		{
			centerX = this.x + this.width / 2.0;
			centerY = this.y + this.height / 2.0;
			SetBounds(x, y, width, height);
			this.cornerRadius = cornerRadius;
		}

		/// <summary>
		/// The returned vector depends on where the node's target lies relative to the box, which
		/// is checked from the center outward. Inside the core, which is shrunk by the corner
		/// radius, the raw center offset is returned. In a side band, the distance to that edge is
		/// divided by the radius. In a corner zone, a weighted offset is returned. Outside the box,
		/// the target is reset. When width or height is not positive, the target is returned
		/// unchanged.
		/// </summary>
		public virtual ISegmentMetrics CalculatePath(INodeView node, OrganicLayoutContext context, ILayoutTarget target)
		{
			ISegmentMetrics position = node.GetTarget();
			if (!(width <= 0.0) && height > 0.0)
			{
				double innerWidth = width - 2.0 * cornerRadius;
				double innerHeight = height - 2.0 * cornerRadius;
				double dx = position.X() - centerX;
				double dy = position.Y() - centerY;
				if (!(Math.Abs(dx) > width / 2.0) && Math.Abs(dy) <= height / 2.0)
				{
					if (Math.Abs(dx) <= innerWidth / 2.0 && Math.Abs(dy) <= innerHeight / 2.0)
					{
						target.SetPosition(dx, dy, 0.0);
						target.Clear();
						return target;
					}
					double offsetX = 0.0;
					double offsetY = 0.0;
					// With width 110, height 70 and radius 5, the core half-extents are 50 and 30.
					// A point at dx=53, dy=0 has offsetX = 55-53 = 2, so the result is (0.4, 0,
					// 0).
					if (dx > innerWidth / 2.0)
					{
						offsetX = width / 2.0 - dx;
						if (Math.Abs(dy) <= innerHeight / 2.0)
						{
							target.SetPosition(offsetX / cornerRadius, 0.0, 0.0);
							return target;
						}
					}
					else if (dx < -innerWidth / 2.0)
					{
						offsetX = -width / 2.0 - dx;
						if (Math.Abs(dy) <= innerHeight / 2.0)
						{
							target.SetPosition(offsetX / cornerRadius, 0.0, 0.0);
							return target;
						}
					}
					if (dy > innerHeight / 2.0)
					{
						offsetY = height / 2.0 - dy;
						if (Math.Abs(dx) <= innerWidth / 2.0)
						{
							target.SetPosition(0.0, offsetY / cornerRadius, 0.0);
							return target;
						}
					}
					else if (dy < -innerHeight / 2.0)
					{
						offsetY = -height / 2.0 - dy;
						if (Math.Abs(dx) <= innerWidth / 2.0)
						{
							target.SetPosition(0.0, offsetY / cornerRadius, 0.0);
							return target;
						}
					}
					// A corner point such as dx=53, dy=33 has offsets (2,2), which gives cornerX =
					// cornerY = 3 and a distance of about 4.24. That is under the radius 5, so the
					// weight is 1-4.24/5 ≈ 0.15. A distance over the radius means the point lies
					// beyond the rounded corner, so the target is reset.
					double cornerX = cornerRadius - Math.Abs(offsetX);
					double cornerY = cornerRadius - Math.Abs(offsetY);
					double cornerDistance = Math.Sqrt(cornerX * cornerX + cornerY * cornerY);
					if (cornerDistance > cornerRadius)
					{
						target.Reset();
						return target;
					}
					target.SetPosition(offsetX, offsetY, 0.0);
					target.Clear();
					target.SetWeight(1.0 - cornerDistance / cornerRadius);
					return target;
				}
				target.Reset();
				return target;
			}
			return target;
		}
	}
}
