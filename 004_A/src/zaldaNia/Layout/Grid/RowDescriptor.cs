using System;

namespace zaldaNia.Layout.Grid
{
    /// <summary>
    /// A descriptor for a row of a <see cref="PartitionGrid"/>.
    /// </summary>
    public class RowDescriptor : IComparable
    {
        /// <summary>
        /// The index is set at creation from the grid's current count and changed later only
        /// through SetIndex during reordering.
        /// </summary>
        internal RowDescriptor(int index, PartitionGrid partitionGrid)
        {
            this._index = index;
            this._partitionGrid = partitionGrid;
        }
        
        /// <summary>
        /// Returns the row index.
        /// </summary>
        public virtual int Index
        {
            get
            {
                return _index;
            }
        }
        
        /// <summary>
        /// Only the grid may change the index; changing it while cells are sorted by index does not
        /// re-sort them.
        /// </summary>
        internal virtual void SetIndex(int index)
        {
            this._index = index;
        }

        /// <summary>
        /// Compares two rows by their index.
        /// </summary>
        public virtual int CompareTo(System.Object target)
        {
            // Throws if the target is not a RowDescriptor; only the index is compared, so distinct
            // rows with the same index compare as equal.
            int otherIndex = ((RowDescriptor) target)._index;
            if (_index < otherIndex)
            {
                return - 1;
            }
            else if (_index == otherIndex)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        
        /// <summary>
        /// Gets or sets the minimum height of this row.
        /// </summary>
        public virtual double MinimumHeight
        {
            get
            {
                return minHeight;
            }
            set
            {
                // All size and inset setters reject negative values with an ArgumentException and
                // leave the stored value unchanged.
                if (value < 0)
                    throw new System.ArgumentException("The minimum height must not be negative: " + value);
                this.minHeight = value;
            }
        }
        
        /// <summary>
        /// Gets or sets this row's top inset.
        /// </summary>
        public virtual double TopInset
        {
            get
            {
                return topInset;
            }
            set
            {
                if (value < 0)
                    throw new System.ArgumentException("Top inset must be non-negative: " + value);
                this.topInset = value;
            }
        }
        
        /// <summary>
        /// Gets or sets this row's bottom inset.
        /// </summary>
        public virtual double BottomInset
        {
            get
            {
                return bottomInset;
            }
            set
            {
                if (value < 0)
                    throw new System.ArgumentException("Bottom inset must be non-negative: " + value);
                this.bottomInset = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the computed height of this row.
        /// </summary>
        public virtual double ComputedHeight
        {
            get
            {
                return computedHeight;
            }
            set
            {
                if (value < 0)
                    throw new System.ArgumentException("The computed height must be non-negative: " + value);
                this.computedHeight = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the original position of this row.
        /// </summary>
        public virtual double OriginalPosition
        {
            get
            {
                return originalPosition;
            }
            set
            {
                this.originalPosition = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the original height of this row.
        /// </summary>
        public virtual double OriginalHeight
        {
            get
            {
                return originalHeight;
            }
            set
            {
                if (value < 0)
                    throw new System.ArgumentException("The original height must be non-negative: " + value);
                this.originalHeight = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the computed position for this row.
        /// </summary>
        public virtual double ComputedPosition
        {
            get
            {
                return computedPosition;
            }
            set
            {
                this.computedPosition = value;
            }
        }
        
        /// <summary>
        /// A number between [0,1] that defines whether this row can be scaled to
        /// a height smaller than the minimum height as specified by this row.
        /// </summary>
        public virtual double Tightness
        {
            get
            {
                return tightness;
            }
            set
            {
                // Values outside 0 to 1 are rejected and the old value is kept; the default is 0.
                if (value < 0 || value > 1)
                    throw new System.ArgumentException("Tightness value should lie within [0,1] interval: " + value);
                this.tightness = value;
            }
        }
        
        /// <summary>
        /// Gets or sets whether the index of this descriptor is fixed. Rows whose index is
        /// not fixed may be reordered.
        /// </summary>
        public virtual bool IndexFixed
        {
            get
            {
                return indexFixed;
            }
            set
            {
                indexFixed = value;
            }
        }
        
        
        private PartitionGrid _partitionGrid;
        private double minHeight;
        private double topInset;
        private double bottomInset;
        private double computedHeight;
        private double computedPosition;
        private double tightness;
        private int _index;
        private double originalHeight;
        private double originalPosition;
        /// <summary>
        /// Rows are fixed by default, so order optimization moves a row only after IndexFixed is
        /// set to false.
        /// </summary>
        private bool indexFixed = true;
    }
}
