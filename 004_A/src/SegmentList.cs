/*
 * Collects ShapeSegments in a list. It sums their node counts and adds an extent constraint to a
 * LabelBox for every pairing of items across two lists.
 */
using System.Text;
using Algo = zaldaNia.Algorithms;
using Geo = zaldaNia.Algorithms.Geometry;

/// <summary>
/// Holds ShapeSegment items in insertion order; every member casts items back to ShapeSegment, so only
/// ShapeSegment values may be added.
/// </summary>
internal class SegmentList {
    // Fields

    private Algo.YList items;

    // Constructors

    public SegmentList() {
        items = new Algo.YList();
    }

    public SegmentList(ShapeSegment segment) : this() {
        AddItem(segment);
    }

    // Methods

    public virtual void AddItem(ShapeSegment segment) {
        items.Add(segment);
    }

    /// <summary>
    /// Sums NodeCount over all segments rather than any geometric length; an empty list gives 0.
    /// </summary>
    public virtual double TotalLength() {
        double fWeight = 0;
        for (Algo.ListCell lc = items.FirstCell; lc != null; lc = lc.Succ()) {
            ShapeSegment bs = (ShapeSegment)lc.Info;
            fWeight += bs.NodeCount;
        }
        return fWeight;
    }

    public virtual Algo.ICursor GetCursor() {
        return items.Cursor();
    }

    public virtual ShapeSegment FirstItem() {
        return (ShapeSegment)GetCursor().Current;
    }

    // Other methods

    public static void ApplyToPairs(
        LabelBox labelBox, SegmentList firstList, SegmentList secondList, int kind) {
        // Every item of the first list is paired with every item of the second, giving n*m
        // constraint calls with the same kind. The first-list segment is always passed first.
        Algo.ICursor ic0 = firstList.GetCursor();
        while (ic0.Ok) {
            ShapeSegment first = (ShapeSegment)ic0.Current;
            Algo.ICursor ic1 = secondList.GetCursor();
            while (ic1.Ok) {
                ShapeSegment second = (ShapeSegment)ic1.Current;
                labelBox.AddExtentConstraint(first, second, kind);
                ic1.Next();
            }
            ic0.Next();
        }
    }

    public override string ToString() {
        StringBuilder sb = new StringBuilder();
        Algo.ICursor c = GetCursor();
        while (c.Ok) {
            ShapeSegment segment = (ShapeSegment)c.Current;
            // Each segment is followed by two spaces, including the last.
            sb.Append(segment.ToString() + "  ");
            c.Next();
        }
        return sb.ToString();
    }
}
