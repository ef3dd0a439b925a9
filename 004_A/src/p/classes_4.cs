/*
 * Holds the pieces of a tree layout. Gst wraps another Rl and computes a padded box around a set
 * of nodes. Gsy builds a left and a right contour for each subtree, from the leaves up, and packs
 * sibling subtrees minimalNodeDistance apart. It centres them under their parent, then assigns
 * positions from the root down using those offsets. GsO orders edges for Gsy's optional out-edge
 * sort, and GsZ keeps a box's extent after an orientation transform.
 */
using System;
using System.Collections;
using Array = System.Array;
using Math = System.Math;
using Type = System.Type;
using ResourceManager = System.Resources.ResourceManager;
using URI = System.Uri;
namespace p
{
internal sealed partial class Gst : Rl
{
    private Rl inner;
    private Wb insets;
    private Wc excludedNode;
    private WQ placements;
    private WQ replacements;
    private Rl innermost;
    /// <summary>
    /// When the inner provider is itself a Gst, innermost is taken from it, so a chain of wrappers
    /// reports the first provider that is not a Gst. A null padding becomes zero insets.
    /// </summary>
    public Gst(Rl innerProvider, Wc node, WW nodes, WQ placementMap, WQ replacementMap, Wb padding)
    {
        inner = innerProvider;
        excludedNode = node;
        placements = placementMap;
        cqa = nodes;
        replacements = replacementMap;
        if (innerProvider is Gst)
        {
            innermost = ((Gst) innerProvider).a();
        }
        else
        {
            innermost = innerProvider;
        }
        if (padding != null)
        {
            insets = padding;
        }
        else
        {
            insets = new Wb(0d, 0d, 0d, 0d);
        }
    }
    public Rl a()
    {
        return innermost;
    }
    public void aK(Wc node, WZ value)
    {
        inner.aK(node, value);
    }
    /// <summary>
    /// Unions the boxes of every node in cqa except excludedNode. A node with a non-null t is
    /// located directly with s. Any other node is located through its entry in replacements, with
    /// its own offset from graph.c added by GQ.m. The size always comes from graph.D of the node
    /// itself.
    /// </summary>
    private Gn CalculateBounds(WO graph, Wc node, Rd.QW placement)
    {
        Gn bounds = null;
        Wu cursor = cqa.s();
        while (cursor.e)
        {
            Wc current = cursor.h;
            if (current != excludedNode)
            {
                GQ location;
                if (current.t != null)
                {
                    location = s(current, node, graph, placement);
                }
                else
                {
                    Wc replacement = (Wc) replacements.g(current);
                    GQ replacementLocation = s(replacement, node, graph, placement);
                    GQ offset = graph.c(current);
                    location = GQ.m(replacementLocation, offset);
                }
                bounds = Union(bounds, new Gn(location, graph.D(current)));
            }
            cursor.V();
        }
        // The insets widen the union on each side. For example, a box at 10, 20 of size 100 by 50,
        // with n=5, d=3, o=7 and q=2, becomes a box at 5, 17 of size 112 by 55.
        bounds = new Gn(bounds.a_ - insets.n, bounds.x - insets.d, ((Gj) bounds).B + insets.n + insets.o, bounds.l + insets.d + insets.q);
        return bounds;
    }
    private Rd.QW GetPlacement(Wc node)
    {
        return (Rd.QW) placements.g(node);
    }
    /// <summary>
    /// A null side returns the other box, which lets CalculateBounds start its accumulation from
    /// null.
    /// </summary>
    private Gn Union(Gn first, Gn second)
    {
        if (first == null)
        {
            return second;
        }
        if (second == null)
        {
            return first;
        }
        double minX = GsV.l(first.a_, second.a_, 545, 590);
        double maxX = Gfs.jWK.w(first.a_ + ((Gj) first).B, second.a_ + ((Gj) second).B, 287, 287);
        double minY = GsV.l(first.x, second.x, 538, 629);
        double maxY = Gfs.jWK.w(first.x + first.l, second.x + second.l, 25, 25);
        return new Gn(minX, minY, maxX - minX, maxY - minY);
    }
    public Rb lO(Rd data, WO graph, Wc node)
    {
        return inner.lO(data, graph, node);
    }
}
internal sealed partial class Gsy : Xh
{
    private GGn tree;
    private WO graph;
    private IComparer edgeComparer;
    private WQ shapes;
    private int policy;
    private int style;
    private double minimalNodeDistance = 20d;
    private double minimalLayerDistance = 40d;
    public Gsy()
    {
        // GsO is the default edge order. Setting the comparer to null turns off SortOutEdges.
        edgeComparer = new GsO();
    }
    public IComparer f()
    {
        return edgeComparer;
    }
    public void a(IComparer value)
    {
        edgeComparer = value;
    }
    public int e()
    {
        return style;
    }
    public void a(int value)
    {
        style = value;
    }
    public int c()
    {
        return policy;
    }
    public void b(int value)
    {
        policy = value;
    }
    public double d()
    {
        return minimalNodeDistance;
    }
    public void a(double value)
    {
        minimalNodeDistance = value;
    }
    public double b()
    {
        return minimalLayerDistance;
    }
    public void b(double value)
    {
        minimalLayerDistance = value;
    }
    public override bool qW(WO g)
    {
        return PM.P(g);
    }
    /// <summary>
    /// PM.o supplies the edge cursor before layout. After layout, each of its edges goes through
    /// Qk.j and then g.R. The node map from g.Uk is handed back to g.Uj at the end. When g.X is
    /// true, the layout steps are skipped, but the edge loop and Uj still run.
    /// </summary>
    public override void qV(WO g)
    {
        if (!qW(g))
        {
            throw new zaldaNia.jalsaTro.Algorithms.InvalidGraphStructureException("Graph is not a tree");
        }
        Wf edgeCursor = PM.o(g);
        graph = g;
        tree = new GGn(g);
        Qk.G(g);
        shapes = g.Uk();
        if (!g.X)
        {
            // ComputeShape must have stored a jTf for every node before AssignCoordinates reads
            // the child offsets, and j runs on the placed tree.
            SortOutEdges();
            Wc root = tree.b();
            ComputeShape(root);
            AssignCoordinates(tree);
            j(tree);
        }
        while (!edgeCursor.M)
        {
            GZ edge = edgeCursor.o();
            Qk.j(g.lH(edge));
            g.R(edge);
        }
        g.Uj(shapes);
    }
    /// <summary>
    /// Calls v with the comparer on every node.
    /// </summary>
    private void SortOutEdges()
    {
        if (edgeComparer != null)
        {
            Wu nodes = graph.Ug();
            while (nodes.e)
            {
                nodes.h.v(edgeComparer);
                nodes.V();
            }
        }
    }
    private Gd[] GetLayers(GGn layoutTree)
    {
        Gd[] layers = new Gd[layoutTree.c()];
        int index = 0;
        while (true)
        {
            if (index >= layers.Length)
            {
                break;
            }
            layers[index] = new Gd();
            index++;
        }
        layoutTree.b();
        CollectLayers(layoutTree.b(), 0, layers);
        return layers;
    }
    /// <summary>
    /// Adds node to the list for its depth, then recurses into each child at depth plus one, so
    /// each layer lists its nodes in pre-order. The layers array needs an entry for the deepest
    /// level.
    /// </summary>
    private void CollectLayers(Wc node, int depth, Gd[] layers)
    {
        layers[depth].U(node);
        Wu children = node.wq();
        while (true)
        {
            if (!children.e)
            {
                break;
            }
            CollectLayers(children.h, depth + 1, layers);
            children.V();
        }
    }
    /// <summary>
    /// The root gets 0 as the second argument of n and keeps its v value. Every other node is
    /// placed relative to the root.
    /// </summary>
    private void AssignCoordinates(GGn layoutTree)
    {
        Wc root = layoutTree.b();
        graph.n(root, 0d, graph.v(root));
        PlaceChildren(root);
    }
    /// <summary>
    /// Pre-order: a child's position is its parent's E value plus the child's own offset t, so the
    /// parent must already be placed. Example: with the parent at 100 and children with t of -40, 0
    /// and 40, the children land at 60, 100 and 140.
    /// </summary>
    private void PlaceChildren(Wc node)
    {
        Wu children = node.wq();
        while (true)
        {
            if (!children.e)
            {
                break;
            }
            Wc child = children.h;
            jTf shape = (jTf) shapes.g(child);
            graph.n(child, graph.E(node) + shape.t, graph.v(child));
            PlaceChildren(child);
            children.V();
        }
    }
    /// <summary>
    /// A leaf gets one entry per contour, holding half its graph.h and offset 0. For an inner node,
    /// the first child's contours seed the shape and each later child is packed against the
    /// accumulated right contour. The children are then centred, and the node's own half-width
    /// entry is added to both contours with K. Every contour therefore has at least one entry.
    /// </summary>
    private void ComputeShape(Wc node)
    {
        if (tree.G(node))
        {
            shapes.V(node, new jTf(this, node));
            return;
        }
        Wu children = node.wq();
        Wc child = children.h;
        children.V();
        ComputeShape(child);
        jTf childShape = (jTf) shapes.g(child);
        // The new shape reuses the first child's contour lists, so appending to shape.s also
        // changes that child's left contour.
        jTf shape = new jTf(this, childShape.s, childShape.X, 0d);
        // With a single child, the child's offset stays 0, which puts it directly under the node.
        if (!children.e)
        {
            shape.s.K(new jTa(graph.h(node) / 2d, 0d));
            shape.X.K(new jTa(graph.h(node) / 2d, 0d));
            shapes.V(node, shape);
            return;
        }
        while (children.e)
        {
            child = children.h;
            children.V();
            ComputeShape(child);
            childShape = (jTf) shapes.g(child);
            GA rightCursor = shape.X.S();
            GA leftCursor = childShape.s.S();
            // Each offset Y is relative to the entry before it, so positions are summed while the
            // two contours are walked level by level. The gap at a level is the distance between
            // the centres minus both half widths. Because every contour has an entry, at least one
            // level is always compared.
            double minimalGap = 2.147483647E+09;
            double leftPosition = 0d;
            double rightPosition = 0d;
            while (rightCursor.e && leftCursor.e)
            {
                jTa rightEntry = (jTa) rightCursor.s;
                rightCursor.V();
                jTa leftEntry = (jTa) leftCursor.s;
                leftCursor.V();
                rightPosition += rightEntry.Y;
                leftPosition += leftEntry.Y;
                minimalGap = GsV.l(minimalGap, leftPosition - rightPosition - rightEntry.t - leftEntry.t, 738, 653);
            }
            // Shifts the child so the smallest gap becomes minimalNodeDistance. Example: entries
            // at 0 with half widths 10 and 10 give a gap of -20, so t = 20 - (-20) = 40 and the
            // two boxes end up 20 apart.
            childShape.t = minimalNodeDistance - minimalGap;
            leftPosition += childShape.t;
            jTa first = (jTa) childShape.X.t;
            first.Y = childShape.t;
            // When the accumulated side is deeper, its remaining right entries are appended to the
            // child's right contour. The first appended offset is corrected by rightPosition minus
            // the child's summed offsets, so it lands at the same absolute place. Later entries
            // keep their relative offsets.
            if (rightCursor.e && !leftCursor.e)
            {
                double correction = rightPosition - SumOffsets(childShape.X);
                while (rightCursor.e)
                {
                    jTa rightEntry = (jTa) rightCursor.s;
                    rightCursor.V();
                    childShape.X.U(new jTa(rightEntry.t, rightEntry.Y + correction));
                    correction = 0d;
                }
            }
            else if (!rightCursor.e && leftCursor.e)
            {
                double correction = leftPosition - SumOffsets(shape.s);
                while (leftCursor.e)
                {
                    jTa leftEntry = (jTa) leftCursor.s;
                    leftCursor.V();
                    shape.s.U(new jTa(leftEntry.t, leftEntry.Y + correction));
                    correction = 0d;
                }
            }
            shape.X = childShape.X;
        }
        shapes.V(node, shape);
        // Offsets t were measured from the first child, whose t is 0, so the last child's t is the
        // full span. Moving every child by minus half of that span centres them: children at 0, 40
        // and 80 move to -40, 0 and 40. Each child's first contour entries move by the same amount
        // to stay in step with t.
        double shift = -childShape.t / 2d;
        children = node.wq();
        while (children.e)
        {
            child = children.h;
            children.V();
            childShape = (jTf) shapes.g(child);
            childShape.t += shift;
            jTa entry = (jTa) childShape.X.t;
            entry.Y += shift;
            entry = (jTa) childShape.s.t;
            entry.Y += shift;
        }
        shape.s.K(new jTa(graph.h(node) / 2d, 0d));
        shape.X.K(new jTa(graph.h(node) / 2d, 0d));
    }
    /// <summary>
    /// The total of all offsets Y is the position of the contour's last entry in the contour's own
    /// frame. An empty contour gives 0.
    /// </summary>
    private double SumOffsets(Gd contour)
    {
        double sum = 0d;
        GA cursor = contour.S();
        while (true)
        {
            if (!cursor.e)
            {
                break;
            }
            jTa entry = (jTa) cursor.s;
            sum += entry.Y;
            cursor.V();
        }
        return sum;
    }
    /// <summary>
    /// One level of a contour: t is the half width at that level, and Y is the offset from the
    /// level's previous entry.
    /// </summary>
    internal sealed class jTa
    {
        internal double t;
        internal double Y;
        internal jTa(double halfWidth, double offset)
        {
            t = halfWidth;
            Y = offset;
        }
        public override string ToString()
        {
            object[] parts = new object[5];
            parts[0] = "{offset:";
            parts[1] = Y;
            parts[2] = " hw:";
            parts[3] = t;
            parts[4] = "}";
            return Gsy.jTf.Y(parts, 357, 278);
        }
    }
    internal sealed partial class jTf
    {
        /// <summary>
        /// Offset of the subtree from its first sibling, and after centring, from its parent. s and
        /// X are the left and right contours.
        /// </summary>
        internal double t;
        private readonly Gsy owner;
        internal jTf(Gsy layouter) : this(layouter, new Gd(), new Gd(), 0d)
        {}
        /// <summary>
        /// Each contour gets its own jTa object. If one object were shared, the centring step in
        /// ComputeShape would shift it twice.
        /// </summary>
        internal jTf(Gsy layouter, Wc node) : this(layouter)
        {
            jTa entry = new jTa(owner.graph.h(node) / 2d, 0d);
            s.K(entry);
            entry = new jTa(owner.graph.h(node) / 2d, 0d);
            X.K(entry);
        }
        internal jTf(Gsy layouter, Gd leftContour, Gd rightContour, double offset)
        {
            owner = layouter;
            s = leftContour;
            X = rightContour;
            t = offset;
        }
        public override string ToString()
        {
            return yu.R<object, object>("offset=", (object) t, 'ȇ', 567);
        }
        /// <summary>
        /// The joined text comes from string.Concat of parts in states 0, 1 and 7, and state 5 sets
        /// the result to null. Which states run depends on first, second, a counter and values read
        /// from shared arrays.
        /// </summary>
        internal static string Y(object[] parts, short first, short second)
        {
            string result = null;
            int counter = 0;
            int state = 3;
            int[] table1 = GkX.qw;
            byte[] table2 = fZ.qB;
            byte[] table3 = Gcy.S;
            char[] table4 = Wc.se.R;
            while (true)
            {
                switch (state)
                {
                    case 0:
                    case 1:
                    case 7:
                        result = string.Concat(parts);
                        state = 8;
                        break;
                    case 2:
                    case 6:
                        if (((second ^ first) - 115 ^ counter) == 0)
                        {
                            state = 7;
                        }
                        else
                        {
                            state = table2[74] - 207;
                        }
                        break;
                    case 4:
                    case 11:
                        state = 2;
                        break;
                    case 5:
                        result = null;
                        state = table3[307];
                        break;
                    case 8:
                        counter++;
                        if ((first * first + first) % 2 == 0)
                        {
                            char code = table4[475];
                            int bias = 11316;
                            Rn.Qo.qX[339] = (Rn.Qo.qX[339] ^ Wc.se.R[17]) & 182;
                            state = code - bias;
                        }
                        else
                        {
                            state = 11;
                        }
                        break;
                    case 9:
                        return result;
                    default:
                        counter = 0;
                        state = table1[87] - 41867;
                        break;
                }
            }
        }
        /// <summary>
        /// State 1 computes Math.Cos of angle and state 6 sets a fixed value. Which one is returned
        /// depends on a state walk driven by first, second and shared arrays.
        /// </summary>
        internal static double x(double angle, short first, short second)
        {
            double result = 0d;
            int parity = 0;
            int counter = 0;
            int state = 0;
            char[] table1 = Gel.qY;
            char[] table2 = cR.gX;
            char[] table3 = Wc.se.R;
            while (true)
            {
                switch (state)
                {
                    case 1:
                        result = Math.Cos(angle);
                        state = table2[243] - 46526;
                        break;
                    case 2:
                        state = table3[369] - 54887;
                        break;
                    case 3:
                    case 7:
                        parity = second * second;
                        parity = second + parity;
                        state = 11;
                        break;
                    case 4:
                        return result;
                    case 6:
                        result = 0.06155776661739354;
                        state = 8;
                        break;
                    case 8:
                        counter++;
                        parity = second * second;
                        parity = second + parity;
                        state = 11;
                        break;
                    case 9:
                    case 11:
                        if (parity % 2 != 0)
                        {
                            state = 10;
                        }
                        else
                        {
                            state = 4;
                        }
                        break;
                    case 10:
                        if (((second ^ first) - 115 ^ counter) == 0)
                        {
                            state = 1;
                        }
                        else
                        {
                            state = 6;
                        }
                        break;
                    default:
                        counter = 0;
                        state = table1[64] - 31861;
                        break;
                }
            }
        }
        /// <summary>
        /// The result is object.Equals of left and right in states 8 and 9, or false in state 3.
        /// GsZ.o uses this method to match a direction.
        /// </summary>
        internal static bool G<T0, T1>(T0 left, T1 right, short first, short second)
        {
            bool result = false;
            int parity = 0;
            int counter = 0;
            int state = 6;
            byte[] table1 = Gcy.S;
            char[] table2 = GiR.qt;
            byte[] table3 = fZ.qB;
            int[] table4 = lR.H;
            byte[] table5 = GiQ.qU;
            while (true)
            {
                switch (state)
                {
                    case 1:
                        return result;
                    case 2:
                        if (parity % 2 != 0)
                        {
                            state = table4[123] - 61220;
                        }
                        else
                        {
                            state = 1;
                        }
                        break;
                    case 3:
                        result = false;
                        state = table2[31] - 5035;
                        break;
                    case 4:
                    case 10:
                        if (((second ^ first) - 115 ^ counter) == 0)
                        {
                            state = 9;
                        }
                        else
                        {
                            state = 3;
                        }
                        break;
                    case 5:
                        counter++;
                        parity = second * second;
                        parity = second + parity;
                        state = 2;
                        break;
                    case 8:
                    case 9:
                        result = ((object) left).Equals((object) right);
                        state = table3[379];
                        break;
                    case 11:
                        state = table5[156] - 5;
                        break;
                    default:
                        counter = 0;
                        state = table1[131] - 138;
                        break;
                }
            }
        }
    }
}
/// <summary>
/// Compares two edges by the E values of their s nodes. The graph is taken from the first edge's s
/// node through t, and We.Wj turns the scaled difference into the result.
/// </summary>
public class GsO : GR.ss, IComparer
{
    public virtual int Compare(object a, object b)
    {
        Wc first = ((GZ) a).s;
        Wc second = ((GZ) b).s;
        WO graph = (WO) first.t;
        return We.Wj(100d * (graph.E(first) - graph.E(second)));
    }
}
internal sealed class GsZ
{
    private Gsj.jTN orientation;
    private uh box;
    private double width;
    private double height;
    private double minX;
    private double minY;
    /// <summary>
    /// The size and the corner both go through Og with the transform. A mirroring transform gives a
    /// negative extent, which is made positive by moving the minimum: a width of -30 at minX 100
    /// becomes a width of 30 at minX 70.
    /// </summary>
    internal GsZ(Gsj.jTN transform, uh bounds)
    {
        orientation = transform;
        box = bounds;
        Gsj.jTj size = Gsj.jTj.B(bounds.J, bounds.w);
        Gsj.jTj transformedSize = size.Og(transform);
        width = transformedSize.x(0);
        height = transformedSize.x(1);
        Gsj.jTj location = Gsj.jTj.B(bounds.s, bounds.W);
        Gsj.jTj transformedLocation = location.Og(transform);
        minX = transformedLocation.x(0);
        minY = transformedLocation.x(1);
        if (width < 0d)
        {
            minX += width;
            width = -width;
        }
        if (height < 0d)
        {
            minY += height;
            height = -height;
        }
    }
    internal Gsj.jTN x()
    {
        return orientation;
    }
    internal uh I()
    {
        return box;
    }
    /// <summary>
    /// X gives the low end of the second coordinate and q that low end plus the height. J gives the
    /// low end of the first coordinate and R that low end plus the width. Any other direction
    /// throws.
    /// </summary>
    public double o(Gsj.jTj direction)
    {
        if (Gsy.jTf.G<object, object>(direction, Gsj.jTj.X, 827, 840))
        {
            return a();
        }
        if (Gsy.jTf.G<object, object>(direction, Gsj.jTj.q, 473, 426))
        {
            return a() + g();
        }
        if (Gsy.jTf.G<object, object>(direction, Gsj.jTj.J, 976, 931))
        {
            return c();
        }
        if (Gsy.jTf.G<object, object>(direction, Gsj.jTj.R, 791, 868))
        {
            return c() + k();
        }
        throw new ArgumentException(string.Concat("Invalid direction ", direction));
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double g()
    {
        return height;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double k()
    {
        return width;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double c()
    {
        return minX;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double a()
    {
        return minY;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double i()
    {
        return minX;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double f()
    {
        return minY;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double j()
    {
        return minX + width;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double d()
    {
        return minY + height;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public double e()
    {
        return minX + (width / 2d);
    }
}
}
