using System;
using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;
using zaldaNia.Layout.Grid;

namespace zaldaNia.Layout.Grouping
{
    /// <summary> 
    /// A <see cref="IGroupBoundsCalculator.CalculateBounds">CalculateBounds(Graph,Node,NodeList)</see> implementation
    /// that ensures a minimum group size.
    /// </summary>
    /// <remarks>
    /// If the calculated group bounds are too small in either dimension, they are enlarged, and if
    /// <see cref="RecursiveGroupLayout.GroupNodePartitionGridDpKey"/> is specified, partition grids are
    /// also considered.
    /// <P/>
    /// The alignment of the calculated bounds to the provided children can be controlled by the <see cref="XAlignment"/>
    /// and <see cref="YAlignment"/> properties. The minimum size of a group can either be specified by the
    /// data provider under <see cref="MinimumNodeSizeDpKey"/> or by the default minimum node size, that is accessed
    /// via <see cref="DefaultMinimumNodeSize"/>. A default minimum size can be specified via the
    /// <see cref="DefaultMinimumNodeSize"/> property.
    /// </remarks>
    public class MinimumSizeGroupBoundsCalculator : InsetsGroupBoundsCalculator
    {
        /// <summary>Initializes a new instance of the MinimumSizeGroupBoundsCalculator class
        /// that uses <see cref="GroupingKeys.MinimumNodeSizeDpKey"/>.</summary>
        public MinimumSizeGroupBoundsCalculator() : this(GroupingKeys.MinimumNodeSizeDpKey) { }

        /// <summary>
        /// 0.5 splits any added width or height evenly, so the original bounds stay centered in the
        /// enlarged ones.
        /// </summary>
        private double _xAlignment = 0.5;
        private double _yAlignment = 0.5;


        /// <summary>
        /// The base is built with no insets, so without a minimum size or partition grid the bounds
        /// are those the base computes for the children.
        /// </summary>
        public MinimumSizeGroupBoundsCalculator(Object minSizeDataProviderKey) : base(null, null)
        {
            this.minSizeDataProviderKey = minSizeDataProviderKey;
        }

        public override Rectangle2D CalculateBounds(LayoutGraph graph, Node groupNode, NodeList children)
        {
            double minw = defaultMinWidth;
            double minh = defaultMinHeight;

            if (minSizeDataProviderKey != null)
            {
                IDataProvider minSizeDataProvider = graph.GetDataProvider(minSizeDataProviderKey);

                if (minSizeDataProvider != null)
                {
                    // The provider value must be a YDimension or null; a null value keeps the
                    // default minimum size.
                    YDimension minSize = (YDimension)minSizeDataProvider.Get(groupNode);

                    if (minSize != null)
                    {
                        minw = minSize.Width;
                        minh = minSize.Height;
                    }
                }
            }

            Rectangle2D rect = base.CalculateBounds(graph, groupNode, children);

            double rx = rect.X;
            double ry = rect.Y;
            double rw = rect.Width;
            double rh = rect.Height;

            /* Make it at least large enough for the group node label... */

            if (rw < minw)
            {
                double dw = minw - rw;

                // The alignment sets how much of the extra width goes to the left. Example: width
                // 40, minimum 100, alignment 0.5 moves X left by 30 and leaves 30 on the right.
                double _rx = _xAlignment * dw;
                rx -= _rx;
                rw = minw;
            }

            if (rh < minh)
            {
                double dh = minh - rh;
                double _ry = _yAlignment * dh;
                ry -= _ry;
                rh = minh;
            }

            rect.SetFrame(rx, ry, rw, rh);
            // The partition grid is applied after the minimum size, so the grid can only enlarge
            // the result, never shrink it.
            IDataProvider partitionCellsDP = graph.GetDataProvider(RecursiveGroupLayout.GroupNodePartitionGridDpKey);

            if (partitionCellsDP != null)
            {
                PartitionGrid grid = (PartitionGrid)partitionCellsDP.Get(groupNode);
                if(grid !=null)
                {
                    // With no columns the MaxValue and MinValue starting values remain, giving a
                    // degenerate rectangle that then goes into the union.
                    double gminx = Double.MaxValue;
                    double gmaxx = Double.MinValue;
                    double gminy = Double.MaxValue;
                    double gmaxy = Double.MinValue;
                    for (IToggleable it = grid.GetColumnsInternal().GetForwardIterator(); it.IsEnabled();)
                    {
                        ColumnDescriptor cd = (ColumnDescriptor) it.GetValue();
                        double pos = cd.ComputedPosition;
                        double width = cd.ComputedWidth;
                        gminx = Math.Min(gminx, pos);
                        gmaxx = Math.Max(gmaxx, pos + width);
                    }
                    for (IToggleable it = grid.GetRowsInternal().GetForwardIterator(); it.IsEnabled();)
                    {
                        RowDescriptor rd = (RowDescriptor) it.GetValue();
                        double pos = rd.ComputedPosition;
                        double height = rd.ComputedHeight;
                        gminy = Math.Min(gminy, pos);
                        gmaxy = Math.Max(gmaxy, pos + height);
                    }
                    Rectangle2D gridrect = new Rectangle2D(gminx,gminy, gmaxx - gminx, gmaxy - gminy);
                    // The union is written back into rect, so the rectangle returned is the one
                    // from the base calculation, changed in place.
                    Rectangle2D.Union(rect, gridrect, rect);
                
		        }
            }
            return rect;
        }

