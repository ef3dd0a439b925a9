using System;
using System.Collections.Generic;
using System.Text;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
    /// <summary>
    /// This class represents a set of segments that share the same orientation.
    /// </summary>
    public class Channel
    {
        private readonly bool _isVertical;
		
		// records whether or not this channel only contains segment infos of edges that were fixed
		private bool onlyContainingSegmentsOfFixedEdges;
		
		//adds given SegmentInfo to this set
		public virtual void  AddSegment(SegmentInfo segment)
		{
			if (segment.Vertical != this._isVertical)
			{
				throw new System.ArgumentException("segment is not " + (this._isVertical?"vertical!":"horizontal!"));
			}
            this._segments.Add(segment);
			
			double w = segment.GetMinimalEdgeToEdgeDistance();
			this.minimalDistance = System.Math.Max(this.minimalDistance, w);
			
			// The intervals are null only before the first segment is added, which the constructor
			// does.
			if (this.widthInterval != null)
			{
				this.widthInterval = Interval.CalculateUnion(this.widthInterval, segment.LocationRange);
				this.lengthInterval = Interval.CalculateUnion(this.lengthInterval, segment.MaxExtension);
			}
			else
			{
				this.widthInterval = segment.LocationRange;
				this.lengthInterval = segment.MaxExtension;

			}
		}

	    /// <summary>
	    /// Gets the maximum width interval spanned by this set.
	    /// </summary>
	    public virtual Interval WidthInterval	
	    {
		    get { return widthInterval; }
	    }

		
	    /// <summary>
	    /// The maximum length interval spanned by this set.
	    /// </summary>
	    /// <returns>the maximum length interval spanned by this set</returns>
	    public virtual Interval LengthInterval
	    {
		    get { return lengthInterval; }
	    }
		
		/// <summary>
		/// Returns the number of <code>SegmentInfo</code> instances.
		/// </summary>
		/// <returns>the number of contained segments</returns>
		public virtual int SegmentCount()
		{
			return this._segments.Count;
		}
		
		/// <summary>
		/// Gets the orientation of the set.
		/// </summary>
		public virtual bool Vertical
		{
			get
			{
				return _isVertical;
			}
		}
		
		internal virtual ObjectArrayList GetSegments()
		{
		    return _segments;
		}
		
		
		public virtual SegmentInfo GetSegment(int index)
		{
			return (SegmentInfo)this._segments[index];
		}

		// returns the number of segment groups known to this channel
		public virtual int SegmentGroupCount()
		{
            return _knownGroups.Count;
		}
		
		public virtual void  AddSegmentGroup(SegmentGroup group)
		{
		    _knownGroups.Add(group);
		}
		
		public virtual SegmentGroup GetSegmentGroup(int index)
		{
			return this._knownGroups[(index)];
		}


		
		internal virtual bool IsOnlyContainingSegmentsOfFixedEdges()
		{
			return this.onlyContainingSegmentsOfFixedEdges;
		}
		
		internal virtual void  SetOnlyContainingSegmentsOfFixedEdges(bool onlyContainingSegmentsOfFixedEdges)
		{
			this.onlyContainingSegmentsOfFixedEdges = onlyContainingSegmentsOfFixedEdges;
		}
		
		
		// **** concerned about current locations rather then orig locations ***************
		
		public virtual double GetCurrentLocation(SegmentInfo segmentInfo)
		{
			// The cast to a nullable double makes a missing entry come out as no value, so
			// segments without a stored location report NaN.
			System.Nullable<double> loc = (System.Nullable<double>)locations[segmentInfo];
			if (loc.HasValue)
			{
				return loc.Value;
			}
			return double.NaN;
		}
		
		public virtual void  SetCurrentLocation(SegmentInfo segmentInfo, double location)
		{
			locations[segmentInfo] = location;
		}
		
		/// <summary>
		/// Gets the rectangular shape spanned by this channel's width and length values.
		/// </summary>
		public virtual YRectangle Bounds
		{
			get
			{
				return Interval.CalculateSpanningRectangle(_isVertical ? widthInterval : lengthInterval, _isVertical ? lengthInterval : widthInterval);
			}
		}
		
		/// <summary>
		/// Splicing a channel into itself is ignored, so its segments are not duplicated. Groups,
		/// current locations and the fixed-edges flag of the other channel are not merged.
		/// </summary>
		internal virtual void Splice(Channel channel)
		{
			if (channel == this)
			{
				return ;
			}

			if (this._isVertical != channel._isVertical)
			{
				throw new System.InvalidOperationException("cannot splice channels!");
			}

		    _segments.AddAll(channel._segments);

		    minimalDistance = System.Math.Max(minimalDistance, channel.minimalDistance);
			this.widthInterval = Interval.CalculateUnion(widthInterval, channel.widthInterval);
			this.lengthInterval = Interval.CalculateUnion(lengthInterval, channel.lengthInterval);
		}
		
		/// <summary>
		/// <see cref="object.ToString()"/>
		/// </summary>
		public override System.String ToString()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < this._segments.Count; i++)
			{
				SegmentInfo segment = (SegmentInfo)this._segments[i];
				sb.Append('\n');
				sb.Append('\t');
				sb.Append(segment);
			}
			return "Channel{isVertical=" + this._isVertical + ", width=" + widthInterval + ", length=" + lengthInterval + ", segments=" + sb + "}";
		}



        //contains all segments of this channel; all of them share the channel's orientation
        private readonly ObjectArrayList _segments;

		private readonly HashMap locations;
		
		// updated when adding a segment
		// = max{minimal edge to edge distance of the contained segments}
		internal double minimalDistance;
		
		/// <summary>
		/// Gives the union of the segments' location ranges (=width).
		/// </summary>
		private Interval widthInterval;

        /// <summary>
        /// Gives the union of the segments' max extensions (= length). 
        /// </summary>
        private Interval lengthInterval;

        //the segment groups known to this channel
        private readonly List<SegmentGroup> _knownGroups;


        /// <summary>
        /// Instantiates a new instance filling it with the given segment.
        /// </summary>
        /// <param name="segment">the segment to start with</param>
        public Channel(SegmentInfo segment)
        {
            // Set before AddSegment runs, which then takes the max with the same value.
            // _knownGroups is still null during that call, which is harmless because AddSegment
            // never uses it.
            minimalDistance = segment.GetMinimalEdgeToEdgeDistance();
            locations = new HashMap();

            _isVertical = segment.Vertical;
            _segments = new ObjectArrayList();
            AddSegment(segment);
            _knownGroups = new List<SegmentGroup>();
        }
	}
}
