using System;
using System.Collections;

namespace A
{
    /// <summary>
    /// Node placer that arranges the children of a node in a compact block
    /// with a given aspect ratio and connects them with a bus-like routing.
    /// </summary>
    public class MBP : DIJ, CBP
    {
        /// <summary>
        /// When false, the block is built in swapped coordinates and children connect at side 3
        /// instead of side 0.
        /// </summary>
        private bool vertical;
        private double aspectRatio;
        private sbyte alignment;

        /// <summary>
        /// Creates a new instance with an aspect ratio of 1 and horizontal and
        /// vertical distances of 40.
        /// </summary>
        public MBP() : this(
        false,
        1d,
        (ZYP)1,
        40d,
        40d
        )
        {
        }

        /// <summary>
        /// These initializers run before the constructor body, which overwrites both values.
        /// </summary>
        private double horizontalDistance = 40d;
        private double verticalDistance = 40d;

        /// <summary>
        /// Creates a new instance with the specified parameters.
        /// </summary>
        /// <param name="vertical">whether the block is built vertically</param>
        /// <param name="aspectRatio">the aspect ratio of the block</param>
        /// <param name="alignment">the alignment of the children within the block</param>
        /// <param name="horizontalDistance">the horizontal distance between children</param>
        /// <param name="verticalDistance">the vertical distance between children</param>
        public MBP(bool vertical, double aspectRatio, ZYP alignment, double horizontalDistance, double verticalDistance)
        {
            this.vertical = vertical;
            this.horizontalDistance = horizontalDistance;
            this.verticalDistance = verticalDistance;
            // Assigned through the property so that the positive-ratio check also applies to
            // construction.
            this.WJ = aspectRatio;
            this.IV = alignment;
        }

        protected override sbyte OJ(RT node)
        {
            // Children connect at side 3 when the block is horizontal and at side 0 when it is
            // vertical.
            if(!vertical)
            {
                return 3;
            }

            return 0;
        }

        protected override HQP.OQP HJ(RT node, RYP side)
        {
            // Each packed rectangle includes a full gap, so half a gap on each side centers a
            // child within its cell.
            double hdst = horizontalDistance * 0.5;
            double vdst = verticalDistance * 0.5;
            V.BP(node);
            HQP.OQP rv = XJ(node);
            if (node.SJ != 0)
            {
                OA.PA[] rects = new OA.PA[node.SJ];
                OA.PA bounds = new OA.PA();
                int index = 0;
                for (WM child = node.BJ; child != null; child = child.VJ)
                {
                    HQP.OQP childFrame = CJ(child.D);
                    FXJ path = V.YP(child);
                    // Existing bends are cleared before the subtree size is measured, so earlier
                    // routing does not stay on the edge.
                    path.Z();
                    OA size = childFrame.M;
                    if (vertical)
                    {
                        rects[index++] = new OA.PA(0d, 0d, size.W + horizontalDistance, size.IJ + verticalDistance);
                    }
                    else
                    {
                        // In horizontal mode width and height are swapped, so the packer always
                        // works in one orientation; the ratio is inverted to match.
                        rects[index++] = new OA.PA(0d, 0d, size.IJ + verticalDistance, size.W + horizontalDistance);
                    }
                }

                if (vertical)
                {
                    // The packer fills in positions for the rectangles and the overall bounds in
                    // place. Rectangle order follows child order.
                    GSJ.TJ(rects, bounds, aspectRatio, (VUJ)alignment);
                }
                else
                {
                    // For example, a ratio of 2 is passed as 0.5 here because the axes are
                    // swapped.
                    GSJ.TJ(rects, bounds, 1d / aspectRatio, (VUJ)alignment);
                }

                if (vertical)
                {
                    // The parent is moved to the block origin, less half a gap, so its frame
                    // aligns with the packed cells.
                    rv.UJ(-rv.CJ + bounds.R - hdst, -rv.XJ + bounds.D - vdst);
                }
                else
                {
                    rv.UJ(-rv.CJ + bounds.D - hdst, -rv.XJ + bounds.R - vdst);
                }

                index = 0;
                // This loop must visit the children in the same order as the first one, because
                // rectangles are matched to children by index.
                for (WM child = node.BJ; child != null; child = child.VJ)
                {
                    HQP.OQP childFrame = CJ(child.D);
                    OA.PA rect = rects[index++];
                    if (vertical)
                    {
                        childFrame.UJ(-childFrame.HJ + rect.I + hdst, -childFrame.LJ + rect.J + vdst);
                    }
                    else
                    {
                        childFrame.UJ(-childFrame.HJ + rect.J + hdst, -childFrame.LJ + rect.I + vdst);
                    }

                    FXJ path = V.YP(child);
                    path.Z();
                    if (vertical)
                    {
                        // Two bends route each edge through the row line of the child's cell,
                        // which gives the bus-like shape.
                        path.L(V.MO(child).I, rect.J);
                        path.L(childFrame.F, rect.J);
                    }
                    else
                    {
                        path.L(rect.J, V.MO(child).J);
                        path.L(rect.J, childFrame.T);
                    }

                    // The path is attached before the child frame is written back and merged into
                    // the parent frame.
                    childFrame.IJ(path);
                    childFrame.W(V, child);
                    rv.OJ(childFrame);
                }
            }

            if (node.UJ > 0)
            {
                FQ point = V.FO(node.YJ);
                // Only sides 1 and 2 add a bend at the incoming edge; other sides leave it
                // unchanged.
                switch ((sbyte)side)
                {
                    case 1:
                        rv.D(point.I, rv.LJ - vdst);
                        rv.R();
                        break;
                    case 2:
                        rv.D(rv.HJ - hdst, point.J);
                        rv.R();
                        break;
                }
            }

            return rv;
        }

        /// <summary>
        /// Gets and sets whether the block is built vertically.
        /// </summary>
        public virtual bool NJ
        {
            get
            {
                return vertical;
            }

            set
            {
                vertical = value;
            }
        }

        /// <summary>
        /// Gets and sets the vertical distance between children.
        /// </summary>
        public virtual double RJ
        {
            get
            {
                return verticalDistance;
            }

            set
            {
                verticalDistance = value;
            }
        }

        /// <summary>
        /// Gets and sets the horizontal distance between children.
        /// </summary>
        public virtual double DJ
        {
            get
            {
                return horizontalDistance;
            }

            set
            {
                horizontalDistance = value;
            }
        }

        /// <summary>
        /// Gets and sets the aspect ratio of the block. Must be positive.
        /// </summary>
        public virtual double WJ
        {
            get
            {
                return aspectRatio;
            }

            set
            {
                // Zero and negative ratios are rejected because the ratio is inverted for
                // horizontal blocks.
                if (value <= 0d)
                {
                    throw new System.ArgumentException();
                }

                aspectRatio = value;
            }
        }

        /// <summary>
        /// Gets and sets the alignment of the children within the block.
        /// </summary>
        public virtual ZYP IV
        {
            get
            {
                return (ZYP)alignment;
            }

            set
            {
                alignment = (sbyte)value;
            }
        }

        public virtual System.Collections.IComparer UJ()
        {
            // The sort axis is the opposite of the build direction, so children are ordered along
            // the axis the block grows across.
            return new JYP.IYP(!NJ);
        }
    }
}
