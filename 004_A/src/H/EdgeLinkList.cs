/*
 * List of EmbeddingEdge values built from EdgeLink and bounded by two empty sentinels, head and
 * tail, which serves as a node's adjacency. Each sentinel's single real neighbour is reached with
 * Other(null). Reverse swaps the two sentinels, so every operation that goes through head and tail
 * then sees the order flipped without touching any link. AppendAll and PrependAll splice another
 * list's links in and leave that list empty. LinkIterator walks from head towards tail with a
 * previous/current pair, which the directionless links require.
 */
namespace H
{
	using zaldaNia.jalsaTro.Algorithms;
	internal sealed class EdgeLinkList
	{
		private EdgeLink head;
		private EdgeLink tail;
		/// <summary>
		/// head.first points at tail and tail.second points at head. The other slot of each
		/// sentinel stays null, and that null marks the sentinel as an end for Other(null).
		/// </summary>
		internal EdgeLinkList()
		{
			head = new EdgeLink(null, null, null);
			tail = new EdgeLink(null, null, head);
			head.SetLink(0, tail);
		}
		/// <summary>
		/// The list is empty exactly when head's only neighbour is tail.
		/// </summary>
		internal bool IsEmpty()
		{
			return head.Other(null) == tail;
		}
		/// <summary>
		/// Rewires the two sentinels to each other and drops any links between them without
		/// touching those links. It is used after the links have been spliced elsewhere.
		/// </summary>
		internal void Reset()
		{
			head.SetLink(0, tail);
			head.SetLink(1, (EdgeLink)null);
			tail.SetLink(1, head);
			tail.SetLink(0, (EdgeLink)null);
		}
		/// <summary>
		/// Only the sentinel roles swap. The links keep their fields, and because traversal goes
		/// through Other, a walk from the new head yields the old order backwards.
		/// </summary>
		internal void Reverse()
		{
			EdgeLink oldHead = head;
			head = tail;
			tail = oldHead;
		}
		public CU GetIterator()
		{
			return new EdgeLinkList.LinkIterator(this);
		}
		internal EdgeLink Append(EmbeddingEdge edge)
		{
			EdgeLink link = new EdgeLink(edge, null, null);
			Append(link);
			return link;
		}
		/// <summary>
		/// tail.Other(null) is the last real link, or head when the list is empty. previous is that
		/// link's neighbour on the side away from tail, so inserting away from previous puts link
		/// just before tail.
		/// </summary>
		internal void Append(EdgeLink link)
		{
			EdgeLink previous = tail.Other(null).Other(tail);
			tail.Other(null).InsertAwayFrom(previous, link);
		}
		internal EdgeLink Prepend(EmbeddingEdge edge)
		{
			EdgeLink link = new EdgeLink(edge, null, null);
			this.Prepend(link);
			return link;
		}
		/// <summary>
		/// head's null slot faces outward, so inserting away from null puts link between head and
		/// the first link.
		/// </summary>
		internal void Prepend(EdgeLink link)
		{
			head.InsertAwayFrom((EdgeLink)null, link);
		}
		internal void AppendAll(EdgeLinkList other)
		{
			EdgeLink previous = tail.Other(null).Other(tail);
			tail.Other(null).SpliceAwayFrom(previous, other);
		}
		internal void PrependAll(EdgeLinkList other)
		{
			head.SpliceAwayFrom((EdgeLink)null, other);
		}
		/// <summary>
		/// other is reversed before splicing and is left empty afterwards, because the splice
		/// resets it.
		/// </summary>
		internal void AppendAllReversed(EdgeLinkList other)
		{
			other.Reverse();
			AppendAll(other);
		}
		internal void PrependAllReversed(EdgeLinkList other)
		{
			other.Reverse();
			PrependAll(other);
		}
		/// <summary>
		/// Walks to the matching edge and unlinks it; an absent edge leaves the list unchanged.
		/// </summary>
		internal void Remove(EmbeddingEdge edge)
		{
			CU iterator = GetIterator();
			while (iterator.t)
			{
				if (iterator.v() == edge)
				{
					// O steps back before unlinking, so the link removed is the one v just
					// returned.
					iterator.O();
					return;
				}
			}
		}
		internal EdgeLink FirstLink()
		{
			return head.Other(null);
		}
		internal EdgeLink LastLink()
		{
			return tail.Other(null);
		}
		internal EdgeLink Head()
		{
			return head;
		}
		internal EdgeLink Tail()
		{
			return tail;
		}
		internal EmbeddingEdge First()
		{
			return head.Other(null).GetEdge();
		}
		internal EmbeddingEdge Last()
		{
			return tail.Other(null).GetEdge();
		}
		/// <summary>
		/// With a single element, the link after the first is the tail sentinel, so the result is
		/// its null edge.
		/// </summary>
		internal EmbeddingEdge Second()
		{
			EdgeLink link = head.Other(null);
			if (link != null)
			{
				link = link.Other(head);
			}
			return link.GetEdge();
		}
		internal EdgeLink SecondLink()
		{
			EdgeLink link = head.Other(null);
			if (link != null)
			{
				link = link.Other(head);
			}
			return link;
		}
		/// <summary>
		/// Stepping once more away from tail gives the link before the last. With one element that
		/// is head, whose edge is null.
		/// </summary>
		internal EmbeddingEdge SecondToLast()
		{
			EdgeLink link = tail.Other(null).Other(tail);
			if (link != null)
			{
				return link.GetEdge();
			}
			return null;
		}
		internal EdgeLink SecondToLastLink()
		{
			EdgeLink link = tail.Other(null).Other(tail);
			if (link != null)
			{
				return link;
			}
			return null;
		}
		/// <summary>
		/// Repoints the last link's tail-side slot at link but leaves tail unchanged.
		/// SpliceAwayFrom follows this with Reset.
		/// </summary>
		internal void ConnectLastTo(EdgeLink link)
		{
			tail.Other(null).ReplaceLink(tail, link);
		}
		internal void ConnectFirstTo(EdgeLink link)
		{
			head.Other(null).ReplaceLink(head, link);
		}
		/// <summary>
		/// Given the edge at one end, returns the edge at the other end. When the list holds one
		/// edge, both ends are that edge, so the edge itself is returned.
		/// </summary>
		internal EmbeddingEdge Opposite(EmbeddingEdge edge)
		{
			if (this.IsEmpty())
			{
				throw new System.Exception("Cannot search for the opposite element if list is empty!");
			}
			if (head.Other(null).GetEdge() == edge)
			{
				return tail.Other(null).GetEdge();
			}
			if (tail.Other(null).GetEdge() == edge)
			{
				return head.Other(null).GetEdge();
			}
			string[] message = new string[]
			{
				"Element ",
				CKf.Q<object>(edge, 831, '͡'),
				" is not at one of the ends of the list ",
				CKf.Q<object>(this, 775, '͙'),
				"!"
			};
			throw new System.Exception(Ez.l(message, 'Ĭ', 'Ĩ'));
		}
		/// <summary>
		/// False for an empty list and whenever the same edge sits at both ends, including a
		/// single-edge list.
		/// </summary>
		internal bool HasDistinctEnds()
		{
			return !this.IsEmpty() && !(head.Other(null).GetEdge() == tail.Other(null).GetEdge());
		}
		public override string ToString()
		{
			string text = "[";
			CU iterator = GetIterator();
			while (iterator.t)
			{
				if (zK.E<string, string>(text, "[", 246, 129))
				{
					text = aB.m<string, string>(text, ", ", 872, 841);
				}
				text = Pa.P<string, string, string, string>(text, "(", CKf.Q<object>(iterator.v(), 86, '\u0008'), ")", '̀', 868);
			}
			return text + "]";
		}
		/// <summary>
		/// Starts at (null, head). Each v moves to current.Other(previous), so the direction of
		/// travel comes from head's null slot. HasNext turns false once the next step would land on
		/// tail.
		/// </summary>
		private sealed class LinkIterator : CU
		{
			internal EdgeLink previous;
			internal EdgeLink current;
			private readonly EdgeLinkList list;
			public LinkIterator(EdgeLinkList owner)
			{
				list = owner;
				previous = null;
				current = list.head;
			}
			public bool HasNext
			{
				get
				{
					return !(current.Other(previous) == list.tail);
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
				EdgeLink left = current;
				current = current.Other(previous);
				previous = left;
				return current.GetEdge();
			}
			/// <summary>
			/// Steps back one link, then unlinks the link after current, which is the one v last
			/// returned. The next v therefore continues with that link's successor.
			/// </summary>
			public void O()
			{
				EdgeLink stepBack = previous;
				previous = previous.Other(current);
				current = stepBack;
				current.Other(previous).Unlink();
			}
		}
	}
}
