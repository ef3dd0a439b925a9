/*
 * Holds the routing data for one segment of an edge. It extends the base class with a list of cell
 * segment infos, a minimal edge-to-edge distance, a fixed-location segment group and a strong port
 * constraint flag. The full constructor scans the cell infos once to set
 * ContainsStrongPortConstraint. Setting SegmentGroup also pushes the same group down to every cell
 * info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using zaldaNia.Algorithms;
namespace zaldaNia.Layout.Router.Polyline
{
	public class SegmentInfo : SegmentInfoBase
	{
		private readonly Edge edge;

		private IList<Object> cellSegmentInfos;

		private double minimalEdgeToEdgeDistance;

		private bool atStrongPortConstraint;

		private SegmentGroup fixedLocationSegmentGroup;

		/// <summary>
		/// Derived only from the cell infos when the object is built, unlike
		/// AtStrongPortConstraint, which callers set through its property.
		/// </summary>
		internal bool ContainsStrongPortConstraint;

		public SegmentInfo(Edge edge, int segmentIndex, Direction direction, Interval locationRange, Interval minExtension, Interval maxExtension, IList<Object> cellSegmentInfos) : base(edge, segmentIndex, direction, locationRange, minExtension, maxExtension)
		{
			this.edge = edge;
			this.cellSegmentInfos = cellSegmentInfos;
			if (cellSegmentInfos != null)
			{
				// Each element is cast to CellSegmentInfo, so other element types throw
				// InvalidCastException. The scan stops at the first flagged item.
				foreach (CellSegmentInfo item in cellSegmentInfos)
				{
					if (item.flagged)
					{
						ContainsStrongPortConstraint = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Leaves cellSegmentInfos null, so CellSegmentInfoCount and GetCellSegmentInfo throw
		/// NullReferenceException for segments built this way.
		/// </summary>
		public SegmentInfo(Edge edge, int segmentIndex, zaldaNia.Algorithms.Geometry.LineSegment segment) : base(edge, segmentIndex, segment)
		{
			this.edge = edge;
		}

		public virtual zaldaNia.Algorithms.Edge Edge
		{
			get
			{
				return edge;
			}
		}

		internal virtual SegmentGroup GetFixedLocationSegmentGroup()
        {
			return fixedLocationSegmentGroup;
		}

		internal virtual void SetFixedLocationSegmentGroup(SegmentGroup fixedLocationSegmentGroup)
        {
			this.fixedLocationSegmentGroup = fixedLocationSegmentGroup;
		}
		
		public virtual int CellSegmentInfoCount()
        {
			return cellSegmentInfos.Count;
		}
		
		public virtual CellSegmentInfo GetCellSegmentInfo(int index)
        {
			return (CellSegmentInfo)cellSegmentInfos[index];
		}
		
		/// <summary>
		/// Only the setter is overridden; the getter is inherited. With a null list, only the base
		/// value is set.
		/// </summary>
		public override SegmentGroup SegmentGroup
		{
			set
			{
				base.SegmentGroup = value;
				if (cellSegmentInfos != null)
				{
					foreach (CellSegmentInfo item in cellSegmentInfos)
					{
						item.SegmentGroup = value;
					}
				}
			}
		}
		
		internal virtual double GetMinimalEdgeToEdgeDistance()
        {
			return minimalEdgeToEdgeDistance;
		}
		
		internal virtual void SetMinimalEdgeToEdgeDistance(double minimalEdgeToEdgeDistance)
        {
			this.minimalEdgeToEdgeDistance = minimalEdgeToEdgeDistance;
		}
		
		public virtual bool AtStrongPortConstraint
		{
			get
			{
				return atStrongPortConstraint;
			}
			set
			{
				atStrongPortConstraint = value;
			}
		}
    }
}
