/*
 * Exposes NodeListBase as a typed list of ListItem: its accessors, cursor and enumerator cast the
 * base class's stored objects to ListItem, and the copy constructor reads another list through a
 * fresh cursor.
 */
using System;
using System.Collections.Generic;

namespace Links
{
	public class NodeList : NodeListBase, IEnumerable<ListItem>
	{
		internal sealed class NodeCursor : NodeListBase.CursorBase, ICursor
		{
			public ListItem Node => (ListItem)base.M;

			/// <summary>
			/// Calls T first, then R only when base.C is false afterwards; MovePrevious mirrors
			/// this with p and z.
			/// </summary>
			public void MoveNext()
			{
				T();
				if (!base.C)
				{
					R();
				}
			}

			public void MovePrevious()
			{
				p();
				if (!base.C)
				{
					z();
				}
			}

			internal NodeCursor(NodeList list)
				: base(list)
			{
				l = list;
			}
		}

		public NodeList()
		{
		}

		public NodeList(ICursor cursor)
			: base(cursor)
		{
		}

		public NodeList(ICursor cursor, ListOptions options)
			: base(cursor, options)
		{
		}

		public NodeList(ListSource source)
			: base(source)
		{
		}

		public NodeList(ListItem[] items)
		{
			// Passes items to X one at a time in index order; a null array throws
			// NullReferenceException when Length is read.
			for (int i = 0; i < items.Length; i++)
			{
				X(items[i]);
			}
		}

		public NodeList(ListItem item)
		{
			X(item);
		}

		public NodeList(NodeList list)
			: this(list.CreateCursor())
		{
		}

		public virtual ICursor CreateCursor()
		{
			return new NodeCursor(this);
		}

		public virtual ListItem First()
		{
			return (ListItem)u;
		}

		public virtual ListItem Last()
		{
			return (ListItem)((NodeListBase)this).t;
		}

		public virtual ListItem Tail()
		{
			return (ListItem)H();
		}

		public virtual ListItem[] ToArray()
		{
			return (ListItem[])C((Array)new ListItem[C]);
		}

		public IEnumerator<ListItem> GetEnumerator()
		{
			return new Enumerators.ListEnumerator<ListItem>(B());
		}
	}
}
