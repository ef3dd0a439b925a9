/*
 * Circular list of VirtualRoot values around a single sentinel whose root is null, so First and
 * Last on an empty list return null, which EmbeddingVertex's null checks rely on. Append inserts
 * after sentinel.previous and Prepend after the sentinel. Reverse swaps next and previous on every
 * link, including the sentinel. RootIterator walks forward from the sentinel and can unlink the
 * element it last returned.
 */
namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class RootList
	{
		internal RootLink sentinel;
		internal RootList()
		{
			sentinel = new RootLink(null, null, null);
			sentinel.SetNext(sentinel);
			sentinel.SetPrevious(sentinel);
		}
		internal bool IsEmpty()
		{
			return sentinel.Next() == sentinel;
		}
		public CU GetIterator()
		{
			return new RootList.RootIterator(this);
		}
		internal RootLink Append(VirtualRoot root)
		{
			return sentinel.previous.InsertAfter(root);
		}
		internal void Append(RootLink link)
		{
			sentinel.previous.InsertAfter(link);
		}
		internal RootLink Prepend(VirtualRoot root)
		{
			return sentinel.InsertAfter(root);
		}
		internal void Prepend(RootLink link)
		{
			sentinel.InsertAfter(link);
		}
		/// <summary>
		/// When this list is empty, LastLink is the sentinel, so the splice lands right after it.
		/// </summary>
		internal void AppendAll(RootList other)
		{
			LastLink().InsertAllAfter(other);
		}
		internal void PrependAll(RootList other)
		{
			sentinel.InsertAllAfter(other);
		}
		internal void AppendAllReversed(RootList other)
		{
			other.Reverse();
			AppendAll(other);
		}
		internal void PrependAllReversed(RootList other)
		{
			other.Reverse();
			PrependAll(other);
		}
		internal RootLink FirstLink()
		{
			return sentinel.next;
		}
		internal RootLink LastLink()
		{
			return sentinel.previous;
		}
		/// <summary>
		/// link equal to the sentinel means the list is empty, and the method throws instead of
		/// returning the sentinel's null root.
		/// </summary>
		internal VirtualRoot RemoveFirst()
		{
			RootLink link = sentinel.next;
			if (link != sentinel)
			{
				VirtualRoot root = link.Root();
				link.Unlink();
				return root;
			}
			throw new System.Exception("List is empty! Cannot remove any elements!");
		}
		internal VirtualRoot RemoveLast()
		{
			RootLink link = sentinel.previous;
			if (link != sentinel)
			{
				VirtualRoot root = link.Root();
				link.Unlink();
				return root;
			}
			throw new System.Exception("List is empty! Cannot remove any elements!");
		}
		internal VirtualRoot First()
		{
			return sentinel.next.Root();
		}
		internal VirtualRoot Last()
		{
			return sentinel.previous.Root();
		}
		/// <summary>
		/// Starting at the sentinel, each step swaps a link's next and previous and moves on
		/// through the new previous, which is the old next, until it returns to the sentinel. For
		/// example, S→A→B→S becomes S→B→A→S.
		/// </summary>
		internal void Reverse()
		{
			RootLink following = null;
			RootLink current = sentinel;
			do
			{
				following = current.Next();
				current.SetNext(current.Previous());
				current.SetPrevious(following);
				current = current.Previous();
			}
			while (current != sentinel);
		}
		public override string ToString()
		{
			string text = "[";
			CU iterator = GetIterator();
			while (iterator.t)
			{
				if (zK.E<string, string>(text, "[", 419, 468))
				{
					text = aB.m<string, string>(text, ", ", 976, 1009);
				}
				text = Pa.P<string, string, string, string>(text, "(", CKf.Q<object>(iterator.v(), 656, 'ˎ'), ")", '_', 123);
			}
			return text + "]";
		}
		/// <summary>
		/// current starts at the sentinel, and v advances it and returns the new current's root.
		/// </summary>
		private sealed class RootIterator : CU
		{
			internal RootLink current;
			private readonly RootList list;
			public RootIterator(RootList owner)
			{
				list = owner;
				current = list.sentinel;
			}
			public bool HasNext
			{
				get
				{
					return !(current.next == list.sentinel);
				}
			}
			public bool t
			{
				get
				{
					return HasNext;
				}
			}
			public object v()
			{
				current = current.next;
				return current.Root();
			}
			/// <summary>
			/// Unlinks the link last returned by v and steps current back to its predecessor, so
			/// the next v yields the removed link's successor.
			/// </summary>
			public void O()
			{
				RootLink before = current.previous;
				current.Unlink();
				current = before;
			}
		}
	}
}
