using zaldaNia.Algorithms;
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Layout;

namespace zaldaNia.Layout.Router.Polyline
{
    /// <summary>
    /// Base class for wrapper classes containing meta data, which is common
    /// to wrapper classes for segments of edge paths.
    /// </summary>
    public abstract class SegmentInfoBase 
	{
        /// <summary>
        /// Tolerance for comparing coordinates, used to decide orientation and to check location
        /// bounds.
        /// </summary>
        private const double EPSILON = 1e-6;

        /// <summary>
		/// Instantiates this info with the given arguments.
		/// </summary>
        /// <param name="item">edge info or chain knot</param>
        /// <param name="segmentIndex">index in the list from given edge info or chain parent element</param>
        /// <param name="direction">lokal routing direction</param>
        /// <param name="locationRange">range of locations in which the segment may be placed</param>
        /// <param name="minExtension">the minimum extension of the segment</param>
        /// <param name="maxExtension">the maximum extension of the segment</param>
        protected SegmentInfoBase(object item, int segmentIndex, Direction direction, 
			Interval locationRange, Interval minExtension, Interval maxExtension)
		{
			this.direction = direction;
			
			// The item together with the segment index forms a key whose equality is based on
			// value.
			this.item = new SegmentKey(item, segmentIndex);
			
			this.fixedLocation = false;
			this.associatedWithFixedEdge = false;
			
			this.locationRange = locationRange;
			this.minExtension = minExtension;
			this.maxExtension = maxExtension;
		}
		
		/// <summary>
		/// Constructs a fixed-location segment based on the <em>non point</em> segment <code>segment</code>.
		/// </summary>
		protected SegmentInfoBase(object item, int segmentIndex, LineSegment segment)
		{
			// Throws for zero-length segments, because no direction can be derived from them.
			this.direction = GetSegmentDirection(segment);
			
			this.item = new SegmentKey(item, segmentIndex);
			
			// The range collapses to a single point, so the location can never move. Min and max
			// extension share one Interval.
			this.location = GetCenterCoordinate(segment);
			this.locationRange = new Interval(location, location);
			this.minExtension = this.maxExtension = GetExtensionInterval(segment);
			
			this.fixedLocation = true;
			this.associatedWithFixedEdge = true;
		}
		
		
		/// <summary>
		/// <see cref="object.ToString()"/>
		/// </summary>
		public override string ToString()
		{
			object theItem = item.keyItem;
			Edge edge = theItem as Edge;
            return "SegmentInfo{" +
                (edge != null ?
                    "edge=" + edge.Source.Index + "->" + edge.Target.Index
                    : "grouped Segment") +
                ", segmentIndex=" + SegmentIndex +
                ", direction=" + direction +
                ", location range=" + locationRange +
                ", min extension=" + minExtension +
                ", max extension=" + maxExtension +
                "}";
		}
		
		/// <summary>
		/// Calculates the location of the given line segment.
		/// </summary>
		internal static double GetCenterCoordinate(LineSegment lineSegment)
		{
			YPoint p = lineSegment.FirstEndPoint;
			
			// check whether segment is vertical
			if (System.Math.Abs(p.X - lineSegment.SecondEndPoint.X) < EPSILON)
			{
				// vertical edge
				return p.X;
			}
			// horizontal edge
			return p.Y;
		}
		
		/// <summary>
		/// Calculates the shape interval of a given line segment.
		/// </summary>
		internal static Interval GetExtensionInterval(LineSegment lineSegment)
		{
			YPoint p = lineSegment.FirstEndPoint;
			YPoint q = lineSegment.SecondEndPoint;
			
			// check whether segment is vertical
			if (System.Math.Abs(p.X - q.X) < EPSILON)
			{
				// vertical edge
				return new Interval(p.Y, q.Y);
			}
			// horizontal edge
			return new Interval(p.X, q.X);
		}  
		
		/// <summary>
		/// Calculates the direction of the given line segment.
		/// </summary>
		internal static Direction GetSegmentDirection(LineSegment lineSegment)
		{
			YPoint p = lineSegment.FirstEndPoint;
			YPoint q = lineSegment.SecondEndPoint;
			
			// X is checked before Y. A segment from (0,0) to (0,4) falls through to Down, and one
			// from (0,4) to (0,0) gives Up.
			if (p.X > q.X + EPSILON)
			{
				return Direction.Left;
			}
			else if (p.X + EPSILON < q.X)
			{
				return Direction.Right;
			}
			else if (p.Y > q.Y + EPSILON)
			{
				return Direction.Up;
			}
			else if (p.Y + EPSILON >= q.Y)
			{
				throw new System.Exception("could not determine direction for segment " + lineSegment);
			}
			
			return Direction.Down;
		}
		
