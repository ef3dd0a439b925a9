/*
 * Holds the settings for routing an edge: a routing style, port optimization flags, a recursive
 * edge style, a group content routing flag and six numeric minimums. Each numeric setter rejects
 * negative values with an ArgumentException. The recursive edge style setter rejects anything
 * outside 0 to 2. CreateCopy builds a new instance through these same setters.
 */
using System;
namespace zaldaNia.Layout.Hierarchic
{
	public class EdgeLayoutDescriptor
	{
		/// <summary>
		/// The constructor sets this to a new Polyline style, so it is non-null unless a caller
		/// assigns null.
		/// </summary>
		private RoutingStyle routingStyle;

		private bool sourcePortOptimization;

		private bool targetPortOptimization;

		/// <summary>
		/// Stored as an int and cast on the way in and out, with the setter keeping it within 0 to
		/// 2.
		/// </summary>
		private int recursiveEdgeStyle;

		private bool directGroupContentEdgeRouting;

		/// <summary>
		/// The defaults are 10 for the first segment, 15 for the last, and 20 for both the overall
		/// and octilinear lengths; any non-negative value may replace them.
		/// </summary>
		private double minimumFirstSegmentLength = 10.0;

		private double minimumLastSegmentLength = 15.0;

		private double minimumLength = 20.0;

		private double minimumOctilinearSegmentLength = 20.0;

		private double minimumSlope = 0.3;

		private double minimumDistance = 10.0;

		public virtual double MinimumFirstSegmentLength
		{
			get
			{
				return this.minimumFirstSegmentLength;
			}
			set
			{
				// Zero passes and only values below zero throw, leaving the stored value
				// unchanged.
				if (value < 0.0)
				{
					throw new System.ArgumentException("Minimum first segment length must be non-negative: " + value.ToString());
				}
				this.minimumFirstSegmentLength = value;
			}
		}

		public virtual double MinimumLastSegmentLength
		{
			get
			{
				return this.minimumLastSegmentLength;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException("Minimum last segment length must be non-negative: " + value.ToString());
				}
				this.minimumLastSegmentLength = value;
			}
		}

		public virtual double MinimumLength
		{
			get
			{
				return this.minimumLength;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException("Minimum length must be non-negative: " + value.ToString());
				}
				this.minimumLength = value;
			}
		}

		public virtual double MinimumDistance
		{
			get
			{
				return this.minimumDistance;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException("Minimum distance must be non-negative: " + value.ToString());
				}
				this.minimumDistance = value;
			}
		}

		public virtual double MinimumSlope
		{
			get
			{
				return this.minimumSlope;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException("Negative minimum slope: " + value.ToString());
				}
				this.minimumSlope = value;
			}
		}

		public virtual bool SourcePortOptimization
		{
			get
			{
				return this.sourcePortOptimization;
			}
			set
			{
				this.sourcePortOptimization = value;
			}
		}

		public virtual bool TargetPortOptimization
		{
			get
			{
				return this.targetPortOptimization;
			}
			set
			{
				this.targetPortOptimization = value;
			}
		}

		public virtual RoutingStyle RoutingStyle
		{
			get
			{
				return this.routingStyle;
			}
			set
			{
				this.routingStyle = value;
			}
		}

		public virtual double MinimumOctilinearSegmentLength
		{
			get
			{
				return this.minimumOctilinearSegmentLength;
			}
			set
			{
				if (value < 0.0)
				{
					throw new System.ArgumentException("Minimum length must be non-negative: " + value.ToString());
				}
				this.minimumOctilinearSegmentLength = value;
			}
		}

		public EdgeLayoutDescriptor()
		{
			// CreateCopy builds this default as well, then replaces it when it assigns
			// RoutingStyle.
			this.routingStyle = new RoutingStyle(EdgeRoutingStyle.Polyline);
		}

		/// <summary>
		/// It reads through the virtual getters and writes through the virtual setters, so a
		/// subclass's overrides shape the values copied, yet the result is always a plain
		/// EdgeLayoutDescriptor; every setter check runs again on the copied values.
		/// </summary>
		public virtual EdgeLayoutDescriptor CreateCopy()
		{
			// The copy shares the same RoutingStyle instance rather than a new one.
			// DirectGroupContentEdgeRouting is copied along with the other settings.
			return new EdgeLayoutDescriptor
			{
				RoutingStyle = this.RoutingStyle,
				MinimumDistance = this.MinimumDistance,
				MinimumLength = this.MinimumLength,
				MinimumSlope = this.MinimumSlope,
				MinimumOctilinearSegmentLength = this.MinimumOctilinearSegmentLength,
				MinimumFirstSegmentLength = this.MinimumFirstSegmentLength,
				MinimumLastSegmentLength = this.MinimumLastSegmentLength,
				SourcePortOptimization = this.SourcePortOptimization,
				TargetPortOptimization = this.TargetPortOptimization,
				RecursiveEdgeStyle = this.RecursiveEdgeStyle,
				DirectGroupContentEdgeRouting = this.DirectGroupContentEdgeRouting
			};
		}

		public virtual RecursiveEdgeStyle RecursiveEdgeStyle
		{
			get
			{
				return (RecursiveEdgeStyle)this.recursiveEdgeStyle;
			}
			set
			{
				int styleValue = (int)value;
				// Casting to uint turns negatives into large numbers, so one comparison rejects
				// both ends: -1 becomes 4294967295 and 3 exceeds 2, while 0, 1 and 2 pass.
				if ((uint)styleValue > 2u)
				{
					throw new System.ArgumentException("Unknown recursive edge style: " + ((int)value).ToString());
				}
				this.recursiveEdgeStyle = (int)value;
			}
		}

		public virtual bool DirectGroupContentEdgeRouting
		{
			get
			{
				return this.directGroupContentEdgeRouting;
			}
			set
			{
				this.directGroupContentEdgeRouting = value;
			}
		}
	}
}
