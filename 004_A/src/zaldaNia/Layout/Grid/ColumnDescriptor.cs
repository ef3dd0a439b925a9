using System;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Grid
{
    /// <summary>
    /// A column descriptor corresponds to a column in a <see cref="PartitionGrid"/>.
    /// </summary>
    /// <remarks>
    /// The partition grid of a node that is part of the group gets populated with columns relative
    /// to the node position via the <see cref="PartitionGrid.GetColumn(int)"/> method.
    /// Each column contains settings that control the distance of groups that are located
    /// within such a column.
    /// 
    /// Moreover, a column can be marked with a higher <see cref="ColumnDescriptor.Index"/>,
    /// e.g. in order to have groups located on outer or inner columns.
    /// </remarks>
    public class ColumnDescriptor: IComparable
    {
        private PartitionGrid partitionGrid;

        /// <summary>
        /// All sizes start at zero; the setters below reject negative values, except for the two
        /// positions, which may be negative.
        /// </summary>
        private double minimumWidth = 0.0;
        private double leftInset = 0.0;
        private double rightInset = 0.0;
        private double columnWidth = 0.0;
        private double columnPosition = 0.0;
        private double tightness = 0.0;
        private double originalWidth = 0.0;
        private double originalPosition = 0.0;
        private int index;
        private bool locked;

        internal ColumnDescriptor(int ix, PartitionGrid pg)
        {
            index = ix;
            partitionGrid = pg;
            // New columns start with their index fixed.
            locked = true;
        }

        /// <summary>
        /// Gets the index of this column.
        /// </summary>
        public virtual int Index
        {
            get
            {
                return index;
            }
        }

        /// <summary>
        /// Sets the index of this column.
        /// </summary>
        internal virtual void SetIndex(int index)
        {
            this.index = index;
        }

        /// <summary>
        /// Ordering uses only the index, so sorting puts columns in index order. The target must be
        /// a ColumnDescriptor, or the cast throws.
        /// </summary>
        public virtual int CompareTo(Object target)
        {
            int targetIndex = ((ColumnDescriptor)target).index;
            if (index < targetIndex)
            {
                return - 1;
            }
            else if (index == targetIndex)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Specifies the minimum width of this column.
        /// </summary>
        /// <value> the minimum width of this column.</value>
        public virtual double MinimumWidth
        {
            get
            {
                return minimumWidth;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("Minimum width must not be negative: " + value);
                }
                minimumWidth = value;
            }
        }

        /// <summary>
        /// Specifies the left inset of this column.
        /// </summary>
        /// <remarks>
        /// This is the distance that groups in this column are moved to the right.
        /// </remarks>
        /// <value> the left inset of this column.</value>
        public virtual double LeftInset
        {
            get
            {
                return leftInset;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("Left inset must be non-negative: " + value);
                }
                this.leftInset = value;
            }
        }

        /// <summary>
        /// Specifies the right inset of this column. This is the distance that groups in this column are moved to the left</summary>
        /// <value> the right inset of this column.</value>
        public virtual double RightInset
        {
            get
            {
                return rightInset;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("Right inset must be non-negative: " + value);
                }
                rightInset = value;
            }
        }

        /// <summary>
        /// Returns the computed width of this column.
        /// This value is valid after <see cref="PartitionGrid.DoLayout"/> has been invoked.
        /// </summary>
        /// <returns> the computed width of this column.</returns>
        public virtual double ComputedWidth
        {
            get
            {
                return columnWidth;
            }
            set
            {
                // Negative values throw ArgumentException and leave the stored value unchanged.
                if (value < 0)
                {
                    throw new System.ArgumentException("The computed width must be non-negative: " + value);
                }
                columnWidth = value;
            }
        }


        /// <summary>
        /// Returns the original width of this column.
        /// This value is only valid after <see cref="PartitionGrid.DoLayout"/> has been called with tightness
        /// settings and before layout is applied in any way.
        /// </summary>
        /// <returns> the original width of this column before it has been made tighter.</returns>
        public virtual double OriginalWidth
        {
            get
            {
                return originalWidth;
            }
            set
            {
                if (value < 0)
                {
                    throw new System.ArgumentException("The original width must be non-negative: " + value);
                }
                originalWidth = value;
            }
        }

        /// <summary>
        /// Returns the original position of this column.
        /// This value is only valid after <see cref="PartitionGrid.DoLayout"/> has been called with tightness
        /// settings and before layout is applied in any way.
        /// </summary>
        /// <returns> the original position of this column before it has been made tighter.</returns>
        public virtual double OriginalPosition
        {
            get
            {
                return originalPosition;
            }
            set
            {
                originalPosition = value;
            }
        }

        /// <summary>
        /// Returns the computed position of this column.
        /// This value is valid after <see cref="PartitionGrid.DoLayout"/> has been invoked.
        /// It gives the left border of this column.
        /// </summary>
        /// <returns> the position of this column.</returns>
        public virtual double ComputedPosition
        {
            get
            {
                return columnPosition;
            }
            set
            {
                columnPosition = value;
            }
        }

        /// <summary> 
        /// Returns the tightness of this column.
        /// </summary>
        /// <remarks>
        /// This value controls how this columns behaves when the partition grid is made tighter. This value lies in [0,1]. With a value of
        /// 0, the column will never be scaled. With a value of 1, the column is always made as small as possible.
        /// The default value is 0.
        /// </remarks>
        /// <value> the tightness of this column.</value>
        public virtual double Tightness
        {
            get
            {
                return tightness;
            }
            set
            {
                // Values outside [0,1] throw; NaN passes this check because both comparisons with
                // NaN are false.
                if (value < 0 || value > 1)
                {
                    throw new System.ArgumentException("Tightness value must lie within [0,1]: " + value);
                }
                this.tightness = value;
            }
        }

        /// <summary>
        ///  Locks this column index into position, so that it cannot be swapped by <see cref="PartitionGrid.Normalize"/> or made outer or inner column.
        /// </summary>
        public virtual bool IndexFixed
        {
            get
            {
                return locked;
            }
            set
            {
                // IndexFixed is only a flag here; whatever honors it lies outside this class.
                this.locked = value;
            }
        }
    }
}
