using System;
using zaldaNia.Algorithms.Geometry;

namespace zaldaNia.Layout.Router.Polyline
{
	/// <summary>
	/// This class serves as a configuration/descriptor for bundles of orthogonally routed edges.
	/// </summary>
	public class BusDescriptor
	{
		private YPointPath busPoints;
		/// <summary>
		/// Set only from inside the assembly through SetComputedBusPoints. Outside callers get
		/// read-only access.
		/// </summary>
		private YPointPath computedBusPoints;
		
		public virtual YPointPath BusPoints
		{
			get
			{
				return busPoints;
			}
			set
			{
				busPoints = value;
			}
		}
	
		public virtual YPointPath ComputedBusPoints
		{
			get
			{
				return computedBusPoints;
			}
		}
		
		internal virtual void  SetComputedBusPoints(YPointPath computedBusPoints)
		{
			this.computedBusPoints = computedBusPoints;
		}
		
		public virtual double MinimumBackboneSegmentLength
		{
			get
			{
				return minimumBackboneSegmentLength;
			}			
			set
			{
				// Values below 1 are rejected. The default is 100.
				if (value < 1)
				{
					throw new System.ArgumentException("Invalid minimum backbone segment length: " + value);
				}
				this.minimumBackboneSegmentLength = value;
			}
		}
		
		public virtual bool MultipleBackboneSegments
		{
			get
			{
				return multipleBackboneSegments;
			}
			set
			{
				this.multipleBackboneSegments = value;
			}
		}
		
		public virtual bool AutomaticEdgeGrouping
		{
			get
			{
				return automaticEdgeGrouping;
			}
			set
			{
				this.automaticEdgeGrouping = value;
			}
		}
		
		/// <summary>
		/// The minimum backbone segment length
		/// </summary>
		private double minimumBackboneSegmentLength = 100;
		/// <summary>
		/// Whether multiple backbone segments are allowed.
		/// </summary>
		private bool multipleBackboneSegments = true;
		
		/// <summary>
		/// Whether edge bundles should be automatically determined.
		/// </summary>
		private bool automaticEdgeGrouping = true;
	}
}
