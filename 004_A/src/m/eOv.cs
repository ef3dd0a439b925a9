/*
 * Tries the eOp tester on a context first and falls back to the required handler when LF returns
 * false. state records which path ran (0 none, 1 tester, 2 handler), so g returns the matching
 * result; g throws if ty has not run yet.
 */
using m;
namespace m
{
internal sealed class eOv:eKC
{
    internal eKC H;
    private int state;
    private eOp tester;

    public eOv(eKC handler)
    {
        this.H=null;
        if(handler==null)
        {
            throw new System.ArgumentException("You must specify a handler for non-planar graphs!");
        }
        this.H=handler;
        this.tester=new eOp();
    }

    public void ty(eKe context)
    {
        if(this.tester.LF(context))
        {
            this.state=1;
            return;
        }
        this.H.ty(context);
        this.state=2;
    }

    public Ws g()
    {
        if(this.state==0)
        {
            throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
        }
        if(this.state==1)
        {
            return this.tester.a();
        }
        return this.H.g();
    }
}
}