        /// <summary>
        /// Gets or sets the horizontal alignment value for the child layout within the group node bounds.
        /// </summary>
        /// <remarks>
        /// Defaults to 0.5 to center the content horizontally.
        /// A value of zero will place the content at the left, a value of one will place the content at the right.
        /// </remarks>
        /// <exception cref="System.ArgumentException">If the provided value is not within [0,1].</exception>     
        public virtual double XAlignment
        {
            get
            {
                return _xAlignment;
            }
            set
            {
                // The negated test also rejects NaN, which fails every comparison.
                if (!(value >= 0) || value > 1)
                {
                    throw new System.ArgumentException("xAlignment must be between 0 and 1. Given alignment is: " + value);
                }
                _xAlignment = value;
            }
        }
        /// <summary>
        /// Gets or sets the vertical alignment value for the child layout within the group node bounds.
        /// </summary>
        /// <remarks>
        /// Defaults to 0.5 to center the content vertically.
        /// A value of zero will place the content at the top, a value of one will place the content at the bottom.
        /// </remarks>
        /// <exception cref="System.ArgumentException">If the provided value is not within [0,1].</exception>     
        public virtual double YAlignment
        {
            get
            {
                return _yAlignment;
            }
            set
            {
                if (!(value >= 0) || value > 1)
                {
                    throw new System.ArgumentException("yAlignment must be between 0 and 1. Given alignment is: " + value);
                }
                _yAlignment = value;
            }
        }


        /// <summary>
        /// Gets or sets the data provider key that encodes the minimum group node size.
        /// </summary>
        /// <remarks> 
        /// By default, this key is initialized to <see cref="GroupingKeys.MinimumNodeSizeDpKey"/>. If the respective
        /// data provider is either null or returns null, the respective fallback
        /// value set via <see cref="DefaultMinimumNodeSize"/> is used.
        /// </remarks>
        /// <value> the data provider key.</value>
        public virtual Object MinimumNodeSizeDpKey
        {
            get
            {
                return minSizeDataProviderKey;
            }
            set
            {
                minSizeDataProviderKey = value;
            }
        }

        /// <summary>
        /// Gets or sets the default minimum group node size.
        /// </summary>
        /// <remarks>Defaults to (0,0).</remarks>
        /// <value> the default minimum group node size.</value>
        public virtual YDimension DefaultMinimumNodeSize
        {
            get
            {
                return new YDimension(defaultMinWidth, defaultMinHeight);
            }
            set
            {
                // Null is rejected; the size is copied into two doubles, so later changes to the
                // passed object do not affect the calculator.
                if (value == null)
                {
                    throw new System.ArgumentException("The given argument is null.");
                }
                this.defaultMinWidth = value.Width;
                this.defaultMinHeight = value.Height;
            }
        }

        private Object minSizeDataProviderKey;
        private double defaultMinWidth;
        private double defaultMinHeight;
    }
}
