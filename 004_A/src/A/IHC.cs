/*
 * Lays out a tree node's subtree in `PE`, recursing through the shapes `TE` returns for each
 * child. The child shapes are lined up side by side across one axis and pushed a spacing away from
 * the parent along the other. The parent is then aligned against the row of children. Edges are
 * routed with bends chosen by the routing style, and `SS` finishes the path of the parent's
 * incoming edge according to a port side. The sbyte settings fields, read by every step, select
 * the axis (`direction`), the parent placement (`alignment`) and the edge shape (`routingStyle`).
 * `ChildOrderComparer` supplies a child ordering along the axis across which children are lined
 * up.
 */
namespace A {
    using System;
    using System.Collections;

    /// <summary>
    /// The settings are kept as sbyte fields cast from the `EUC`, `SUC` and `CUC` enums, and every
    /// switch below tests those raw numbers. Values outside the handled cases fall through to each
    /// switch's default.
    /// </summary>
    public class IHC : RTE, HJC, ICloneable {
        /// <summary>
        /// These name the four `direction` values; `IsVertical` treats 0 and 2 as the vertical
        /// pair, and the code tests the numbers directly.
        /// </summary>
        const int FirstVerticalDirection = 0;
        const int FirstHorizontalDirection = 1;
        const int SecondVerticalDirection = 2;
        const int SecondHorizontalDirection = 3;
        double verticalSpacing;
        double horizontalSpacing;
        double firstSegmentMinLength;
        double lastSegmentMinLength;
        /// <summary>
        /// Only the bus style (`routingStyle` 1) reads these: the bus width is the widest child
        /// offset times `spreadFactor`, but never below `minimumSpread`.
        /// </summary>
        double spreadFactor;
        double minimumSpread;
        /// <summary>
        /// In the vertical pair, 0 is the forward direction; in the horizontal pair, 1 is. The
        /// forward flag flips the sign of every shift along the layout axis.
        /// </summary>
        sbyte direction;

        /// <summary>
        /// Defaults are direction 0, alignment 2 (the default centring case), routing style 1 (bus)
        /// and both spacings 40, with zero segment minimums, spread factor and minimum spread.
        /// </summary>
        public IHC()
            : this((EUC) ((sbyte) 0), (SUC) ((sbyte) 2), (CUC) ((sbyte) 1), 40, 40) {
            ;
        }

        public IHC(EUC direction, double verticalSpacing,
                   double horizontalSpacing)
            : this(direction, (SUC) ((sbyte) 2), (CUC) ((sbyte) 1), verticalSpacing, horizontalSpacing) {
            ;
        }

        public IHC(EUC direction, SUC alignment,
                   double verticalSpacing, double horizontalSpacing)
            : this(direction, alignment, (CUC) ((sbyte) 1), verticalSpacing, horizontalSpacing) {
            ;
        }

        /// <summary>
        /// Every shorter constructor chains down to the nine-argument one, so the zero segment
        /// minimums and spread values reach all of them.
        /// </summary>
        public IHC(EUC direction, SUC alignment, CUC routingStyle, double verticalSpacing,
                   double horizontalSpacing)
            : this(direction, alignment, routingStyle, verticalSpacing, horizontalSpacing, 0, 0, 0, 0) {
            ;
        }

        /// <summary>
        /// Every constructor runs through the nine-argument one, which assigns both fields, so
        /// these initial values are always replaced.
        /// </summary>
        sbyte alignment = (sbyte) 1;
        sbyte routingStyle = (sbyte) 1;

        public IHC(EUC direction, SUC alignment, CUC routingStyle, double verticalSpacing, double horizontalSpacing,
                   double firstSegmentMinLength, double lastSegmentMinLength,
                   double spreadFactor, double minimumSpread) {
            this.direction = (sbyte) direction;
            this.alignment = (sbyte) alignment;
            this.routingStyle = (sbyte) routingStyle;
            this.verticalSpacing = verticalSpacing;
            this.horizontalSpacing = horizontalSpacing;
            this.firstSegmentMinLength = firstSegmentMinLength;
            this.lastSegmentMinLength = lastSegmentMinLength;
            this.spreadFactor = spreadFactor;
            this.minimumSpread = minimumSpread;
        }

