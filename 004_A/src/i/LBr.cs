/*
 * Maps nodes and edges from any graph to their counterparts in the graph of the owner's current
 * layout (y.ac()), and from there to layout entries. Lookups return null when there is no layout
 * or no counterpart. A null argument to jQ(object) or w throws ArgumentNullException.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace i
{
	internal sealed class LBr : LBw
	{
		public LBr(LNw owner)
		{
			y = owner;
		}
		public PU a()
		{
			LBI layout = y.ac();
			if (layout == null)
			{
				return null;
			}
			return (PU)(object)layout.@do();
		}
		public NF jQ(object node)
		{
			if (node == null)
			{
				throw new System.ArgumentNullException("Node must not be null");
			}
			PU graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.uN(node);
		}
		public Lz w(object edge)
		{
			if (edge == null)
			{
				throw new System.ArgumentNullException("Edge must not be null");
			}
			PU graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.ut(edge);
		}
		public LNO jQ(NF node)
		{
			// A counterpart with no owning graph gets no layout entry. A NullReferenceException
			// from the layout lookup also returns null.
			NF copy = jQ((object)node);
			if (copy != null && copy.y != null)
			{
				LBI layout = y.ac();
				try
				{
					return layout.Ya(copy);
				}
				catch (System.NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}
		public LBY jQ(Lz edge)
		{
			Lz copy = w(edge);
			if (copy != null && copy.f != null)
			{
				LBI layout = y.ac();
				try
				{
					return layout.uh(copy);
				}
				catch (System.NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}
		public override LNL.Ykj Qu(LNL layout, object edge)
		{
			Lz copy;
			if (!(edge is Lz) || (object)((Lz)edge).f != (object)a())
			{
				copy = w(edge);
			}
			else
			{
				copy = (Lz)edge;
			}
			return layout.YF(copy);
		}
		public override LNL.Ykr Qj(LNL layout, object node)
		{
			NF copy;
			// A node that already belongs to the current graph is used directly; anything else is
			// translated first, and a missing counterpart returns null.
			if (!(node is NF) || (object)((NF)node).y != (object)a())
			{
				copy = jQ(node);
			}
			else
			{
				copy = (NF)node;
			}
			if (copy != null)
			{
				return layout.YF(copy);
			}
			return null;
		}
	}
}
