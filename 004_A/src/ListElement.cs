/*
 * List node that holds a MergedEdge and two neighbour links with no fixed forward side, so walking
 * the list means asking GetOtherLink for the neighbour not just visited. The insert and splice
 * methods rewire both the neighbour's back link and this node's own link. ElementList's sentinel
 * nodes use a null link to mark their outer side.
 */
using System;

internal class ListElement {
    internal ListElement firstLink;
    internal ListElement secondLink;
    internal MergedEdge edge;

    internal ListElement(MergedEdge edge, ListElement firstLink, ListElement secondLink) {
        this.edge = edge;
        this.firstLink = firstLink;
        this.secondLink = secondLink;
    }

    internal virtual MergedEdge GetEdge() {
        return this.edge;
    }

    /// <summary>
    /// Null matches a null link, which is how a sentinel is asked for its only neighbour; an
    /// argument linked to neither side throws.
    /// </summary>
    internal virtual ListElement GetOtherLink(ListElement link) {
        if (link == this.firstLink) {
            return this.secondLink;
        }
        if (link != this.secondLink) {
            throw new Exception("Link not known!");
        }
        return this.firstLink;
    }

    internal virtual ListElement GetLink(int index) {
        if (index == 0) {
            return this.firstLink;
        }
        return this.secondLink;
    }

    internal virtual void SetLink(int index, ListElement link) {
        if (index == 0) {
            this.firstLink = link;
        }
        else {
            this.secondLink = link;
        }
    }

    internal virtual void ReplaceLink(ListElement oldLink, ListElement newLink) {
        if (oldLink == this.firstLink) {
            this.firstLink = newLink;
            return;
        }
        if (oldLink != this.secondLink) {
            throw new Exception("Link not known!");
        }
        this.secondLink = newLink;
    }

    internal virtual int GetLinkIndex(ListElement link) {
        if (link == this.firstLink) {
            return 0;
        }
        if (link != this.secondLink) {
            throw new Exception("Element not adjacent to this element!");
        }
        return 1;
    }

    /// <summary>
    /// Links the two neighbours to each other, then clears both of this node's links so the
    /// detached node points nowhere.
    /// </summary>
    internal virtual ListElement Unlink() {
        if (this.firstLink != null) {
            this.firstLink.ReplaceLink(this, this.secondLink);
        }
        if (this.secondLink != null) {
            this.secondLink.ReplaceLink(this, this.firstLink);
        }
        this.firstLink = null;
        this.secondLink = null;
        return this;
    }

    /// <summary>
    /// Puts element on the side away from link, with the same orientation as this node: with P-A-N,
    /// A.InsertAfterLink(P, E) gives P-A-E-N.
    /// </summary>
    internal virtual void InsertAfterLink(ListElement link, ListElement element) {
        if (link == this.firstLink) {
            this.secondLink.ReplaceLink(this, element);
            element.SetLink(1, this.secondLink);
            this.secondLink = element;
            element.SetLink(0, this);
        } else {
            if (link != this.secondLink) {
                throw new Exception("Link not known!");
            }
            this.firstLink.ReplaceLink(this, element);
            element.SetLink(0, this.firstLink);
            this.firstLink = element;
            element.SetLink(1, this);
        }
    }

    /// <summary>
    /// Moves all of list's elements next to this node, on the side away from link. The far
    /// neighbour is linked to list's last element and this node to its first, those end elements
    /// drop their sentinel links for these nodes, and Reset then leaves list empty. An empty list
    /// changes nothing.
    /// </summary>
    internal virtual void SpliceList(ListElement link, ElementList list) {
        if (!list.IsEmpty()) {
            if (link == this.firstLink) {
                this.secondLink.ReplaceLink(this, list.GetTailElement());
                list.SetLastElement(this.secondLink);
                this.secondLink = list.GetHeadElement();
                list.SetFirstElement(this);
            } else {
                if (link != this.secondLink) {
                    throw new Exception("Link not known!");
                }
                this.firstLink.ReplaceLink(this, list.GetTailElement());
                list.SetLastElement(this.firstLink);
                this.firstLink = list.GetHeadElement();
                list.SetFirstElement(this);
            }
            list.Reset();
        }
    }

    /// <summary>
    /// Inserts element between this node and its neighbour at index, with the same orientation; the
    /// neighbour must not be null.
    /// </summary>
    internal virtual ListElement InsertLink(int index, ListElement element) {
        ListElement neighbour = this.GetLink(index);
        element.SetLink(index, neighbour);
        element.SetLink(index ^ 1, this);
        neighbour.ReplaceLink(this, element);
        this.SetLink(index, element);
        return element;
    }

    internal virtual ListElement InsertEdge(int index, MergedEdge edge) {
        return this.InsertLink(index, new ListElement(edge, null, null));
    }
}
