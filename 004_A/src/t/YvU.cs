/*
 * Resolves arbitrary objects to nodes and edges of the graph behind q.ac(), and from there to
 * their layout entries. The object lookups throw on null input and return null when q has no
 * graph. The layout lookups also return null when the item has no graph or when vR or vS throws
 * NullReferenceException.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace T
{
	internal sealed class YvU : Yvk
	{
		public YvU(Yfk b)
		{
			q = b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Rw a()
		{
			YvG graph = q.ac();
			if (graph == null)
			{
				return null;
			}
			return (Rw)graph.@do();
		}

		public fU Np(object b)
		{
			if (b == null)
			{
				throw new System.ArgumentNullException("Node must not be null");
			}
			if (a() == null)
			{
				return null;
			}
			return a().X(b);
		}

		public YZ V(object b)
		{
			if (b == null)
			{
				throw new System.ArgumentNullException("Edge must not be null");
			}
			Rw graph = a();
			if (graph == null)
			{
				return null;
			}
			return graph.O(b);
		}

		public YYl Np(fU b)
		{
			fU node = Np((object)b);
			if (node != null && node.X != null)
			{
				YvG graph = q.ac();
				try
				{
					return graph.vR(node);
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}

		public Yvi Np(YZ b)
		{
			YZ edge = V(b);
			if (edge != null && edge.h != null)
			{
				YvG graph = q.ac();
				try
				{
					return graph.vS(edge);
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}

		public override YYJ.bsR Jy(YYJ b, object c)
		{
			YZ edge;
			// An edge that already belongs to the current graph skips the lookup; anything else
			// goes through V, which throws on null.
			if (c is YZ && ((YZ)c).h == a())
			{
				edge = (YZ)c;
			}
			else
			{
				edge = V(c);
			}
			if (edge == null)
			{
				return null;
			}
			return b.vf(edge);
		}

		public override YYJ.bsn JI(YYJ b, object c)
		{
			fU node;
			// Same shortcut for nodes: a node of the current graph is used as is, and anything
			// else goes through Np.
			if (c is fU && ((fU)c).X == a())
			{
				node = (fU)c;
			}
			else
			{
				node = Np(c);
			}
			if (node == null)
			{
				return null;
			}
			return b.vf(node);
		}
	}
}
