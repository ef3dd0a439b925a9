using System;

/// <summary>
/// A doubly-linked list of elements.
/// </summary>
internal class ElementList {
    /// <summary>
    /// head and tail are sentinels without an edge. Each element keeps two unordered links, and the
    /// direction is found by the neighbour you came from.
    /// </summary>
    private ListElement head;
    private ListElement tail;

    /// <summary>
    /// Instantiates a new empty doubly-linked list.
    /// </summary>
    internal ElementList() {
        // The head's link 1 and the tail's link 0 stay null, so GetOtherLink(null) on a sentinel
        // gives its inner neighbour.
        this.head = new ListElement(null, null, null);
        this.tail = new ListElement(null, null, this.head);
        this.head.SetLink(0, this.tail);
    }

    /// <summary>
    /// Indicates whether the list has no elements.
    /// </summary>
    internal virtual bool IsEmpty() {
        return (this.head.GetOtherLink(null) == this.tail);
    }

    /// <summary>
    /// Removes all elements from this list.
    /// </summary>
    internal virtual void Reset() {
        this.head.SetLink(0, this.tail);
        this.head.SetLink(1, null);
        this.tail.SetLink(1, this.head);
        this.tail.SetLink(0, null);
    }

    /// <summary>
    /// Reverts this list, i.e. swaps the two ends.
    /// </summary>
    internal virtual void Swap() {
        // Reversing only swaps the sentinel roles. Element links have no fixed direction, so
        // nothing else changes.
        ListElement previousHead;
        previousHead = this.head;
        this.head = this.tail;
        this.tail = previousHead;
    }

    /// <summary>
    /// Returns a new enumerator starting at the first element.
    /// </summary>
    public virtual IToggleable GetEnumerator() {
        return new ElementEnumerator(this);
    }

    /// <summary>
    /// Inserts an element at the end of this list.
    /// </summary>
    /// <returns>
    /// The newly created list element.
    /// </returns>
    internal virtual ListElement AddLast(MergedEdge edge) {
        ListElement newElement = new ListElement(edge, null, null);
        this.AppendElement(newElement);
        return newElement;
    }

    /// <summary>
    /// Inserts the specified element at the end of this list.
    /// </summary>
    internal virtual void AppendElement(ListElement newElement) {
        // Inserts before the tail by going through the last element and naming the side that does
        // not face the tail.
        ListElement elem = (this.tail.GetOtherLink(null)).GetOtherLink(this.tail);
        (this.tail.GetOtherLink(null)).InsertAfterLink(elem, newElement);
    }

    /// <summary>
    /// Inserts an element at the start of this list.
    /// </summary>
    /// <returns>
    /// The newly created list element.
    /// </returns>
    internal virtual ListElement AddFirst(MergedEdge edge) {
        ListElement newElement = new ListElement(edge, null, null);
        this.PrependElement(newElement);
        return newElement;
    }

    /// <summary>
    /// Inserts the specified element at the start of this list.
    /// </summary>
    internal virtual void PrependElement(ListElement newElement) {
        this.head.InsertAfterLink(null, newElement);
    }

    /// <summary>
    /// Inserts the specified list at the end of this list.
    /// </summary>
    internal virtual void AppendList(ElementList other) {
        ListElement beforeLast = (this.tail.GetOtherLink(null)).GetOtherLink(this.tail);
        (this.tail.GetOtherLink(null)).SpliceList(beforeLast, other);
    }

    /// <summary>
    /// Inserts the specified list at the start of this list.
    /// </summary>
    internal virtual void PrependList(ElementList other) {
        this.head.SpliceList(null, other);
    }

    /// <summary>
    /// Reverts the specified list and inserts it at the end of this list.
    /// </summary>
    internal virtual void SwapAndAppend(ElementList other) {
        other.Swap();
        this.AppendList(other);
    }

    /// <summary>
    /// Reverts the specified list and inserts it at the start of this list.
    /// </summary>
    internal virtual void SwapAndPrepend(ElementList other) {
        other.Swap();
        this.PrependList(other);
    }

    /// <summary>
    /// Removes the specified element from this list.
    /// </summary>
    internal virtual void RemoveEdgeFromList(MergedEdge edge) {
        // Stops at the first element holding edge and unlinks it. If no element holds it, the loop
        // ends at the tail and Toggle acts on the last element visited.
        IToggleable enumerator = this.GetEnumerator();
        while (enumerator.IsEnabled()) {
            if (enumerator.GetValue() == edge) {
                break;
            }
        }
        enumerator.Toggle();
    }

    /// <summary>
    /// Returns the first element of this list.
    /// </summary>
    /// <returns>
    /// The first element of this list.
    /// </returns>
    internal virtual ListElement GetHeadElement() {
        return this.head.GetOtherLink(null);
    }

    /// <summary>
    /// Returns the last element of this list.
    /// </summary>
    /// <returns>
    /// The last element of this list.
    /// </returns>
    internal virtual ListElement GetTailElement() {
        return this.tail.GetOtherLink(null);
    }

