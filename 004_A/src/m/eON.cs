/*
 * Node of the circular doubly linked list eOi. It holds an eOf item with next link O and previous
 * link P. Its methods unlink the node, insert a node or a new item right after it, or splice a
 * whole eOi after it.
 */
using m;
using zaldaNia.jalsaTro.Algorithms.Util;
namespace m
{
internal sealed class eON
{
    internal eOf k;
    internal eON O;
    internal eON P;

    internal eON(eOf item,eON next,eON previous)
    {
        this.k=item;
        this.O=next;
        this.P=previous;
    }

    internal eOf o()
    {
        return this.k;
    }

    internal void Lc(eON node)
    {
        this.O=node;
    }

    internal void A(eON node)
    {
        this.P=node;
    }

    internal eON p()
    {
        return this.O;
    }

    internal eON q()
    {
        return this.P;
    }

    /// <summary>
    /// Makes both neighbours skip this node but leaves its own links unchanged, which is what lets
    /// eOi's iterator step back from a removed node.
    /// </summary>
    internal void s()
    {
        this.O.A(this.P);
        this.P.Lc(this.O);
    }

    internal void w(eON node)
    {
        node.Lc(this.O);
        node.A(this);
        this.O.A(node);
        this.Lc(node);
    }

    /// <summary>
    /// Inserts the donor's first-to-last nodes between this node and its successor; the donor's
    /// sentinel links are not changed.
    /// </summary>
    internal void Lc(eOi list)
    {
        if(!list.U())
        {
            this.O.A(list.G());
            list.G().Lc(this.O);
            this.Lc(list.w());
            list.w().A(this);
        }
    }

    internal eON Lc(eOf item)
    {
        eON node;
        node=new eON(item,this.O,this);
        this.O.A(node);
        this.Lc(node);
        return node;
    }
}
}
