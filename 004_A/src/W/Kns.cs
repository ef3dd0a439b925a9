/*
 * Base for graph ends that keep their incident Kni edges in a Knc list d; callers work on the
 * first and last edges, addressed as side 0 and side 1.
 */
namespace W
{
	internal abstract class Kns
	{
		internal Knc d;
		abstract internal string js();
		abstract internal int jl();
		abstract internal Kne jb();
		internal Kns()
		{
			d = new Knc();
		}
		virtual internal string K()
		{
			return d.ToString();
		}
		virtual internal Knc o()
		{
			return d;
		}
		virtual internal Kni Tf(Kni edge)
		{
			return d.Rn(edge);
		}
		virtual internal Kni v()
		{
			return d.dd();
		}
		virtual internal Kni S()
		{
			return d.dE();
		}
		virtual internal Kni K(int side)
		{
			if (side == 0)
			{
				return d.dd();
			}
			else
			{
				return d.dE();
			}
		}
		/// <summary>
		/// Returns fallback when d has fewer than two distinct end edges, otherwise 0 or 1 for the
		/// end edge that is edge.
		/// </summary>
		virtual internal int jQ(Kni edge, int fallback)
		{
			if (!d.dw())
			{
				return fallback;
			}
			else
			{
				if (d.dd() == edge)
				{
					return 0;
				}
				else
				{
					if (d.dE() == edge)
					{
						return 1;
					}
					else
					{
						throw new System.Exception("Edge " + edge + " not adjacent to the node" + this + "!");
					}
				}
			}
		}
		/// <summary>
		/// Removes and returns the first end edge if it has a node list and is unmarked, else the
		/// last end edge on the same terms; otherwise returns null and removes nothing.
		/// </summary>
		virtual internal Kni I()
		{
			if (d.dd().ji())
			{
				return d.x().v().r();
			}
			if (d.dE().ji())
			{
				return d.t().v().r();
			}
			return null;
		}
		virtual internal bool mY()
		{
			return d.dw();
		}
		virtual internal KnH TC(Kni edge)
		{
			return d.RH(edge);
		}
		virtual internal KnH TZ(Kni edge)
		{
			return d.Rp(edge);
		}
		/// <summary>
		/// Removes the end edge on side, which must lack a node list, from this list and, if it
		/// sits at an end of its other endpoint's list, from there as well.
		/// </summary>
		virtual internal void w(int side)
		{
			Kns opposite = null;
			Kni edge = null;
			if (side == 0 && d.dd().jV())
			{
				opposite = d.dd().RY(this);
				edge = d.x().v().r();
			}
			else if (side == 1 && d.dE().jV())
			{
				opposite = d.dE().RY(this);
				edge = d.t().v().r();
			}
			else
			{
				throw new System.Exception("Couldn't find any Shortcut-Edge!");
			}
			if (opposite.v() == edge)
			{
				opposite.o().x().v();
			}
			else if (opposite.S() == edge)
			{
				opposite.o().t().v();
			}
		}
		/// <summary>
		/// With a single distinct end edge, both checks match the first one, so side chooses
		/// prepend for 0 or append otherwise; when the ends differ, matching the first end prepends
		/// and matching the last appends.
		/// </summary>
		virtual internal void pZ(Kni edge, Kni end, int side)
		{
			if (d.dd() == end)
			{
				if (mY())
				{
					TZ(edge);
				}
				else if (side == 0)
				{
					TZ(edge);
				}
				else
				{
					TC(edge);
				}
			}
			else if (d.dE() == end)
			{
				TC(edge);
			}
			else
			{
				throw new System.Exception("Edge was not found!");
			}
		}
		virtual internal void RW(Kni edge)
		{
			if (d.dd() == edge)
			{
				d.x().v();
			}
			else if (d.dE() == edge)
			{
				d.t().v();
			}
			else
			{
				d.RX(edge);
			}
		}
		virtual internal bool jE()
		{
			return false;
		}
	}
}
