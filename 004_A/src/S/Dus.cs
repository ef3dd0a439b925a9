/*
 * Tree helpers built on depth iu(), parent iv(), root test ix() and leaf test iw(). H lifts the
 * deeper of two nodes to equal depth and then climbs both until they share a parent. D returns
 * that shared parent. F returns the common node only when one node is an ancestor of the other. K
 * finds a leaf by queue search, and M and E build a string by visiting nodes.
 */
namespace S
{
	internal sealed class Dus
	{
		public static bool I(DRb first, DRb second)
		{
			// True only when neither node is the root and both have the same parent.
			if (first.ix())
			{
				return false;
			}
			if (!second.ix())
			{
				if (first.iv() == second.iv())
				{
					return true;
				}
			}
			else
			{
				return false;
			}
			return false;
		}
		public static DRb[] H(DRb first, DRb second)
		{
			DRb c;
			DRb d;
			if (first.ix())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			else
			{
				if (second.ix())
				{
					throw new System.Exception("Node is Root Node !!");
				}
				else
				{
					c = first;
					d = second;
				}
			}
			while (c.iu() > d.iu())
			{
				c = c.iv();
			}
			while (c.iu() < d.iu())
			{
				d = d.iv();
			}
			while (!I(c, d))
			{
				c = c.iv();
				d = d.iv();
			}
			DRb[] result = new DRb[2];
			result[0] = c;
			result[1] = d;
			return result;
		}
		public static DRb D(DRb first, DRb second)
		{
			DRb[] siblings = H(first, second);
			return siblings[0].iv();
		}
		public static DRb F(DRb first, DRb second)
		{
			DRb c;
			DRb d;
			if (first.ix())
			{
				throw new System.Exception("Node is Root Node !!");
			}
			else
			{
				if (second.ix())
				{
					throw new System.Exception("Node is Root Node !!");
				}
				else
				{
					c = first;
					d = second;
				}
			}
			while (c.iu() != d.iu())
			{
				if (c.iu() > d.iu())
				{
					c = c.iv();
					continue;
				}
				d = d.iv();
			}
			// If equal depth is reached with two different nodes, they lie on separate branches
			// and null is returned.
			if (c != d)
			{
				return null;
			}
			return c;
		}
		public static DRb K(DRb start)
		{
			DRb current = null;
			bool found = false;
			DX queue = new DX();
			queue.K(start);
			// The loop ends at the first node taken from the queue that is a leaf, so start itself
			// is returned when it is a leaf.
			while (!found)
			{
				current = (DRb) queue.J();
				if (current.iw())
				{
					found = true;
					continue;
				}
				Df children = current.it();
				while (children.L)
				{
					queue.K((DRb) children.N);
					children.h();
				}
			}
			return current;
		}
		public static string M(DRb root)
		{
			Dus.NHG visitor = new Dus.NHG();
			Due.L(visitor, root);
			return Kw.BL.F<object>(visitor, 656, 757);
		}
		public static string E(DuK tree)
		{
			return M(tree.gy());
		}
		public sealed class NHG : DRI
		{
			public void Cm(DRb node)
			{
				Q += Kw.BL.F<object>(node, 539, 638);
			}
			public override string ToString()
			{
				return Q;
			}
			internal string Q = string.Empty;
		}
	}
}
