/*
 * Forwards each of its four public calls to one eOK instance created in the constructor. eOv uses
 * the bool returned by LF(context) to decide whether to take its result from a() or from its
 * handler.
 */
namespace m
{
internal sealed class eOp
{
    internal eOK w;

    public eOp()
    {
        this.w=new eOK();
    }

    public bool LF(zaldaNia.jalsaTro.Algorithms.Graph graph)
    {
        return this.w.LR(graph);
    }

    public bool LF(eKe context)
    {
        return this.w.Lh(context);
    }

    public Ws a()
    {
        return this.w.h();
    }

    public bool m(eKe context)
    {
        return this.w.cc(context);
    }

    internal static void j<T0,T1>(T1 array,T0 value,int index,int key1,int key2)
    {
        ((System.Array)(object)array).SetValue(value,index);
    }

    internal static int G<T0,T1>(T1 text,T0 value,int startIndex,short key1,int key2) where T0:class where T1:class
    {
        return ((string)(object)text).IndexOf((string)(object)value,startIndex);
    }
}
}