        /// <summary>
        /// Both instances are static and shared by every `IHC`, so a change to one's `Sign` would
        /// affect all layouts that use it.
        /// </summary>
        static readonly IComparer VerticalOrderComparer = new ChildOrderComparer(true);
        static readonly IComparer HorizontalOrderComparer = new ChildOrderComparer(false);

        /// <summary>
        /// Builds the node's shape and returns it. A node with children is laid out in this order:
        /// shift the parent off the zero line, pack the children, align the parent, widen the gap
        /// for the bus if needed, merge the shapes, then route each child edge. The incoming edge
        /// is handled last in both the leaf and inner cases.
        /// </summary>
        protected override DUC.MUC PE(KSE node, KUC portSide) {
            DUC.MUC shape;
            FQE nodeBox = L.IC(node);
            // `VE` sizes the per-child arrays and matches the number of edges walked from `AE`
            // through `SE`; with zero of them the node's own shape is the result.
            if (node.VE == 0) {
                shape = RE(node);
            } else {
                DUC.MUC children = null;
                shape = RE(node);
                JY nodeShape = shape.J;
                // These stay 0 unless the bus style computes them, so the other styles route with
                // zero bend values.
                double busWidth = 0;
                double secondBend = 0;
                double firstBend = 0;
                if (IsVertical()) {
                    // A border spanning all of x at coordinate 0 acts as the shared baseline.
                    // Parent and children are moved to opposite sides of it, which leaves a gap of
                    // `verticalSpacing` between them.
                    QU bounds = new QU(double.MinValue, double.MaxValue, 0d);
                    bool forward = direction == 0;
                    QU previousBorder = null;
                    double middle = 0;
                    int index = 0;
                    // For 5 children `middleIndex` is 2 and `middle` is that child's x. For 4
                    // children it is 1, and the loop averages the x of children 1 and 2.
                    int middleIndex = node.VE % 2 == 1 ? (node.VE - 1) / 2 : node.VE / 2 - 1;
                    bool evenCount = node.VE % 2 == 0;
                    if (forward) {
                        // Borders 0 and 2 are the ones compared along y, and 1 and 3 along x, as
                        // the axes of each `FE` shift show.
                        shape.FE(0d, shape.KE(2).IE(bounds) - verticalSpacing);
                    } else {
                        shape.FE(0d, -bounds.IE(shape.KE(0)) + verticalSpacing);
                    }
                    // Tracks the smallest and largest of the node's `OC` value and each edge's
                    // `R`; alignments 6 and 7 pass the range to `VerticalRootOffset`.
                    double minChild = L.OC(node);
                    double maxChild = minChild;
                    // Indexed by child position, so the bus loop further down must walk the edges
                    // in the same order to compare each edge with its own child.
                    double[] childPositions = new double[node.VE];
                    for (ABE edge = node.AE; edge != null; edge = edge.SE) {
                        DUC.MUC childShape = TE(edge.G);
                        RY childInfo = L.YN(edge);
                        if (minChild > childInfo.R) {
                            minChild = childInfo.R;
                        }
                        if (maxChild < childInfo.R) {
                            maxChild = childInfo.R;
                        }
                        if (forward) {
                            childShape.FE(0d, -bounds.IE(childShape.KE(0)));
                        } else {
                            childShape.FE(0d, childShape.KE(2).IE(bounds));
                        }
                        // The zero argument clears the layout-axis coordinate while keeping the
                        // child's current `H` and `U`. The horizontal branch zeroes the other one.
                        childShape.SE(childShape.H, childShape.U, childShape.H, 0d);
                        // The first child only seeds the border. Each later child is shifted in x
                        // by the amount `IE` reports against the merged borders of all earlier
                        // children, plus `horizontalSpacing`. Its right-hand border is then merged
                        // in, so children line up in edge order.
                        if (previousBorder != null) {
                            childShape.FE(-previousBorder.IE(childShape.KE(3)) + horizontalSpacing, 0d);
                            previousBorder.BE(childShape.KE(1));
                        } else {
                            previousBorder = childShape.KE(1);
                        }
                        // Recorded after the packing shift, so it is the child's final x before
                        // the parent moves.
                        childPositions[index] = childShape.H;
                        if (children != null) {
                            children.NE(childShape);
                        } else {
                            children = childShape;
                        }
                        if (index == middleIndex) {
                            middle = childShape.H;
                        } else if (evenCount && index == middleIndex + 1) {
                            middle += childShape.H;
                            middle *= 0.5;
                        }
                        // Clears any earlier route on the child's edge before the edges are
                        // rebuilt below.
                        CS(null, childShape, edge);
                        index++;
                    }
                    double dx;
                    double dy = 0;
                    // Picks dx for the parent from the children's combined `PE`/`TE` extents, and
                    // for cases 6 and 7 also a dy. Alignment 2 and any unlisted value use the
                    // default case: children spanning 0 to 200 give 100 minus the node's `LE`.
                    switch (alignment) {
                    case 0: {
                            dx = children.PE - nodeShape.NE - horizontalSpacing;
                            break;
                        }
                    case 1: {
                            dx = children.PE - nodeShape.O;
                            break;
                        }
                    case 3: {
                            dx = middle - nodeShape.LE;
                            break;
                        }
                    case 4: {
                            dx = children.TE - nodeShape.NE;
                            break;
                        }
                    case 5: {
                            dx = children.TE - nodeShape.SE + horizontalSpacing;
                            break;
                        }
                    // Cases 6 and 7 also move the parent along y from `VerticalRootOffset`, by
                    // half a spacing toward the children side as set by the forward flag.
                    case 6: {
                            dx = children.TE - nodeShape.SE + horizontalSpacing;
                            if (forward) {
                                dy = VerticalRootOffset(L.OC(node), minChild, maxChild) - verticalSpacing * 0.5d;
                            } else {
                                dy = VerticalRootOffset(L.OC(node), minChild, maxChild) + verticalSpacing * 0.5d;
                            }
                            break;
                        }
                    case 7: {
                            dx = children.PE - nodeShape.NE - horizontalSpacing;
                            if (forward) {
                                dy = VerticalRootOffset(L.OC(node), minChild, maxChild) - verticalSpacing * 0.5d;
                            } else {
                                dy = VerticalRootOffset(L.OC(node), minChild, maxChild) + verticalSpacing * 0.5d;
                            }
                            break;
                        }
                    default: {
                            dx = (children.TE + children.PE) * 0.5d - nodeShape.LE;
                            break;
                        }
                    }
                    shape.FE(dx, dy);
                    // Bus style: the widest horizontal distance between an edge's `S` and its
                    // child's recorded x sets the bus width. The parent is then pushed out until
                    // the gap holds the bus plus both segment minimums.
                    if (routingStyle == 1) {
                        index = 0;
                        double spread = 0;
                        // Walks the edges of the node behind `shape.P()` with the same index as
                        // the packing loop, so both lists must have the same length and order.
                        for (ABE edge = shape.P().AE; edge != null; edge = edge.SE) {
                            spread = Math.Max(spread, Math.Abs(L.YN(edge).S - childPositions[index]));
                            index++;
                        }
                        // With every child straight in line (spread 0), the bus has no width even
                        // when `minimumSpread` is positive.
                        if (spread > 0) {
                            busWidth = Math.Max(spread * spreadFactor, minimumSpread);
                        } else {
                            busWidth = 0;
                        }
                        // Example: spacing 40, spread 60, factor 0.5, minimum 10 and both minimums
                        // 5 give busWidth 30, required 40 and distance 40. A required 60 would
                        // instead make distance 60 and push the parent a further 20 away.
                        double required = busWidth + firstSegmentMinLength + lastSegmentMinLength;
                        double distance = Math.Max(verticalSpacing, required);
                        // Each limit is half of what the bus leaves free, but at least its own
                        // minimum and at most what the opposite minimum allows. Both example
                        // limits above are 5, and with all four settings at 0 and spacing 40 both
                        // are 20.
                        double firstLimit = Math.Min(distance - lastSegmentMinLength - busWidth,
                                                     Math.Max((distance - busWidth) * 0.5d, firstSegmentMinLength));
                        double lastLimit = Math.Min(distance - firstSegmentMinLength - busWidth,
                                                    Math.Max((distance - busWidth) * 0.5d, lastSegmentMinLength));
                        // Forward with distance 40 and limits 5 and 5: center is -20, so the bends
                        // sit at -35 and -5. With all settings at 0, both bends fall on -20,
                        // midway across the gap.
                        if (forward) {
                            shape.FE(0d, -distance + verticalSpacing);
                            double center = (-distance + firstLimit - lastLimit) * 0.5d;
                            firstBend = center - busWidth * 0.5d;
                            secondBend = center + busWidth * 0.5d;
                        } else {
                            shape.FE(0d, distance - verticalSpacing);
                            double center = (distance - firstLimit + lastLimit) * 0.5d;
                            firstBend = center + busWidth * 0.5d;
                            secondBend = center - busWidth * 0.5d;
                        }
                    }
                } else {
                    // Mirrors the vertical branch with the axes swapped. Children are stacked in y
                    // with `verticalSpacing`, the range comes from `YC` and each edge's `T`,
                    // positions are recorded from `U`, and forward here is direction 1.
                    bool forward = direction == 1;
                    QU bounds = new QU(double.MinValue, double.MaxValue, 0d);
                    QU previousBorder = null;
                    double middle = 0;
                    int index = 0;
                    int middleIndex = node.VE % 2 == 1 ? (node.VE - 1) / 2 : node.VE / 2 - 1;
                    bool evenCount = node.VE % 2 == 0;
                    if (forward) {
                        shape.FE(-bounds.IE(shape.KE(3)) + horizontalSpacing, 0d);
                    } else {
                        shape.FE(shape.KE(1).IE(bounds) - horizontalSpacing, 0d);
                    }
                    double minChild = L.YC(node);
                    double maxChild = minChild;
                    double[] childPositions = new double[node.VE];
                    for (ABE edge = node.AE; edge != null; edge = edge.SE) {
                        DUC.MUC childShape = TE(edge.G);
                        RY childInfo = L.YN(edge);
                        if (minChild > childInfo.T) {
                            minChild = childInfo.T;
                        }
                        if (maxChild < childInfo.T) {
                            maxChild = childInfo.T;
                        }
                        if (forward) {
                            childShape.FE(childShape.KE(1).IE(bounds), 0d);
                        } else {
                            childShape.FE(-bounds.IE(childShape.KE(3)), 0d);
                        }
                        // The third argument is 0, clearing x, the layout-axis coordinate here.
                        childShape.SE(childShape.H, childShape.U, 0d, childShape.U);
                        // Same packing as the vertical branch, but along y using borders 0 and 2.
                        if (previousBorder != null) {
                            double overlap = previousBorder.IE(childShape.KE(0));
                            childShape.FE(0d, -overlap + verticalSpacing);
                            previousBorder.BE(childShape.KE(2));
                        } else {
                            previousBorder = childShape.KE(2);
                        }
                        childPositions[index] = childShape.U;
                        if (children != null) {
                            children.NE(childShape);
                        } else {
                            children = childShape;
                        }
                        if (index == middleIndex) {
                            middle = childShape.U;
                        } else if (evenCount && index == middleIndex + 1) {
                            middle += childShape.U;
                            middle *= 0.5;
                        }
                        CS(null, childShape, edge);
                        index++;
                    }
                    double dx = 0;
                    double dy;
                    // Same alignment table as above, applied to dy against the children's
                    // `LE`/`RE` extents, with `HorizontalRootOffset` supplying dx for cases 6 and
                    // 7.
                    switch (alignment) {
                    case 0: {
                            dy = children.LE - nodeShape.PE - verticalSpacing;
                            break;
                        }
                    case 1: {
                            dy = children.LE - nodeShape.G;
                            break;
                        }
                    case 3: {
                            dy = middle - nodeShape.TE;
                            break;
                        }
                    case 4: {
                            dy = children.RE - nodeShape.PE;
                            break;
                        }
                    case 5: {
                            dy = children.RE - nodeShape.CE + verticalSpacing;
                            break;
                        }
                    case 6: {
                            dy = children.RE - nodeShape.CE + verticalSpacing;
                            if (forward) {
                                dx = HorizontalRootOffset(L.YC(node), minChild, maxChild) + horizontalSpacing * 0.5d;
                            } else {
                                dx = HorizontalRootOffset(L.YC(node), minChild, maxChild) - horizontalSpacing * 0.5d;
                            }
                            break;
                        }
                    case 7: {
                            dy = children.LE - nodeShape.PE - verticalSpacing;
                            if (forward) {
                                dx = HorizontalRootOffset(L.YC(node), minChild, maxChild) + horizontalSpacing * 0.5d;
                            } else {
                                dx = HorizontalRootOffset(L.YC(node), minChild, maxChild) - horizontalSpacing * 0.5d;
                            }
                            break;
                        }
                    default: {
                            dy = (children.RE + children.LE) * 0.5d - nodeShape.TE;
                            break;
                        }
                    }
                    shape.FE(dx, dy);
                    // Same bus computation against `horizontalSpacing` and each edge's `P`. Here
                    // forward moves the parent by a positive amount, so bend signs are reversed
                    // relative to the vertical branch.
                    if (routingStyle == 1) {
                        index = 0;
                        double spread = 0;
                        for (ABE edge = shape.P().AE; edge != null; edge = edge.SE) {
                            spread = Math.Max(spread, Math.Abs(L.YN(edge).P - childPositions[index]));
                            index++;
                        }
                        if (spread > 0) {
                            busWidth = Math.Max(spread * spreadFactor, minimumSpread);
                        } else {
                            busWidth = 0;
                        }
                        double required = busWidth + firstSegmentMinLength + lastSegmentMinLength;
                        double distance = Math.Max(horizontalSpacing, required);
                        double firstLimit = Math.Min(distance - lastSegmentMinLength - busWidth,
                                                     Math.Max((distance - busWidth) * 0.5d, firstSegmentMinLength));
                        double lastLimit = Math.Min(distance - firstSegmentMinLength - busWidth,
                                                    Math.Max((distance - busWidth) * 0.5d, lastSegmentMinLength));
                        if (forward) {
                            shape.FE(distance - horizontalSpacing, 0d);
                            double center = (distance - firstLimit + lastLimit) * 0.5d;
                            firstBend = center + busWidth * 0.5d;
                            secondBend = center - busWidth * 0.5d;
                        } else {
                            shape.FE(-distance + horizontalSpacing, 0d);
                            double center = (-distance + firstLimit - lastLimit) * 0.5d;
                            firstBend = center - busWidth * 0.5d;
                            secondBend = center + busWidth * 0.5d;
                        }
                    }
                }
                // Children are merged into the parent only after the parent has been aligned, so
                // the alignment shifts move the parent alone.
                shape.NE(children);
                for (ABE edge = node.AE; edge != null; edge = edge.SE) {
                    DUC.MUC childShape = TE(edge.G);
                    // Routing runs after the merge, so bends use the final positions;
                    // `secondBend`/`firstBend` are passed in that order on purpose to match `NS`.
                    NS(nodeBox, childShape, edge, secondBend, firstBend);
                    shape.W(L, edge);
                }
            }
            // The incoming edge of any node, leaf or not, is routed by `SS` using the caller's
            // port side.
            if (node.IE != null) {
                NQE inEdgeLayout = L.ZC(node.IE);
                SS(L, node, nodeBox, shape, node.IE, inEdgeLayout, (sbyte) portSide);
            }
            return shape;
        }

