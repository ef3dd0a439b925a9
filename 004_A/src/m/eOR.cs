/*
 * Abstract node that owns u, an eOC list of eOs edges whose ends are addressed as side 0 (first)
 * and side 1 (last). Subclasses supply a label, a number and an eOJ representative. The base
 * reports end edges and the side an edge sits on, adds and removes edges at the ends, and detaches
 * edges that have no original edges (Fx) from both endpoints.
 */
namespace m
{
internal abstract class eOR
{
    internal eOC u;

    internal abstract string FW();

    internal abstract int FK();

    internal abstract eOJ Fc();

    internal eOR()
    {
        this.u=new eOC();
    }

    internal virtual string m()
    {
        return evH.i<object>(this.u,366,362);
    }

    internal virtual eOC A()
    {
        return this.u;
    }

    internal virtual eOs Ly(eOs edge)
    {
        return this.u.Lt(edge);
    }

    internal virtual eOs w()
    {
        return this.u.xS();
    }

    internal virtual eOs o()
    {
        return this.u.xj();
    }

    internal virtual eOs A(int side)
    {
        if(side!=0)
        {
            return this.u.xj();
        }
        return this.u.xS();
    }

    /// <summary>
    /// Example: for list [a, b] and edge b it returns 1. For list [a] or an empty list it returns
    /// defaultSide, because the ends are not distinct. An edge at neither end of a list with
    /// distinct ends throws.
    /// </summary>
    internal virtual int FV(eOs edge,int defaultSide)
    {
        if(!this.u.xN())
        {
            return defaultSide;
        }
        if(this.u.xS()==edge)
        {
            return 0;
        }
        if(this.u.xj()==edge)
        {
            return 1;
        }
        string[] parts=new string[5];
        parts[0]="Edge ";
        parts[1]=evH.i<object>(edge,657,661);
        parts[2]=" not adjacent to the node";
        parts[3]=evH.i<object>(this,989,985);
        parts[4]="!";
        throw new System.Exception(string.Concat(parts));
    }

    /// <summary>
    /// Unlinks the first element if its edge has original edges and is unmarked, or else the last
    /// element if that one qualifies, and returns the removed edge. If neither end qualifies it
    /// returns null and changes nothing.
    /// </summary>
    internal virtual eOs Vu()
    {
        if(this.u.xS().FS())
        {
            return this.u.xx().G().w();
        }
        if(this.u.xj().FS())
        {
            return this.u.xi().G().w();
        }
        return null;
    }

    internal virtual bool VV()
    {
        return this.u.xN();
    }

    internal virtual eOa LJ(eOs edge)
    {
        return this.u.LI(edge);
    }

    internal virtual eOa LQ(eOs edge)
    {
        return this.u.Le(edge);
    }

    /// <summary>
    /// Removes the end edge at side, which must have no original edges, from this list. It also
    /// removes that edge from the far endpoint's list when it sits at either end there. Any other
    /// case throws.
    /// </summary>
    internal virtual void Z(int side)
    {
        eOR other=null;
        eOs shortcut=null;
        if(side==0 && this.u.xS().Fx())
        {
            other=this.u.xS().LM(this);
            shortcut=this.u.xx().G().w();
        }
        else if(side==1 && this.u.xj().Fx())
        {
            other=this.u.xj().LM(this);
            shortcut=this.u.xi().G().w();
        }
        else
        {
            throw new System.Exception("Couldn't find any Shortcut-Edge!");
        }
        if(other.w()==shortcut)
        {
            other.A().xx().G();
        }
        else if(other.o()==shortcut)
        {
            other.A().xi().G();
        }
    }

    /// <summary>
    /// Inserts edge next to neighbor, which must be at one end. At the head end it goes to the head
    /// if the ends differ, else to the tail if side is nonzero and to the head otherwise.
    /// </summary>
    internal virtual void gz(eOs edge,eOs neighbor,int side)
    {
        if(this.u.xS()==neighbor)
        {
            if(this.VV())
            {
                this.LQ(edge);
            }
            else if(side!=0)
            {
                this.LJ(edge);
            }
            else
            {
                this.LQ(edge);
            }
            return;
        }
        if(this.u.xj()==neighbor)
        {
            this.LJ(edge);
            return;
        }
        throw new System.Exception("Edge was not found!");
    }

    /// <summary>
    /// End edges are removed in constant time; any other edge is found by a linear scan that
    /// removes its first occurrence.
    /// </summary>
    internal virtual void La(eOs edge)
    {
        if(this.u.xS()==edge)
        {
            this.u.xx().G();
            return;
        }
        if(this.u.xj()==edge)
        {
            this.u.xi().G();
            return;
        }
        this.u.LL(edge);
    }

    /// <summary>
    /// Base nodes are never flagged removed; eOf overrides this.
    /// </summary>
    internal virtual bool Fn()
    {
        return false;
    }
}
}
