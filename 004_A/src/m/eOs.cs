/*
 * Edge between two eOR nodes. It records the original Wv edges it stands for, a direction sign
 * starting at 1, and a marked flag. An edge built without a Wv has no list at all, which Fx
 * reports and which makes FS false. LM and q replace a source that has been flagged removed with
 * its eOJ representative before answering.
 */
using m;
using System;
using zaldaNia.jalsaTro.Algorithms.Util;
namespace m
{
internal class eOs
{
    private eB edges;
    private int direction;
    private eOR source;
    private eOR target;
    private bool marked;

    internal eOs(eOR sourceNode,eOR targetNode,Wv edge)
    {
        this.edges=null;
        this.direction=1;
        this.edges=new eB();
        this.edges.Add(edge);
        this.source=sourceNode;
        this.target=targetNode;
    }

    /// <summary>
    /// Leaves edges null, so Fx is true and o returns 0. LM(Wv) and Vu need the list, so they apply
    /// only to edges built with a Wv.
    /// </summary>
    internal eOs(eOR sourceNode,eOR targetNode)
    {
        this.edges=null;
        this.direction=1;
        this.source=sourceNode;
        this.target=targetNode;
    }

    public override string ToString()
    {
        string text;
        text=aT.d<string,string,string>(this.source.FW(),"->",this.target.FW(),402,'ǌ');
        if(this.direction<0)
        {
            text=eHW.RlI.E<string,string>("-",text,'ŉ',316);
        }
        if(this.Fx())
        {
            text=eHW.RlI.E<string,string>(text,"*",'Ɖ',508);
        }
        if(!this.VB())
        {
            text+=" (ne)";
        }
        return text;
    }

    internal virtual eB m()
    {
        return this.edges;
    }

    internal virtual bool Fx()
    {
        return this.edges==null;
    }

    internal virtual bool FS()
    {
        return this.edges!=null && !this.marked;
    }

    /// <summary>
    /// Only the source is redirected; the target is compared as stored. Throws when node is neither
    /// endpoint.
    /// </summary>
    internal virtual eOR LM(eOR node)
    {
        if(this.source.Fn())
        {
            this.source=this.source.Fc();
        }
        if(this.source==node)
        {
            return this.target;
        }
        if(this.target==node)
        {
            return this.source;
        }
        string[] parts=new string[5];
        parts[0]="The edge ";
        parts[1]=evH.i<object>(this,898,902);
        parts[2]=" is not connected to the node ";
        parts[3]=evH.i<object>(node,793,797);
        parts[4]="!";
        throw new System.Exception(String.Concat(parts));
    }

    internal virtual void w(eOR node)
    {
        this.source=node;
    }

    internal virtual eOR q()
    {
        if(this.source.Fn())
        {
            this.source=this.source.Fc();
        }
        return this.source;
    }

    internal virtual eOR A()
    {
        return this.target;
    }

    /// <summary>
    /// Toggles between 1 and -1; ToString marks a negative sign.
    /// </summary>
    internal virtual void w()
    {
        this.direction*=-1;
    }

    internal virtual int r()
    {
        return this.direction;
    }

    internal virtual void LM(Wv edge)
    {
        this.edges.Add(edge);
    }

    /// <summary>
    /// Returns the number of original edges, or 0 for an edge without a list.
    /// </summary>
    internal virtual int o()
    {
        if(this.edges==null)
        {
            return 0;
        }
        return this.edges.u;
    }

    internal virtual Wv Vu()
    {
        return (Wv)this.edges.S;
    }

    internal virtual void VV()
    {
        this.marked=true;
    }

    internal virtual bool VB()
    {
        return this.marked;
    }

    /// <summary>
    /// Every plain edge weighs 1. eOy overrides this with a stored weight, and eOJ.gz sums these
    /// weights for the edge it creates.
    /// </summary>
    internal virtual int Fz()
    {
        return 1;
    }
}
}
