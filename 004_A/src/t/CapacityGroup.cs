/*
 * Holds a capacity, a tag and a node array kept in step with p. Each constructor creates p, and
 * adding a node through the two-argument constructor or through AddNode reassigns nodes from p
 * afterwards.
 */
namespace T
{
	/// <summary>
	/// A group of nodes that share one capacity.
	/// </summary>
	internal sealed partial class CapacityGroup
	{
		public YZ[] nodes;
		public int capacity;
		public int tag;
		public int extra;

		public CapacityGroup(int capacity)
		{
			p = new fB();
			this.capacity = capacity;
		}

		public CapacityGroup(YZ node, int capacity)
		{
			p = new fB();
			this.capacity = capacity;
			p.Add(node);
			nodes = (YZ[])p.L((System.Array)new YZ[1]);
		}

		public int Capacity
		{
			get
			{
				return capacity;
			}
			set
			{
				capacity = value;
			}
		}

		public void AddNode(YZ node)
		{
			p.Add(node);
			nodes = (YZ[])p.L((System.Array)new YZ[((Yi)p).X]);
		}

		public fp NodeCursor
		{
			get
			{
				return p.X();
			}
		}

		public YZ[] Nodes
		{
			get
			{
				return nodes;
			}
		}

		public int Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// Returns nodes[0] unless that is the given node, and then returns nodes[1]. A node that
		/// is not in the array also yields nodes[0].
		/// </summary>
		public YZ GetOpposite(YZ node)
		{
			if (nodes[0] != node)
			{
				return nodes[0];
			}
			return nodes[1];
		}
	}
}