		/// <summary>
		/// Gets the fixed location where the initial layout of this segment already
		/// places it.
		/// </summary>
		public virtual double Location
		{
			get
			{
				return this.location;
			}
			
			set
			{
				// A location can be set only once, because setting it makes the segment fixed.
				if (Fixed)
				{
					throw new System.InvalidOperationException("try to change location for a fixed segment");
				}
				else if (locationRange.Min - EPSILON > value || 
				         locationRange.Max + EPSILON < value)
				{
					throw new System.ArgumentException("location " + value + " does not lie in location range " + this.locationRange + "!");
				}
				this.location = value;
				
				fixedLocation = true;
			}
			
		}
		/// <summary>
		/// Gets whether or not the location is fixed.
		/// </summary>
		public virtual bool Fixed
		{
			get
			{
				return fixedLocation;
			}
		}
		
		internal virtual bool IsAssociatedWithFixedEdge()
		{
			return associatedWithFixedEdge;
		}
		
		internal virtual void  SetAssociatedWithFixedEdge(bool associatedWithFixedEdge)
		{
			this.associatedWithFixedEdge = associatedWithFixedEdge;
		}
		
		/// <summary>
		/// Gets the orientation of this segment.
		/// </summary>
		public virtual bool Vertical
		{
			get
			{
				return direction.Vertical;
			}
		}
		
		/// <summary>
		/// Gets the routing direction of this segment goes into.
		/// </summary>
		public virtual Direction Direction
		{
			get
			{
				return direction;
			}
			
		}
		
		/// <summary>
		/// Gets the index of this segment in the polyline.
		/// </summary>
		public virtual int SegmentIndex
		{
			get
			{
                return item.keyIndex;
			}
		}
		

		internal virtual void  SetSegmentIndex(int index)
		{
			item.keyIndex = index;
		}

        private SegmentKey GetKey()
        {
            return item;
        }


        private readonly Direction direction;
        
        private readonly SegmentKey item;

		private bool fixedLocation;
        private bool associatedWithFixedEdge;
		private double location;
		private Interval locationRange;
		private Interval minExtension;
		private readonly Interval maxExtension;	

    
		public virtual Interval MinExtension
		{
			get
			{
				return minExtension;
			}			
		}
		
		internal virtual void SetMinExtension(Interval minExtension)
		{
			this.minExtension = minExtension;
		}
		
		public virtual Interval MaxExtension
		{
			get
			{
				return maxExtension;
			}			
		}

		/// <summary>
		/// Gets the interval in which the segment may be moved.
		/// </summary>
		public virtual Interval LocationRange
		{
			get
			{
				return locationRange;
			}			
		}

		internal virtual void  SetLocationRange(Interval locationRange)
		{
			this.locationRange = locationRange;
		}  
		
		/// <summary>
		/// Alignment used by the optimization algorithm; by default the alignment is <see cref="Alignment.Any"/>
		/// </summary>
		public virtual Alignment PreferredAlignment
		{
			get
			{
				return (Alignment)this.preferredAlignment;
			}
			
			set
			{
                // Only Min, Any and Max are accepted. The initial zero value of
                // preferredAlignment is read back as whatever Alignment has the value 0.
                if ((value != Alignment.Min) && (value != Alignment.Any) && (value != Alignment.Max))
					throw new System.ArgumentException("Unknown alignment " + ((sbyte)value).ToString());

                this.preferredAlignment = (sbyte)value;
			}
		}


		private SegmentGroup segmentGroup;
        private sbyte preferredAlignment;
		
		
		public virtual SegmentGroup SegmentGroup
		{
			get
			{
				return this.segmentGroup;
			}
			
			set
			{
				// Replaces the location range with the group's common range, so every member ends
				// up with the same bounds. A null value throws after the field is already set.
				this.segmentGroup = value;
				
				// set the location range so that the location range of all members align exactly
				locationRange = value.CommonLocationRange;
			}			
		}
		
		/// <summary>
		/// Key that identifies a segment by its item and its segment index.
		/// </summary>
		private class SegmentKey
		{
			internal object keyItem;
			internal int keyIndex;
			
			internal SegmentKey(object item, int index)
			{
				this.keyItem = item;
				this.keyIndex = index;
			}

			public  override bool Equals(object other)
            {
                if ((object)this == other)
                {
                    return true;
                }
                // Only an exact runtime type match counts as equal, which excludes subclasses.
                if (!(null == other) && !(GetType() != other.GetType()))
                {
                    SegmentKey that = (SegmentKey) other;
                    if (keyIndex != that.keyIndex)
                    {
                        return false;
                    }
                    if (!(null == keyItem ? null == that.keyItem : keyItem.Equals(that.keyItem)))
                    {
                        return false;

                    }
                    return true;
                }
                return false;
            }


            public  override int GetHashCode()
            {
                int result;
                result = (null != keyItem ? keyItem.GetHashCode() : 0);
                // Multiplies by 31 and adds the index. An item hash of h and index i give 31h+i.
                result = 31*result + keyIndex;
                return result;
            }

            public static SegmentKey Create(object item, int index)
            {
                return new SegmentKey(item, index);
            }

        }
	}
}