        bool IsVertical() {
            return direction == 0 || direction == 2;
        }

        /// <summary>
        /// The bus style always aligns on the node's own coordinate. Otherwise direction 0 uses the
        /// largest and direction 2 the smallest value of the tracked range, each negated.
        /// </summary>
        double VerticalRootOffset(double nodeCoordinate, double minChild, double maxChild) {
            if (routingStyle == 1) {
                return -nodeCoordinate;
            }
            switch (direction) {
            case 0: {
                    return -maxChild;
                }
            case 2: {
                    return -minChild;
                }
            default: {
                    return -nodeCoordinate;
                }
            }
        }

        /// <summary>
        /// The horizontal counterpart: direction 1 takes the smallest and direction 3 the largest
        /// of the range, negated; bus style uses the node's own coordinate.
        /// </summary>
        double HorizontalRootOffset(double nodeCoordinate, double minChild, double maxChild) {
            if (routingStyle == 1) {
                return -nodeCoordinate;
            }
            switch (direction) {
            case 1: {
                    return -minChild;
                }
            case 3: {
                    return -maxChild;
                }
            default: {
                    return -nodeCoordinate;
                }
            }
        }

        /// <summary>
        /// Appends points to the incoming edge's path chosen first by `direction` and then by port
        /// side. Within each case the first true flag of the constraint wins, through the else-if
        /// chains. The shape is finalised with `O` at the end.
        /// </summary>
        protected virtual void SS(FZE graph, KSE node, FQE nodeBox, DUC.MUC shape, ABE edge,
                                  NQE edgeLayout, sbyte side) {
            // -2 is also the value `NE` reports under routing style 3; both -2 and -1 leave the
            // shape untouched, without calling `O`.
            if (side == -2 || side == -1) {
                return;
            }
            // With no constraint found for the edge, the one from `RHE.PE(0)` is used, so the flag
            // tests below never see null.
            RHE constraint = RHE.NE(graph, edge);
            if (constraint == null) {
                constraint = RHE.PE(0);
            }
            // The far sides of the node box (`R`+`F`, `K`+`V`), used to place points half or
            // quarter a spacing beyond it.
            double maxX = nodeBox.R + nodeBox.F;
            double maxY = nodeBox.K + nodeBox.V;
            double halfVertical = this.verticalSpacing * 0.5d;
            double halfHorizontal = this.horizontalSpacing * 0.5d;
            double quarterVertical = this.verticalSpacing * 0.25d;
            double quarterHorizontal = this.horizontalSpacing * 0.25d;
            // In each direction one side (2, 3, 0 and 1 for directions 0 to 3) gets two extra
            // points after the flag-chosen ones. Each added point keeps one coordinate at the
            // shape's current `H` or `U`.
            switch (direction) {
            case 0: {
                    switch (side) {
                    case 0: {
                            if (constraint.O) {
                                shape.G(maxX + halfHorizontal, shape.U);
                            } else if (constraint.U) {
                                shape.G(shape.H, maxY + quarterVertical);
                                shape.G(nodeBox.R - halfHorizontal, shape.U);
                            } else if (constraint.G) {
                                shape.G(nodeBox.R - halfHorizontal, shape.U);
                            }
                            break;
                        }
                    case 1: {
                            if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - halfVertical);
                            } else if (constraint.U) {
                                shape.G(shape.H, maxY + quarterVertical);
                            } else if (constraint.G) {
                                shape.G(nodeBox.R - halfHorizontal, shape.U);
                                shape.G(shape.H, shape.LE - halfVertical);
                            }
                            break;
                        }
                    case 2:
                    case 3: {
                            if (constraint.O) {
                                shape.G(maxX + halfHorizontal, shape.U);
                                shape.G(shape.H, shape.LE - halfVertical);
                            } else if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - halfVertical);
                            } else if (constraint.U) {
                                shape.G(shape.H, maxY + quarterVertical);
                            }
                            if (side == 2) {
                                shape.G(shape.PE - halfHorizontal, shape.U);
                                shape.G(shape.PE - halfHorizontal, shape.RE);
                            }
                            break;
                        }
                    }
                    break;
                }
            case 1: {
                    switch (side) {
                    case 2: {
                            if (constraint.O) {
                                shape.G(shape.TE + halfHorizontal, shape.U);
                            } else if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - halfVertical);
                                shape.G(shape.TE + halfHorizontal, shape.U);
                            } else if (constraint.G) {
                                shape.G(nodeBox.R - quarterHorizontal, shape.U);
                            }
                            break;
                        }
                    case 1: {
                            if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - halfVertical);
                            } else if (constraint.U) {
                                shape.G(shape.H, maxY + halfVertical);
                            } else if (constraint.G) {
                                shape.G(nodeBox.R - quarterHorizontal, shape.U);
                                shape.G(shape.H, nodeBox.K - halfVertical);
                            }
                            break;
                        }
                    case 0:
                    case 3: {
                            if (constraint.O) {
                                shape.G(shape.TE + halfHorizontal, shape.U);
                            } else if (constraint.U) {
                                shape.G(shape.H, maxY + halfVertical);
                                shape.G(shape.TE + halfHorizontal, shape.U);
                            } else if (constraint.G) {
                                shape.G(nodeBox.R - quarterHorizontal, shape.U);
                            }
                            if (side == 3) {
                                shape.G(shape.H, shape.LE - halfVertical);
                                shape.G(shape.PE, shape.LE - halfVertical);
                            }
                            break;
                        }
                    }
                    break;
                }
            case 2: {
                    switch (side) {
                    case 2: {
                            if (constraint.O) {
                                shape.G(maxX + halfHorizontal, shape.U);
                            } else if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - quarterVertical);
                                shape.G(nodeBox.R - halfHorizontal, shape.U);
                            } else if (constraint.G) {
                                shape.G(nodeBox.R - halfHorizontal, shape.U);
                            }
                            break;
                        }
                    case 1: {
                            if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - quarterVertical);
                            } else if (constraint.U) {
                                shape.G(shape.H, shape.RE + halfVertical);
                            } else if (constraint.G) {
                                shape.G(nodeBox.R - halfHorizontal, shape.U);
                                shape.G(shape.H, shape.RE + halfVertical);
                            }
                            break;
                        }
                    case 0:
                    case 3: {
                            if (constraint.O) {
                                shape.G(maxX + halfHorizontal, shape.U);
                                shape.G(shape.H, shape.RE + halfVertical);
                            } else if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - quarterVertical);
                            } else if (constraint.U) {
                                shape.G(shape.H, maxY + halfVertical);
                            }
                            if (side == 0) {
                                shape.G(shape.PE - halfHorizontal, shape.U);
                                shape.G(shape.PE - halfHorizontal, shape.LE);
                            }
                            break;
                        }
                    }
                    break;
                }
            case 3: {
                    switch (side) {
                    case 3: {
                            if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - halfVertical);
                            } else if (constraint.U) {
                                shape.G(shape.H, maxY + halfVertical);
                            } else if (constraint.O) {
                                shape.G(maxX + quarterHorizontal, shape.U);
                                shape.G(shape.H, nodeBox.K - halfVertical);
                            }
                            break;
                        }
                    case 2: {
                            if (constraint.O) {
                                shape.G(maxX + quarterHorizontal, shape.U);
                            } else if (constraint.H) {
                                shape.G(shape.H, nodeBox.K - halfVertical);
                                shape.G(shape.PE - halfHorizontal, shape.U);
                            } else if (constraint.G) {
                                shape.G(shape.PE - quarterHorizontal, shape.U);
                            }
                            break;
                        }
                    case 0:
                    case 1: {
                            if (constraint.O) {
                                shape.G(maxX + quarterHorizontal, shape.U);
                            } else if (constraint.U) {
                                shape.G(shape.H, maxY + halfVertical);
                                shape.G(shape.PE - halfHorizontal, shape.U);
                            } else if (constraint.G) {
                                shape.G(nodeBox.R - halfHorizontal, shape.U);
                            }
                            if (side == 1) {
                                shape.G(shape.H, shape.LE - halfVertical);
                                shape.G(shape.TE, shape.LE - halfVertical);
                            }
                            break;
                        }
                    }
                    break;
                }
            }
            shape.O();
        }

        /// <summary>
        /// Only resets the edge's layout; `nodeBox` and `shape` are ignored here and are passed as
        /// null from `PE`.
        /// </summary>
        protected virtual void CS(FQE nodeBox, DUC.MUC shape, ABE edge) {
            NQE edgeLayout = this.L.ZC(edge);
            edgeLayout.V();
        }

        /// <summary>
        /// For non-bus styles the `PS` hook runs first and `RouteEdge` runs again afterwards. By
        /// default both calls rebuild the same edge, and the bends are 0 in that case.
        /// </summary>
        protected virtual void NS(FQE nodeBox, DUC.MUC shape, ABE edge, double secondBend,
                                  double firstBend) {
            if (routingStyle != 1) {
                PS(nodeBox, shape, edge);
            }
            RouteEdge(shape, edge, secondBend, firstBend);
        }

        /// <summary>
        /// Overridable step: by default routes the edge with zero bend values.
        /// </summary>
        protected virtual void PS(FQE nodeBox, DUC.MUC shape, ABE edge) {
            RouteEdge(shape, edge, 0, 0);
        }

        /// <summary>
        /// Clears the edge layout and adds bend points by style, then hands the layout to the child
        /// shape with `BE`. Bus style adds two points: from the edge's `S`/`P` coordinate at the
        /// first bend, then the child's `H`/`U` at the second bend. Style 2 adds one corner point,
        /// and other styles none.
        /// </summary>
        void RouteEdge(DUC.MUC shape, ABE edge, double secondBend, double firstBend) {
            // Style 3 leaves the existing layout in place and skips `BE` entirely.
            if (routingStyle == 3) {
                return;
            }
            NQE edgeLayout = this.L.ZC(edge);
            edgeLayout.V();
            if (routingStyle == 1) {
                RY edgeInfo = this.L.YN(edge);
                if (IsVertical()) {
                    edgeLayout.F(edgeInfo.S, firstBend);
                    edgeLayout.F(shape.H, secondBend);
                } else {
                    edgeLayout.F(firstBend, edgeInfo.P);
                    edgeLayout.F(secondBend, shape.U);
                }
            } else if (routingStyle == 2) {
                RY edgeInfo = this.L.YN(edge);
                if (IsVertical()) {
                    edgeLayout.F(shape.H, edgeInfo.P);
                } else {
                    edgeLayout.F(edgeInfo.S, shape.U);
                }
            }
            shape.BE(edgeLayout);
        }

        /// <summary>
        /// Setters store the cast value without checking it, so unsupported numbers quietly reach
        /// the defaults of the switches.
        /// </summary>
        public virtual EUC LS
        {
            get { return (EUC) direction; }
            set { direction = (sbyte) value; }
        }

        public virtual SUC TS
        {
            get { return (SUC) alignment; }
            set { alignment = (sbyte) value; }
        }

        /// <summary>
        /// Reports the port side as -2 under routing style 3, otherwise the raw direction value.
        /// </summary>
        protected override sbyte NE(KSE node) {
            if (routingStyle == 3) {
                return -2;
            }
            return direction;
        }

        public virtual CUC RS
        {
            get { return (CUC) routingStyle; }
            set { routingStyle = (sbyte) value; }
        }

        public virtual double GE
        {
            get { return verticalSpacing; }
            set { verticalSpacing = value; }
        }

        public virtual double KS
        {
            get { return this.firstSegmentMinLength; }
            set { this.firstSegmentMinLength = value; }
        }

        public virtual double FS {
            get { return this.lastSegmentMinLength; }
            set { this.lastSegmentMinLength = value; }
        }

        public virtual double VS
        {
            get { return spreadFactor; }
            set { spreadFactor = value; }
        }

        public virtual double AS
        {
            get { return minimumSpread; }
            set { minimumSpread = value; }
        }

        public virtual double WE {
            get { return horizontalSpacing; }
            set { horizontalSpacing = value; }
        }

        /// <summary>
        /// Vertical directions order children by `YC` of the edge targets and horizontal ones by
        /// `OC`, matching the axis along which `PE` packs them. `FE` returns the same comparer.
        /// </summary>
        public virtual IComparer UE() {
            if (IsVertical()) {
                return HorizontalOrderComparer;
            }
            return VerticalOrderComparer;
        }

        public virtual IComparer FE() {
            return UE();
        }

        /// <summary>
        /// Compares two edges by a coordinate of their target nodes, taken from the graph reached
        /// through the first edge's `H`.
        /// </summary>
        internal sealed class ChildOrderComparer : IComparer {
            readonly bool compareVertical;
            /// <summary>
            /// Multiplies the result, so -1 reverses the order; 0 would make every pair compare
            /// equal.
            /// </summary>
            int sign = 1;

            internal ChildOrderComparer(bool compareVertical) {
                this.compareVertical = compareVertical;
            }

            public int Sign {
                get { return sign; }
                set { sign = value; }
            }

            /// <summary>
            /// Arguments that are not `ABE` make the casts throw `InvalidCastException`, and a null
            /// first argument fails at `first.H`.
            /// </summary>
            public int Compare(object o1, object o2) {
                ABE first, second;
                first = (ABE) o1;
                second = (ABE) o2;
                FZE graph;
                graph = (FZE) (object) first.H;
                int result;
                if (compareVertical) {
                    result = TLE.I(graph.OC(first.G), graph.OC(second.G));
                } else {
                    result = TLE.I(graph.YC(first.G), graph.YC(second.G));
                }
                // `TLE.I` gives the raw comparison of the two coordinates, and `sign` sets the
                // direction of the result.
                return sign * result;
            }
        }
    }
}
