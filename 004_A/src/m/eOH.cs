/*
 * Processes a graph by running the inherited dK step and handing every edge from the graph's VA
 * cursor to the context's Mg. It then calls the context's A, MK and d steps, starting from the
 * cursor's first item. Edges reported to the y override are collected, and g returns them.
 */
using m;
namespace m
{
internal sealed class eOH:pf,eKC
{
    private Ws edges;
    private zaldaNia.jalsaTro.Algorithms.Graph graph;

    public void ty(eKe context)
    {
        this.graph=context.k();
        this.dK(this.graph);
        WJ.C(0,"  Create reversed edges ...");
        Wm cursor=this.graph.VA();
        cursor.x();
        while(true)
        {
            if(!cursor.Q)
            {
                break;
            }
            context.Mg(cursor.M);
            cursor.K();
        }
        context.A();
        cursor.x();
        context.d(context.MK(cursor.M));
    }

    public Ws g()
    {
        return this.edges;
    }

    /// <summary>
    /// Skipped edges are neither recorded nor passed to the cell's PB.
    /// </summary>
    protected override void y(Wv edge,WC cell,bool skip)
    {
        if(!skip)
        {
            this.edges.Add(edge);
            cell.p.PB(edge);
        }
    }

    public eOH()
    {
        this.edges=new Ws();
        this.graph=null;
    }
}
}
