using System.Collections;
using System.Collections.Generic;
using zaldaNia.Utils.Annotations;
namespace zaldaNia.Algorithms
{
	/// <summary>
	/// objects of class NodeList are double-linked lists which stores references to <see cref="T:zaldaNia.Algorithms.Node" />
	/// data objects.
	/// This class extends class <see cref="T:zaldaNia.Algorithms.YList" />, which also provides the basic list methods.
	/// Class NodeList does not implement the <see cref="T:zaldaNia.Algorithms.ICursor" /> interface directly.
	/// Instead, all methods that would normally require a cursor provide this cursor as their return value.
	/// </summary>
	public class NodeList : YList, System.Collections.Generic.IEnumerable<Node>, System.Collections.IEnumerable
	{
		/// <summary>
		/// Node cursor over a NodeList; the cyclic moves wrap from one end to the other instead of
		/// leaving the list.
		/// </summary>
		internal sealed class NodeListCursor : YList.ListCursor, ICursor, INodeCursor
		{
			private readonly NodeList list;
			public Node Node
			{
				get
				{
					return (Node)Current;
				}
			}
			public void CyclicNext()
			{
				this.Next();
				// Wrapping on an empty list leaves the cursor still not Ok.
				if (!base.Ok)
				{
					this.ToFirst();
				}
			}
			public void CyclicPrev()
			{
				this.Prev();
				if (!base.Ok)
				{
					this.ToLast();
				}
			}
			internal NodeListCursor(NodeList list) : base(list)
			{
				this.list = list;
			}
		}
		public NodeList()
		{
		}
		public NodeList([NotNull] INodeCursor cursor) : base(cursor)
		{
		}
		public NodeList([NotNull] INodeCursor cursor, [NotNull] IDataProvider predicate) : base(cursor, predicate)
		{
		}
		internal NodeList([NotNull] IToggleable toggleable) : base(toggleable)
		{
		}
		/// <summary>
		/// Nodes are appended in array order, so the list order matches the array.
		/// </summary>
		public NodeList([NotNull] Node[] nodes)
		{
			for (int i = 0; i < nodes.Length; i++)
			{
				this.AddLast(nodes[i]);
			}
		}
		public NodeList([NotNull] Node node)
		{
			this.AddLast(node);
		}
		/// <summary>
		/// Copies the node references into a new list; later changes to either list do not affect
		/// the other.
		/// </summary>
		public NodeList([NotNull] NodeList list) : this(list.Nodes())
		{
		}
		public INodeCursor Nodes()
		{
			return new NodeList.NodeListCursor(this);
		}
		public Node FirstNode()
		{
			return (Node)this.First;
		}
		public Node LastNode()
		{
			return (Node)this.Last;
		}
		/// <summary>
		/// Removes and returns the first node.
		/// </summary>
		public Node PopNode()
		{
			return (Node)this.Pop();
		}
		public Node[] ToNodeArray()
		{
			// Array sized from Count, so the result holds exactly the list's nodes in order.
			return (Node[])base.ToArray(new Node[this.Count]);
		}
		public System.Collections.Generic.IEnumerator<Node> GetEnumerator()
		{
			return new AbstractCollection.CursorEnumerator<Node>(this.GetForwardIterator());
		}
	}
}
