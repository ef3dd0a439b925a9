/*
 * Holds three minimum segment lengths for an edge: one for the first segment, one for the last and
 * one for any segment. Each defaults to 15.0 and is checked in its setter. The descriptor can
 * duplicate itself into an independent instance.
 */
using System;

namespace zaldaNia.Layout.Orthogonal
{
	public class EdgeLayoutDescriptor
	{
		double minimumFirstSegmentLength = 15.0;
		double minimumLastSegmentLength = 15.0;
		double minimumSegmentLength = 15.0;

		public EdgeLayoutDescriptor() {
		}

		public virtual double MinimumFirstSegmentLength {
			get { return this.minimumFirstSegmentLength; } 
			set {
				// Negative lengths throw and the previous value is kept; zero is accepted.
				if (value < 0.0) {
					throw new ArgumentException("Minimum first segment length must be non-negative: " + value);
				}
				this.minimumFirstSegmentLength = value;
			}
		}

		public virtual double MinimumLastSegmentLength {
			get { return this.minimumLastSegmentLength;} 
			set {
				if (value < 0.0) {
					throw new ArgumentException("Minimum last segment length must be non-negative: " + value);
				}
				this.minimumLastSegmentLength = value;
			}
		}

		public virtual double MinimumSegmentLength {
			get { return this.minimumSegmentLength;} 
			set {
				if (value < 0.0) {
					throw new ArgumentException("Minimum segment length must be non-negative: " + value);
				}
				this.minimumSegmentLength = value;
			}
		}

		/// <summary>
		/// The copy reads and writes through the virtual properties, so subclass overrides apply,
		/// but the result is always a base EdgeLayoutDescriptor rather than a subclass instance.
		/// </summary>
		public virtual EdgeLayoutDescriptor CreateCopy() {
			EdgeLayoutDescriptor edgeLayoutDescriptor = new EdgeLayoutDescriptor();
			edgeLayoutDescriptor.MinimumFirstSegmentLength = this.MinimumFirstSegmentLength;
			edgeLayoutDescriptor.MinimumLastSegmentLength = this.MinimumLastSegmentLength;
			edgeLayoutDescriptor.MinimumSegmentLength = this.MinimumSegmentLength;
			return edgeLayoutDescriptor;
		}
	}
}
