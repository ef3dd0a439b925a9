/*
 * Element of the eOC list. It holds an eOs edge and two neighbour links, Y and E, with no fixed
 * forward direction. Traversal passes p the neighbour just left and gets the other one back, which
 * is what lets eOC reverse a list by swapping its sentinels. The remaining methods replace one
 * link, unlink the element, insert another element beside it, or splice a whole list in.
 */
namespace m
{
internal sealed class eOa
{
    internal eOa Y;
    internal eOa E;
    internal eOs K;

    internal static byte[] yU;

    internal eOa(eOs edge,eOa first,eOa second)
    {
        this.K=edge;
        this.Y=first;
        this.E=second;
    }

    internal eOs w()
    {
        return this.K;
    }

    /// <summary>
    /// Throws when neighbor is neither link. A null neighbor selects a sentinel's inner link,
    /// because its outer link is null.
    /// </summary>
    internal eOa p(eOa neighbor)
    {
        if(neighbor==this.Y)
        {
            return this.E;
        }
        if(neighbor==this.E)
        {
            return this.Y;
        }
        throw new System.Exception("Link not known!");
    }

    internal eOa Lu(int side)
    {
        if(side!=0)
        {
            return this.E;
        }
        return this.Y;
    }

    internal void FW(int side,eOa element)
    {
        if(side==0)
        {
            this.Y=element;
            return;
        }
        this.E=element;
    }

    internal void FK(eOa oldNeighbor,eOa newNeighbor)
    {
        if(oldNeighbor==this.Y)
        {
            this.Y=newNeighbor;
            return;
        }
        if(oldNeighbor==this.E)
        {
            this.E=newNeighbor;
            return;
        }
        throw new System.Exception("Link not known!");
    }

    internal int Lu(eOa neighbor)
    {
        if(neighbor==this.Y)
        {
            return 0;
        }
        if(neighbor==this.E)
        {
            return 1;
        }
        throw new System.Exception("Element not adjacent to this element!");
    }

    /// <summary>
    /// Joins the two neighbours to each other, skipping a null one, then clears both links so the
    /// element can be inserted elsewhere.
    /// </summary>
    internal eOa G()
    {
        if(this.Y!=null)
        {
            this.Y.FK(this,this.E);
        }
        if(this.E!=null)
        {
            this.E.FK(this,this.Y);
        }
        this.Y=null;
        this.E=null;
        return this;
    }

    /// <summary>
    /// Inserts element on the side opposite from; the link on that side must be non-null. Example:
    /// with Y=a and E=b, FW(a, x) yields a, this, x, b, with x.Y=this and x.E=b.
    /// </summary>
    internal void FW(eOa from,eOa element)
    {
        if(from==this.Y)
        {
            this.E.FK(this,element);
            element.FW(1,this.E);
            this.E=element;
            element.FW(0,this);
            return;
        }
        if(from==this.E)
        {
            this.Y.FK(this,element);
            element.FW(0,this.Y);
            this.Y=element;
            element.FW(1,this);
            return;
        }
        throw new System.Exception("Link not known!");
    }

    /// <summary>
    /// Splices the whole donor list in on the side opposite from. That neighbour is joined to the
    /// donor's last element and this element to its first, then q empties the donor. An empty donor
    /// changes nothing.
    /// </summary>
    internal void FK(eOa from,eOC list)
    {
        if(!list.Y())
        {
            if(from==this.Y)
            {
                this.E.FK(this,list.xi());
                list.Le(this.E);
                this.E=list.xx();
                list.LL(this);
            }
            else if(from==this.E)
            {
                this.Y.FK(this,list.xi());
                list.Le(this.Y);
                this.Y=list.xx();
                list.LL(this);
            }
            else
            {
                throw new System.Exception("Link not known!");
            }
            list.q();
        }
    }

    /// <summary>
    /// Inserts element between this element and its neighbour at side. That neighbour must exist,
    /// so a sentinel's outer side cannot be used.
    /// </summary>
    internal eOa FK(int side,eOa element)
    {
        eOa neighbor;
        neighbor=this.Lu(side);
        element.FW(side,neighbor);
        element.FW(side^1,this);
        neighbor.FK(this,element);
        this.FW(side,element);
        return element;
    }

    internal eOa FK(int side,eOs edge)
    {
        return this.FK(side,new eOa(edge,null,null));
    }
}
}
