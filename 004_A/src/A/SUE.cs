/*
 * Mutable set of three per-edge distances, each 15 by default, with F returning a separate object
 * that holds the same values.
 */
namespace A
{
	/// <summary> Holds distance values for an edge. </summary>
	public class SUE
	{
        private double sourceSideDistance = 15d;
        private double targetSideDistance = 15d;
        private double additionalDistance = 15d;

		public SUE()
		{

		}

		virtual public double T
		{
			get
			{
				return sourceSideDistance;
			}
			
			set
			{
				this.sourceSideDistance = value;
			}
			
		}
		virtual public double R
		{
			get
			{
				return targetSideDistance;
			}
			
			set
			{
				this.targetSideDistance = value;
			}
			
		}
		virtual public double K
		{
			get
			{
				return additionalDistance;
			}
			
			set
			{
				this.additionalDistance = value;
			}
			
		}
		/// <summary> Returns a copy of this object.</summary>
		virtual public SUE F()
		{
			// TK stores such copies under TE, so swapping T and R in RBE leaves the caller's
			// objects unchanged.
			SUE copy = new SUE();
			copy.T = T;
			copy.R = R;
			copy.K = K;
			return copy;
		}
	}
}
