/*
 * Node of a circular doubly linked list of VirtualRoot values that RootList builds around a
 * sentinel. The insert methods update both neighbours through next, so next must be non-null; this
 * holds inside a RootList because its sentinel starts out pointing at itself.
 */
namespace H
{
	internal sealed class RootLink
	{
		internal VirtualRoot root;
		internal RootLink next;
		internal RootLink previous;
		internal RootLink(VirtualRoot value, RootLink nextLink, RootLink previousLink)
		{
			root = value;
			next = nextLink;
			previous = previousLink;
		}
		internal VirtualRoot Root()
		{
			return root;
		}
		internal void SetNext(RootLink link)
		{
			next = link;
		}
		internal void SetPrevious(RootLink link)
		{
			previous = link;
		}
		internal RootLink Next()
		{
			return next;
		}
		internal RootLink Previous()
		{
			return previous;
		}
		/// <summary>
		/// Both neighbours now skip this link, while this link's own next and previous are left as
		/// they were.
		/// </summary>
		internal void Unlink()
		{
			next.SetPrevious(previous);
			previous.SetNext(next);
		}
		internal void InsertAfter(RootLink link)
		{
			link.SetNext(next);
			link.SetPrevious(this);
			next.SetPrevious(link);
			this.SetNext(link);
		}
		/// <summary>
		/// Splices every link of list, in order, directly after this link. An empty list is a
		/// no-op.
		/// </summary>
		internal void InsertAllAfter(RootList list)
		{
			if (!list.IsEmpty())
			{
				next.SetPrevious(list.LastLink());
				list.LastLink().SetNext(next);
				this.SetNext(list.FirstLink());
				list.FirstLink().SetPrevious(this);
			}
		}
		internal RootLink InsertAfter(VirtualRoot value)
		{
			RootLink link = new RootLink(value, next, this);
			next.SetPrevious(link);
			this.SetNext(link);
			return link;
		}
	}
}
