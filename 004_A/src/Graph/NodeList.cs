/*
 * Mirrors EdgeList for INode values, with the same constructors and casts over GraphListBase.
 * RootNode reads J as FirstItem does there, GetCursor returns a nested NodeCursor bound to this
 * list, and GetEnumerator adapts O().
 */
using System.Collections.Generic;
using Graph.Iterators;

namespace Graph
{
	public class NodeList : GraphListBase, IEnumerable<INode>
	{
		internal sealed class NodeCursor : GraphListBase.CursorStateBase, INodeCursor
		{
			public INode Node
			{
				get
				{
					return (INode)base.N;
				}
			}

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

			internal NodeCursor(NodeList f)
				: base((GraphListBase)f)
			{
				// The cursor records its owning list in A, where EdgeCursor uses F.
				A = f;
			}
		}

		public NodeList()
		{
		}

		public NodeList(INodeCursor i)
			: base((CursorBase)i)
		{
		}

		public NodeList(INodeCursor i, ListOptions k)
			: base((CursorBase)i, k)
		{
		}

		public NodeList(GraphSource i)
			: base(i)
		{
		}

		/// <summary>
		/// Elements go to K one at a time in index order; a null array throws before any element is
		/// passed.
		/// </summary>
		public NodeList(INode[] i)
		{
			for (int j = 0; j < i.Length; j++)
			{
				K(i[j]);
			}
		}

		public NodeList(INode i)
		{
			K(i);
		}

		public NodeList(NodeList i)
			: this(i.GetCursor())
		{
		}

		public virtual INode FirstNode()
		{
			return (INode)base.a;
		}

		public virtual INode LastNode()
		{
			return (INode)base.Q;
		}

		public virtual INode RootNode()
		{
			return (INode)((GraphListBase)this).J();
		}

		public virtual INode[] ToNodeArray()
		{
			return (INode[])w(new INode[((GraphListBase)this).c]);
		}

		public IEnumerator<INode> GetEnumerator()
		{
			return new EnumeratorAdapter<INode>(O());
		}

		public virtual INodeCursor GetCursor()
		{
			return new NodeCursor(this);
		}
	}
}
