/*
 * Base of nodes that keep their incident edges in an LeL, treating the first entry as side 0 and
 * the last as side 1. Its methods read, add and remove edges at either end, find which end an edge
 * sits at, and pull off xP or xh edges. Removing a shortcut also detaches that edge from the far
 * node.
 */
namespace i
{
	internal abstract class Leg
	{
		internal LeL cfu;

		internal abstract string IL();

		internal abstract int IT();

		internal abstract LeO IZ();

		internal Leg()
		{
			cfu = new LeL();
		}

		internal virtual string l()
		{
			return Sr.i<object>(cfu, 636, 618);
		}

		internal virtual LeL U()
		{
			return cfu;
		}

		internal virtual LeN Fk(LeN edge)
		{
			return cfu.Fb(edge);
		}

		internal virtual LeN w()
		{
			return cfu.HH();
		}

		internal virtual LeN C()
		{
			return cfu.HP();
		}

		internal virtual LeN B(int side)
		{
			if (side != 0)
			{
				return cfu.HP();
			}
			return cfu.HH();
		}

		/// <summary>
		/// With fewer than two distinct end edges either end is valid, so the requested side is
		/// returned unchanged; otherwise the edge must be at an end, or the method throws.
		/// </summary>
		internal virtual int IO(LeN edge, int side)
		{
			if (!cfu.Hn())
			{
				return side;
			}
			if (cfu.HH() == edge)
			{
				return 0;
			}
			if (cfu.HP() == edge)
			{
				return 1;
			}
			string[] parts = new string[5];
			parts[0] = "Edge ";
			parts[1] = Sr.i<object>(edge, 844, 858);
			parts[2] = " not adjacent to the node";
			parts[3] = Sr.i<object>(this, 332, 346);
			parts[4] = "!";
			throw new System.Exception(string.Concat(parts));
		}

		internal virtual LeN m()
		{
			if (cfu.HH().xP())
			{
				return cfu.X().s().w();
			}
			if (cfu.HP().xP())
			{
				return cfu.r().s().w();
			}
			return null;
		}

		internal virtual bool z()
		{
			return cfu.Hn();
		}

		internal virtual LeB FV(LeN edge)
		{
			return cfu.FI(edge);
		}

		internal virtual LeB FM(LeN edge)
		{
			return cfu.Fx(edge);
		}

		/// <summary>
		/// The far node is found before the removal; the removed edge is then taken off the far
		/// node only if it sits at one of that node's ends.
		/// </summary>
		internal virtual void y(int side)
		{
			Leg opposite = null;
			LeN removed = null;
			if (side == 0 && cfu.HH().xh())
			{
				opposite = cfu.HH().Fn(this);
				removed = cfu.X().s().w();
			}
			else if (side == 1 && cfu.HP().xh())
			{
				opposite = cfu.HP().Fn(this);
				removed = cfu.r().s().w();
			}
			else
			{
				throw new System.Exception("Couldn't find any Shortcut-Edge!");
			}
			if (opposite.w() == removed)
			{
				opposite.U().X().s();
				return;
			}
			if (opposite.C() == removed)
			{
				opposite.U().r().s();
			}
		}

		/// <summary>
		/// Example: with one entry, first and last are the same and z() is false, so side 1 appends
		/// and side 0 prepends.
		/// </summary>
		internal virtual void kZ(LeN edge, LeN reference, int side)
		{
			if (cfu.HH() == reference)
			{
				if (z() || side == 0)
				{
					this.FM(edge);
				}
				else
				{
					FV(edge);
				}
				return;
			}
			if (cfu.HP() == reference)
			{
				FV(edge);
				return;
			}
			throw new System.Exception("Edge was not found!");
		}

		internal virtual void FQ(LeN edge)
		{
			if (cfu.HH() == edge)
			{
				cfu.X().s();
				return;
			}
			if (cfu.HP() == edge)
			{
				cfu.r().s();
				return;
			}
			cfu.FS(edge);
		}

		internal virtual bool Ie()
		{
			return false;
		}
	}
}
