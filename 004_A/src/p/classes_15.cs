/*
 * Groups three pieces that work on graph data. GiV is bound to one node and its graph: it turns a
 * direction code and an edge's mark into a dM value, and reports the node's labels in absolute
 * coordinates to a Rd.QW sink. GiG gives uu sets equality, hashing and a remove-all over the WA
 * iteration protocol. Giu holds static factories for three WP types.
 */
using System;
using Array = System.Array;
using Math = System.Math;
using Type = System.Type;
using ResourceManager = System.Resources.ResourceManager;
using URI = System.Uri;
namespace p
{
internal sealed partial class GiV
{
    private Wc node;
    private WO graph;
    internal GiV(Wc owner, WO ownerGraph)
    {
        node = owner;
        graph = ownerGraph;
    }
    /// <summary>
    /// Codes 0 and 2 choose between afl and afm, and codes 1 and 3 between s and y. A mark on the
    /// edge swaps the pair, so code 0 on a marked edge gives what code 2 gives on an unmarked one.
    /// Any other code throws.
    /// </summary>
    private dM ResolveDirection(GZ edge, sbyte direction)
    {
        WV marks = (WV) graph.lm(Rd.bhg);
        bool marked = !(marks.g(edge) == null);
        switch (direction)
        {
            case 0:
                return marked ? dM.afl : dM.afm;
            case 1:
                return marked ? dM.s : dM.y;
            case 2:
                return marked ? dM.afm : dM.afl;
            case 3:
                return marked ? dM.y : dM.s;
            default:
                throw new InvalidOperationException(yu.R<object, object>("Unknown node placer direction ", (object) direction, 'ƾ', 398));
        }
    }
    /// <summary>
    /// Nothing is reported when the graph has no kG.n map or the node has no label array. The first
    /// two values of each label box are relative to the node's centre, so the centre is added
    /// before they go to a.x with the box's other two values.
    /// </summary>
    internal void G(Rd.QW a)
    {
        uh bounds = graph.lV(node);
        Gt labelMap = graph.lm(kG.n);
        if (labelMap != null)
        {
            kV[] labels = (kV[]) labelMap.g(node);
            if (labels != null)
            {
                double centerX = bounds.s + (bounds.J / 2d);
                double centerY = bounds.W + (bounds.w / 2d);
                for (int index = 0; index < labels.Length; index++)
                {
                    kV label = labels[index];
                    Gn box = label.j.r;
                    a.x(box.F + centerX, box.cz + centerY, box.db, box.dc);
                }
            }
        }
    }
    private sealed partial class jTi : IComparable
    {
        /// <summary>
        /// Pairs a label with its position in the node's label array.
        /// </summary>
        internal kV X;
        internal int J;
        internal jTi(kV label, int index)
        {
            X = label;
            J = index;
        }
    }
}
internal abstract class GiG : Wn, uu
{
    /// <summary>
    /// The size check lets sets of different sizes fail before i compares the items.
    /// </summary>
    public override bool Equals(object a)
    {
        if (a == this)
        {
            return true;
        }
        if (!(a is uu))
        {
            return false;
        }
        WP other = (WP) a;
        if (other.w != Count)
        {
            return false;
        }
        return i(other);
    }
    /// <summary>
    /// Item hashes are added to a start value of 23. Addition does not depend on order, so sets
    /// with the same items in a different iteration order hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 23;
        WA items = l();
        while (true)
        {
            if (!items.d)
            {
                break;
            }
            object item = items.m();
            hash += Gku.o<object>(item, 90, 'f');
        }
        return hash;
    }
    /// <summary>
    /// The set to walk is chosen by size. The argument is iterated when this set is at least as
    /// large; otherwise this set is walked and matching items are removed through the iterator.
    /// </summary>
    public override bool l(WP a)
    {
        bool changed = false;
        if (Count >= a.w)
        {
            WA others = a.l();
            while (others.d)
            {
                object item = others.m();
                if (Remove(item))
                {
                    changed = true;
                }
            }
        }
        else
        {
            WA items = l();
            while (items.d)
            {
                object item = items.m();
                if (a.Contains(item))
                {
                    // While this set is being walked, items are removed through its iterator
                    // rather than through Remove.
                    items.q();
                    changed = true;
                }
            }
        }
        return changed;
    }
    protected GiG()
    {}
}
/// <summary>
/// The no-argument forms create a WX, a uQ or a Guu, and the WP-taking forms build the same types
/// from a given WP.
/// </summary>
public static class Giu
{
    public static WP G()
    {
        return new WX();
    }
    public static WP A(WP a)
    {
        return new WX(a);
    }
    public static WP x()
    {
        return new uQ();
    }
    public static WP n(WP a)
    {
        return new uQ(a);
    }
    public static WP k()
    {
        return new Guu();
    }
    public static WP x(WP a)
    {
        return new Guu(a);
    }
}
}
