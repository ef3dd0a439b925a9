namespace zaldaNia.Layout
{
	using Node = zaldaNia.Algorithms.Node;
	using NodeDpKey = zaldaNia.Algorithms.NodeDpKey<NodeHalo>;
	using YRectangle = zaldaNia.Algorithms.Geometry.YRectangle;


	/// <summary>
	/// A class that encapsulates information about free space around a node.
	/// </summary>
	/// <remarks>
	/// Nodes with a non-zero NodeHalo instance are subject to keeping a larger distance to other nodes which may
	/// be beneficial when they carry labels and overlapping with other graph elements needs to be avoided.
	/// <para>
	/// Furthermore, information stored in node halos is taken into account when potted locations for node labels are calculated.
	/// </para>
	/// </remarks>
	public sealed class NodeHalo
	{
		/// <summary>
		/// Registers a node map used to store the halo information under the key <see cref="NodeHaloDpKey"/>.
		/// </summary>
		/// <remarks>
		/// Clients may use this information in layout implementations in order to keep a user-specified member
		/// distance to other elements.
		/// </remarks>
		public static readonly NodeDpKey NodeHaloDpKey = new NodeDpKey(typeof(NodeHalo), "NodeHaloDpKey");

		/// <summary>
		/// Shared singleton instance representing a zero halo.
		/// </summary>
		public static readonly NodeHalo ZeroHalo = Create(0d);
		/// <summary>
		/// Distance to keep between the top node boundary and other graph elements.
		/// </summary>
		public readonly double Top;

		/// <summary>
		/// Distance to keep between the left node boundary and other graph elements.
		/// </summary>
		public readonly double left;

		/// <summary>
		/// Distance to keep between the bottom node boundary and other graph elements.
		/// </summary>
		public readonly double bottom;

		/// <summary>
		/// Distance to keep between the right node boundary and other graph elements.
		/// </summary>
		public readonly double right;

		// Callers read the three sides also under capitalized names.
		public double Left { get { return this.left; } }

		public double Bottom { get { return this.bottom; } }

		public double Right { get { return this.right; } }

		/// <summary>
		/// Private so that every instance goes through Create and its argument checks; fields are
		/// readonly, so instances are immutable and can be shared, as ZeroHalo is.
		/// </summary>
		private NodeHalo(double top, double left, double bottom, double right)
		{
			this.Top = top;
			this.left = left;
			this.bottom = bottom;
			this.right = right;
		}

		/// <summary>
		/// Creates a halo that will cause this node to be moved away from other nodes so that no other
		/// nodes are within the specified distance. This method is overloaded to
		/// provide different distances to different sides of the host node.
		/// </summary>
		/// <param name="top">the minimum free distance in up directions (must be greater than or equal to zero)</param>
		/// <param name="left">the minimum free distance in left directions (must be greater than or equal to zero)</param>
		/// <param name="bottom">the minimum free distance in down directions (must be greater than or equal to zero)</param>
		/// <param name="right">the minimum free distance in right directions (must be greater than or equal to zero)</param>
		/// <returns>a halo instance</returns>
		/// <exception cref="System.ArgumentException">an argument is infinite, NaN or less than zero</exception>
		public static NodeHalo Create(double top, double left, double bottom, double right)
		{
			checkHaloArgument(top);
			checkHaloArgument(left);
			checkHaloArgument(bottom);
			checkHaloArgument(right);
			return new NodeHalo(top, left, bottom, right);
		}

		/// <summary>
		/// Creates a halo that will cause this node to be moved away from other nodes so that no other
		/// nodes are within the specified distance for all sides of the host node.
		/// </summary>
		/// <param name="value">the minimum free distance in all directions (must be greater than or equal to zero)</param>
		/// <returns>a halo instance</returns>
		/// <exception cref="System.ArgumentException">an argument is infinite, NaN or less than zero</exception>
		public static NodeHalo Create(double value)
		{
			checkHaloArgument(value);
			return new NodeHalo(value, value, value, value);
		}

		private static void checkHaloArgument(double arg)
		{
			// Zero is allowed; negative, infinite and NaN values are rejected. Rejecting NaN also
			// keeps Equals consistent, because NaN != NaN would make an instance unequal to
			// itself.
			if (arg < 0d || double.IsInfinity(arg) || double.IsNaN(arg))
			{
				throw new System.ArgumentException("Invalid NodeHalo: " + System.Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Checks whether the given graph contains <code>NodeHalo</code>s.
		/// </summary>
		/// <param name="graph">the graph the be checked</param>
		/// <returns>true iff <code>graph.GetDataProvider(NodeHalo.NodeHaloDpKey)</code> can be successfully looked up</returns>
		public static bool HasHalos(LayoutGraph graph)
		{
			// True when a provider is registered, even if it returns null for every node.
			return graph.GetDataProvider(NodeHaloDpKey) != null;
		}

		/// <summary>
		/// Retrieves the <code>NodeHalo</code> instance assigned to the given node.
		/// </summary>
		/// <param name="graph">host graph</param>
		/// <param name="node">node to be looked up</param>
		/// <returns><see cref="ZeroHalo"/> iff there is no <code>NodeHalo</code> associated with the given node</returns>
		public static NodeHalo GetHalo(LayoutGraph graph, Node node)
		{
			zaldaNia.Algorithms.IDataProvider idp = graph.GetDataProvider(NodeHaloDpKey);
			if (idp != null)
			{
				// A node with no stored halo falls back to ZeroHalo, so callers never receive
				// null.
				NodeHalo halo = (NodeHalo)idp.Get(node);
				if (halo != null)
				{
					return halo;
				}
			}
			return ZeroHalo;
		}

		/// <summary>
		/// Computes an inflated version of the supplied node's bounding box regarding
		/// its halo information.
		/// </summary>
		/// <param name="graph">host graph</param>
		/// <param name="node">node to be looked up</param>
		/// <returns>rectangle reflecting the expanded space around the given node</returns>
		public static YRectangle GetHaloBox(LayoutGraph graph, Node node)
		{
			INodeLayout layout = graph.GetNodeLayout(node);
			NodeHalo halo = NodeHalo.GetHalo(graph, node);
			// The box grows by left and top toward the origin and by all four halos in size; for
			// example a node at (10, 20) of size 30 by 40 with halo 5 on every side gives (5, 15)
			// with size 40 by 50.
			return new YRectangle(layout.X - halo.left, layout.Y - halo.Top, layout.Width + halo.left + halo.right, layout.Height + halo.Top + halo.bottom);
		}

		public override bool Equals(object other)
		{
			if ((object)this == other)
			{
				return true;
			}
			// Exact type comparison; the class is sealed, so this amounts to checking for a
			// NodeHalo.
			if (other == null || this.GetType() != other.GetType())
			{
				return false;
			}
			NodeHalo nh = (NodeHalo)other;
			if (nh.bottom != bottom)
			{
				return false;
			}
			if (nh.left != left)
			{
				return false;
			}
			if (nh.right != right)
			{
				return false;
			}
			if (nh.Top != Top)
			{
				return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			int result;
			long temp;
			temp = MathHelper.DoubleToLongBits(Top);
			// Each double is folded to 32 bits by XOR-ing its high and low halves, then combined
			// with factor 31, so halos that are equal under Equals hash the same.
			result = (int)(temp ^ ((long)((ulong)temp >> 32)));
			temp = MathHelper.DoubleToLongBits(left);
			result = 31 * result + (int)(temp ^ ((long)((ulong)temp >> 32)));
			temp = MathHelper.DoubleToLongBits(bottom);
			result = 31 * result + (int)(temp ^ ((long)((ulong)temp >> 32)));
			temp = MathHelper.DoubleToLongBits(right);
			result = 31 * result + (int)(temp ^ ((long)((ulong)temp >> 32)));
			return result;
		}
	}
}
