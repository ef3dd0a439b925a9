namespace zaldaNia.Layout.Grouping
{
	using zaldaNia.Algorithms;
	using zaldaNia.Algorithms.Geometry;

	/// <summary>
	/// An IGroupBoundsCalculator that supports per-group insets.
	/// </summary>
	/// <remarks>
	/// <para>
	/// An instance of this class queries a data provider of a <see cref="zaldaNia.Layout.LayoutGraph" />
	/// for per-group left, right, upper, and lower insets prior to calculating the <see cref="zaldaNia.Algorithms.Geometry.Rectangle2D" />
	/// of a folder node.
	/// </para>
	/// <para>
	/// If no insets are specified for a group node the specified default insets are used.
	/// </para>
	/// </remarks>
	/// <seealso cref="DefaultInsets"/>
	/// <seealso cref="GroupNodeInsetsDpKey"/>
	/// <seealso cref="zaldaNia.Layout.Grouping.FolderNodeConverter"/>
	public class InsetsGroupBoundsCalculator : IGroupBoundsCalculator
	{
		//////////////////////////////////////////////////////////////////////////////
		// instance fields
		//////////////////////////////////////////////////////////////////////////////

		private object m_groupNodeInsetsDpKey;
		private double m_defaultTop;
		private double m_defaultBottom;
		private double m_defaultLeft;
		private double m_defaultRight;

		private bool m_considerNodeLabels;

		private bool m_considerEdgeLabels;

		private bool m_considerNodeHalos = true;

		//////////////////////////////////////////////////////////////////////////////
		// constructors
		//////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Creates a new instance of InsetsGroupBoundsCalculator with the specified default insets.
		/// </summary>
		/// <param name="insetsDataProviderKey">
		/// the data provider key under which the per-node insets are queried
		/// </param>
		/// <param name="defaultInsets">
		/// the default insets
		/// </param>
		public InsetsGroupBoundsCalculator(object insetsDataProviderKey = null, Insets defaultInsets = null)
		{
			// A null key falls back to the standard group node insets key, so per-group insets are
			// looked up unless the property is later set to null.
			this.m_groupNodeInsetsDpKey = (insetsDataProviderKey != null) ? insetsDataProviderKey : GroupingKeys.GroupNodeInsetsDpKey;
			if (defaultInsets == null)
			{
				// Without explicit default insets every side gets a margin of 15.
				this.m_defaultLeft = this.m_defaultRight = this.m_defaultTop = this.m_defaultBottom = 15;
			}
			else
			{
				this.m_defaultTop = defaultInsets.Top;
				this.m_defaultBottom = defaultInsets.bottom;
				this.m_defaultLeft = defaultInsets.left;
				this.m_defaultRight = defaultInsets.right;
			}
		}

		/// <summary>
		/// Gets or sets whether node labels should be considered for the bounds of the nodes.
		/// </summary>
		public virtual bool ConsiderNodeLabels
		{
			get
			{
				return this.m_considerNodeLabels;
			}
			set
			{
				this.m_considerNodeLabels = value;
			}
		}

		/// <summary>
		/// Gets or sets whether edge labels should be considered for the bounds of the nodes.
		/// </summary>
		public virtual bool ConsiderEdgeLabels
		{
			get
			{
				return this.m_considerEdgeLabels;
			}
			set
			{
				this.m_considerEdgeLabels = value;
			}
		}

		/// <summary>
		/// Gets or sets whether node halos should be considered for the bounds of the nodes.
		/// </summary>
		public virtual bool ConsiderNodeHalos
		{
			get
			{
				return this.m_considerNodeHalos;
			}
			set
			{
				this.m_considerNodeHalos = value;
			}
		}


		//////////////////////////////////////////////////////////////////////////////
		// implementations & overrides
		//////////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// 
		/// 	<para> Template method that calculates the correct bounds for a group. </para> <para> This implementation collects the bounding box of the nodes and edges of the graph and enlarges the bounds according to the <seealso cref="DefaultInsets"/> or the insets specified via the <seealso cref="GroupNodeInsetsDpKey"/>. </para>
		/// </summary>
		/// <param name="graph"> The graph to use. </param>
		/// <param name="groupNode"> The group node to calculate the bounds for. </param>
		/// <param name="children"> A list of all children </param>
		/// <returns> the bounds of the group node that contains all its children with the given insets. </returns>
		public virtual Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
		{
			// The bounds come from every node and edge cursor of the graph, not from the children
			// list, so the graph passed in is expected to hold just the group's contents.
			Rectangle2D childrenBounds = LayoutGraphUtilities.GetBoundingBox(graph, graph.GetNodeCursor(), graph.GetEdgeCursor(), this.ConsiderNodeLabels, this.ConsiderEdgeLabels, this.ConsiderNodeHalos);
			// Enlarging is a separate virtual step so subclasses can change the margins without
			// recomputing the content bounds.
			return CreateEnlargedBounds(graph, groupNode, children, childrenBounds);
		}

		/// <summary>
		/// Template method that creates the result of <seealso cref="CalculateBounds(LayoutGraph, Node, NodeList)"/> from the correct bounds of the specified children.
		/// </summary>
		/// <param name="children"> A list of all children </param>
		/// <param name="graph"> The graph to use. </param>
		/// <param name="groupNode"> The group node to calculate the bounds for. </param>
		/// <param name="bounds"> A structure with bounds that fits the given children </param>
		/// <returns> the bounds of the group node that contains all its children with the given insets. </returns>
		protected internal virtual Rectangle2D CreateEnlargedBounds(LayoutGraph graph, Node groupNode, NodeList children, Rectangle2D bounds)
		{
			// we use default insets by default
			double groupTop = this.m_defaultTop;
			double groupBottom = this.m_defaultBottom;
			double groupRight = this.m_defaultRight;
			double groupLeft = this.m_defaultLeft;
			// but the fields can be overridden by groupNodeInsets
			if (this.m_groupNodeInsetsDpKey != null)
			{
				// Per-group insets replace all four default sides together; a group with no entry,
				// or a null value, keeps the defaults.
				IDataProvider groupNodeInsets = graph.GetDataProvider(this.m_groupNodeInsetsDpKey);
				if (groupNodeInsets != null)
				{
					Insets insets = LangSupport.ToInsets(groupNodeInsets.Get(groupNode));
					if (insets != null)
					{
						groupTop = insets.Top;
						groupBottom = insets.bottom;
						groupLeft = insets.left;
						groupRight = insets.right;
					}
				}
			}

			// enlarge the bounding box with the given insets and retrn the result
			Rectangle2D r = new Rectangle2D();
			// Each side grows outward by its own inset: a 100x40 box at (10,20) with insets top 5,
			// left 3, bottom 7, right 2 becomes 105x52 at (7,15).
			r.SetFrame(bounds.X - groupLeft, bounds.Y - groupTop, bounds.Width + groupLeft + groupRight, bounds.Height + groupTop + groupBottom);
			return r;
		}

		internal virtual Rectangle2D GetNodeBounds(LayoutGraph graph, NodeList nodes)
		{
			// An empty list yields a zero-sized rectangle at the origin rather than failing on the
			// first node.
			if (nodes.IsEmpty())
			{
				return new Rectangle2D(0, 0, 0, 0);
			}
			INodeCursor nc = nodes.Nodes();
			Node node = nodes.FirstNode();

			Rectangle2D ret = new Rectangle2D(graph.GetX(node), graph.GetY(node), graph.GetWidth(node), graph.GetHeight(node));
			// One scratch rectangle is reused for every following node; only its fields change
			// inside the loop.
			Rectangle2D curr = new Rectangle2D(ret.X, ret.Y, ret.Width, ret.Height);

			// add all bounding boxes
			nc.Next();
			while (nc.Ok)
			{
				node = nc.Node;
				// no need to create new objects here
				curr.left = graph.GetX(node);
				curr.top = graph.GetY(node);
				curr.width = graph.GetWidth(node);
				curr.height = graph.GetHeight(node);
				ret.Add(curr);
				nc.Next();
			}

			return ret;
		}

		/// <summary>
		/// Gets or sets the default insets used for folder nodes.
		/// </summary>
		/// <remarks>
		/// Used as fallback insets if no insets are specified per group node.
		/// </remarks>
		/// <seealso cref="GroupNodeInsetsDpKey"/>
		public virtual Insets DefaultInsets
		{
			get
			{
				// Each read returns a new Insets object, so changing the returned object does not
				// change the defaults.
				return new Insets(m_defaultTop, m_defaultLeft, m_defaultBottom, m_defaultRight);
			}
			set
			{
				// Assigning null throws, since the setter reads the sides without a check.
				this.m_defaultTop = value.Top;
				this.m_defaultLeft = value.left;
				this.m_defaultBottom = value.bottom;
				this.m_defaultRight = value.right;
			}
		}

		/// <summary>
		/// Gets or sets the data provider key under which the group node insets are queried.
		/// </summary>
		/// <remarks>
		/// The insets data provider associates <see cref="Insets"/>
		/// instances with group nodes.
		/// </remarks>
		/// <seealso cref="DefaultInsets"/>
		public virtual object GroupNodeInsetsDpKey
		{
			get
			{
				return this.m_groupNodeInsetsDpKey;
			}
			set
			{
				this.m_groupNodeInsetsDpKey = value;
			}
		}
	}
}