    /// <summary>
    /// Returns the head element of this list.
    /// </summary>
    internal virtual ListElement GetHeadSentinel() {
        return this.head;
    }

    /// <summary>
    /// Returns the tail element of this list.
    /// </summary>
    internal virtual ListElement GetTailSentinel() {
        return this.tail;
    }

    /// <summary>
    /// Returns the edge of the first element of this list.
    /// </summary>
    internal virtual MergedEdge GetFirstListEdge() {
        return ((this.head.GetOtherLink(null)).GetEdge());
    }

    /// <summary>
    /// Returns the edge of the last element of this list.
    /// </summary>
    internal virtual MergedEdge GetLastListEdge() {
        return ((this.tail.GetOtherLink(null)).GetEdge());
    }

    /// <summary>
    /// Returns the edge of the second element of this list.
    /// </summary>
    internal virtual MergedEdge GetSecondEdge() {
        // On a list with fewer than two elements this reaches a sentinel or null.
        ListElement element = this.head.GetOtherLink(null);
        if (element != null) {
            element = element.GetOtherLink(this.head);
        }
        return element.GetEdge();
    }

    /// <summary>
    /// Returns the second element of this list.
    /// </summary>
    internal virtual ListElement GetSecondElement() {
        ListElement element = this.head.GetOtherLink(null);
        if (element != null) {
            element = element.GetOtherLink(this.head);
        }
        return element;
    }

    /// <summary>
    /// Returns the edge of the second to last element of this list.
    /// </summary>
    internal virtual MergedEdge GetSecondToLastEdge() {
        ListElement element = (this.tail.GetOtherLink(null)).GetOtherLink(this.tail);
        if (element != null) {
            return (element.GetEdge());
        }
        return null;
    }

    /// <summary>
    /// Returns the second to last element of this list.
    /// </summary>
    internal virtual ListElement GetSecondToLastElement() {
        ListElement element = (this.tail.GetOtherLink(null)).GetOtherLink(this.tail);
        if (element != null) {
            return element;
        }
        return null;
    }

    /// <summary>
    /// Links the last element to the specified element in place of the tail.
    /// </summary>
    internal virtual void SetLastElement(ListElement element) {
        (this.tail.GetOtherLink(null)).ReplaceLink(this.tail, element);
    }

    /// <summary>
    /// Links the first element to the specified element in place of the head.
    /// </summary>
    internal virtual void SetFirstElement(ListElement element) {
        (this.head.GetOtherLink(null)).ReplaceLink(this.head, element);
    }

    /// <summary>
    /// Return the element of this list opposite to the element parameter.
    /// </summary>
    internal virtual MergedEdge GetOppositeEnd(MergedEdge edge) {
        if (this.IsEmpty()) {
            throw new Exception("Cannot search for the opposite element if list is empty!");
        }
        if ((this.head.GetOtherLink(null)).GetEdge() == edge) {
            return (this.tail.GetOtherLink(null)).GetEdge();
        }
        if ((this.tail.GetOtherLink(null)).GetEdge() != edge) {
            throw new Exception("Element " + edge.ToString() + " is not at one of the ends of the list " + this.ToString() + "!");
        }
        return (this.head.GetOtherLink(null)).GetEdge();
    }

    /// <summary>
    /// Indicates whether the list is not empty and its two ends hold different elements.
    /// </summary>
    internal virtual bool HasDistinctEnds() {
        return (!this.IsEmpty() && ((this.head.GetOtherLink(null)).GetEdge() != (this.tail.GetOtherLink(null)).GetEdge()));
    }

    /// <summary>
    /// The string representation of this doubly-linked list.
    /// </summary>
    /// <returns>
    /// A string in the form "[(elem1), (elem2), ...]".
    /// </returns>
    public override string ToString() {
        String str = "[";
        IToggleable enumerator = this.GetEnumerator();
        while (enumerator.IsEnabled()) {
            if (str != "[") {
                str = str + ", ";
            }
            str = str + "(" + enumerator.GetValue().ToString() + ")";
        }
        return str + "]";
    }

    /// <summary>
    /// Enumerator that tracks the previous and next elements, because element links have no fixed
    /// direction. Toggle removes the element most recently returned.
    /// </summary>
    private sealed class ElementEnumerator : IToggleable {
        internal ListElement current;
        internal ListElement next;
        private readonly ElementList list;

        public ElementEnumerator(ElementList list) {
            this.list = list;
            this.current = null;
            this.next = this.list.head;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsEnabled() {
            // The Toggle name is the interface name here; this method tells whether another
            // element remains.
            return (this.next.GetOtherLink(this.current) != this.list.tail);
        }

        public object GetValue() {
            ListElement previous = this.next;
            this.next = this.next.GetOtherLink(this.current);
            this.current = previous;
            return this.next.GetEdge();
        }

        public void Toggle() {
            ListElement previous = this.current;
            this.current = this.current.GetOtherLink(this.next);
            this.next = previous;
            this.next.GetOtherLink(this.current).Unlink();
        }
    }
}
