using System;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
    /// <summary>
    /// Class to access some information of a segment resulting from a polyline edge being routed
    /// within a partition cell.
    /// 
    /// <p>
    /// Note: In contrast to a regular <b>SegmentInfo</b> instance, 
    /// a <b>CellSegmentInfo</b> allows for accessing the partition cell only.
    /// </p>
    /// </summary>
    public class CellSegmentInfo : SegmentInfoBase
    {
        private readonly PartitionCell _partitionCell;

        /// <summary>
        /// Internal mark, not exposed through any public member.
        /// </summary>
        internal bool flagged;
         
        /// <summary>
       /// Instantiates this info with the given arguments.
       /// </summary>
        /// <param name="item">edge info or chain knot</param>
        /// <param name="segmentIndex">index in the list from given edge info or chain parent element</param>
        /// <param name="direction">lokal routing direction</param>
        /// <param name="locationRange">range of locations in which the segment may be placed</param>
        /// <param name="minExtension">the minimum extension of the segment</param>
        /// <param name="maxExtension">the maximum extension of the segment</param>
        /// <param name="cell">the partition cell in which this is contained</param>
        public CellSegmentInfo(Object item, int segmentIndex, Direction direction,
                           Interval locationRange, Interval minExtension, Interval maxExtension,
                           PartitionCell cell)
            : base(item, segmentIndex, direction, locationRange, minExtension, maxExtension)
        {
            this._partitionCell = cell;
        }

    
        /// <summary>
        /// Gets the lokal routing direction. 
        /// </summary>
        public override Direction Direction
        {
            // Overridden only to restate the documentation. The value is the same as in the base
            // class.
            get
            {
                return base.Direction;
            }
        }
    
        /// <summary>
        /// Gets the partition cell.
        /// </summary>
        public virtual PartitionCell Cell
        {
            get
            {
                return _partitionCell;
            }
        }
    }
}
