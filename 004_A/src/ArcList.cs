/// <summary>
/// Keeps arcs in a circular doubly linked ring closed by a sentinel whose arc is null. List order
/// runs along the previous pointers: the first entry is sentinel.previous, the last is
/// sentinel.next, and next points back toward the front. Lists are joined by splicing entries
/// rather than copying arcs.
/// </summary>
internal class ArcList {
    internal ListEntry sentinel;
    internal ArcList() {
        sentinel = new ListEntry(null, null, null);
        sentinel.SetPrevious(sentinel);
        sentinel.SetNext(sentinel);
    }
    internal virtual bool IsEmpty() {
        return (object)sentinel.GetPrevious() == (object)sentinel;
    }
    public virtual IToggleable GetCursor() {
        return new ArcList.ArcEnumerator(this);
    }
    internal virtual ListEntry AppendArcEntry(Arc arc) {
        // On an empty list sentinel.next is the sentinel itself, so the arc becomes the first
        // entry, the same as prepending.
        return sentinel.next.InsertAfter(arc);
    }
    internal virtual void InsertBeforeLast(ListEntry entry) {
        sentinel.next.InsertBefore(entry);
    }
    internal virtual ListEntry PrependArcEntry(Arc arc) {
        return sentinel.InsertAfter(arc);
    }
    internal virtual void RemoveEntry(ListEntry entry) {
        sentinel.InsertBefore(entry);
    }
    internal virtual void AppendList(ArcList list) {
        // The other list's entries are spliced in right after the current last entry; its sentinel
        // is not reset and still points at them.
        GetLastEntry().SpliceList(list);
    }
    internal virtual void PrependList(ArcList list) {
        sentinel.SpliceList(list);
    }
    internal virtual void AppendReversed(ArcList list) {
        list.Reverse();
        AppendList(list);
    }
    internal virtual void PrependReversed(ArcList list) {
        list.Reverse();
        PrependList(list);
    }
    internal virtual ListEntry GetFirstEntry() {
        return sentinel.previous;
    }
    internal virtual ListEntry GetLastEntry() {
        return sentinel.next;
    }
    internal virtual Arc RemoveFirst() {
        ListEntry entry = sentinel.previous;
        if ((object)entry != (object)sentinel) {
        } else {
            throw new System.Exception("List is empty! Cannot remove any elements!");
        }
        Arc arc = entry.GetArc();
        entry.Unlink();
        return arc;
    }
    internal virtual Arc RemoveLast() {
        ListEntry entry = sentinel.next;
        if ((object)entry != (object)sentinel) {
        } else {
            throw new System.Exception("List is empty! Cannot remove any elements!");
        }
        Arc arc = entry.GetArc();
        entry.Unlink();
        return arc;
    }
    /// <summary>
    /// On an empty list this returns the sentinel's null arc instead of throwing, which is why
    /// SearchNode compares PeekFirst and PeekLast with null.
    /// </summary>
    internal virtual Arc PeekFirst() {
        return sentinel.previous.GetArc();
    }
    internal virtual Arc PeekLast() {
        return sentinel.next.GetArc();
    }
    /// <summary>
    /// Swaps previous and next on every entry, sentinel included, stepping along the old previous
    /// pointer; a ring holding A then B ends up holding B then A.
    /// </summary>
    internal virtual void Reverse() {
        ListEntry previous = null;
        ListEntry entry = sentinel;
        do {
            previous = entry.GetPrevious();
            entry.SetPrevious(entry.GetNext());
            entry.SetNext(previous);
            entry = entry.GetNext();
        } while ((object)entry != (object)sentinel);
    }
    public override string ToString() {
        string text = "[";
        IToggleable cursor = GetCursor();
        while (cursor.IsEnabled()) {
            if (text != "[") {
                text += ", ";
            }
            text = text + "(" + cursor.GetValue().ToString() + ")";
        }
        return text + "]";
    }
    private sealed class ArcEnumerator : IToggleable {
        internal ListEntry current;
        private readonly ArcList list;
        public ArcEnumerator(ArcList owner) {
            list = owner;
            current = list.sentinel;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public bool IsEnabled() {
            return !((object)current.previous == (object)list.sentinel);
        }
        public object GetValue() {
            current = current.previous;
            return current.GetArc();
        }
        /// <summary>
        /// Removes the entry last returned by GetValue and steps to the entry before it, so the
        /// next GetValue yields the entry that followed the removed one.
        /// </summary>
        public void Toggle() {
            ListEntry following = current.next;
            current.Unlink();
            current = following;
        }
    }
}
