/*
 * Presents a GraphListBase as a typed list of IEdge values, built empty or from an array, one
 * edge, a cursor, a GraphSource or another EdgeList. Accessors cast base members to IEdge,
 * GetEnumerator wraps O() in an EnumeratorAdapter, and GetEdgeCursor returns a nested EdgeCursor
 * bound to this list.
 */
using System.Collections.Generic;
using Graph.Iterators;

namespace Graph
{
	public class EdgeList : GraphListBase, IEnumerable<IEdge>
	{
		internal sealed class EdgeCursor : GraphListBase.CursorStateBase, IEdgeCursor
		{
			public IEdge Edge
			{
				get
				{
					return (IEdge)base.N;
				}
			}

			/// <summary>
			/// Calls h, then y only if L is still false; MovePrevious below follows the same
			/// pattern with C and G.
			/// </summary>
			public void MoveNext()
			{
				h();
				if (!L)
				{
					y();
				}
			}

			public void MovePrevious()
			{
				C();
				if (!L)
				{
					G();
				}
			}

			internal EdgeCursor(EdgeList f)
				: base((GraphListBase)f)
			{
				F = f;
			}
		}

		public EdgeList()
		{
		}

		public EdgeList(IEdge[] k)
		{
			for (int i = 0; i < k.Length; i++)
			{
				K(k[i]);
			}
		}

		public EdgeList(IEdgeCursor k)
			: base((CursorBase)k)
		{
		}

		public EdgeList(IEdgeCursor k, ListOptions m)
			: base((CursorBase)k, m)
		{
		}

		public EdgeList(GraphSource k)
			: base(k)
		{
		}

		public EdgeList(IEdge k)
		{
			K(k);
		}

		/// <summary>
		/// Copies through a new cursor over k, reusing the IEdgeCursor overload; a null k throws
		/// NullReferenceException.
		/// </summary>
		public EdgeList(EdgeList k)
			: this(k.GetEdgeCursor())
		{
		}

		public virtual IEdge FirstEdge()
		{
			return (IEdge)base.a;
		}

		public virtual IEdge LastEdge()
		{
			return (IEdge)base.Q;
		}

		public virtual IEdge FirstItem()
		{
			return (IEdge)((GraphListBase)this).J();
		}

		public virtual IEdge[] ToEdgeArray()
		{
			return (IEdge[])w(new IEdge[((GraphListBase)this).c]);
		}

		public IEnumerator<IEdge> GetEnumerator()
		{
			return new EnumeratorAdapter<IEdge>(O());
		}

		public virtual IEdgeCursor GetEdgeCursor()
		{
			return new EdgeCursor(this);
		}
	}
}
