/*
 * Declares one three-argument operation and five write-only properties that implementers must
 * accept.
 */
namespace A
{
	public interface BYC
	{
		void YD(OFC G, ABC[] M, GCC I);
		OCC PD {
			set;
		}
		double ED {
			set;
		}
		double UD {
			set;
		}
		double RD {
			set;
		}
		double JU {
			set;
		}
	}
}
