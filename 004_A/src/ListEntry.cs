/// <summary>
/// Holds one arc and two links for the ring used by ArcList, where moving along previous goes
/// forward in list order. InsertAfter and InsertBefore both place the new or given entry right
/// after this one in that order, and SpliceList does the same for a whole list.
/// </summary>
internal class ListEntry {
    internal Arc arc;
    internal ListEntry previous;
    internal ListEntry next;
    internal ListEntry(Arc entryArc, ListEntry previousEntry, ListEntry nextEntry) {
        arc = entryArc;
        previous = previousEntry;
        next = nextEntry;
    }
    internal virtual Arc GetArc() {
        return arc;
    }
    internal virtual void SetPrevious(ListEntry entry) {
        previous = entry;
    }
    internal virtual void SetNext(ListEntry entry) {
        next = entry;
    }
    internal virtual ListEntry GetPrevious() {
        return previous;
    }
    internal virtual ListEntry GetNext() {
        return next;
    }
    /// <summary>
    /// The neighbours are joined around this entry, but its own previous and next stay as they
    /// were, which ArcEnumerator.Toggle uses to step on.
    /// </summary>
    internal virtual void Unlink() {
        previous.SetNext(next);
        next.SetPrevious(previous);
    }
    internal virtual void InsertBefore(ListEntry entry) {
        entry.SetPrevious(previous);
        entry.SetNext(this);
        previous.SetNext(entry);
        SetPrevious(entry);
    }
    internal virtual void SpliceList(ArcList list) {
        if (!list.IsEmpty()) {
            previous.SetNext(list.GetLastEntry());
            list.GetLastEntry().SetPrevious(previous);
            SetPrevious(list.GetFirstEntry());
            list.GetFirstEntry().SetNext(this);
        }
    }
    internal virtual ListEntry InsertAfter(Arc newArc) {
        ListEntry entry = new ListEntry(newArc, previous, this);
        previous.SetNext(entry);
        SetPrevious(entry);
        return entry;
    }
}
