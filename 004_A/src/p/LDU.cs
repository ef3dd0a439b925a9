/*
 * Holds a node R alongside the LDU and Lr handed to LDW; ToString shows R and cee.
 */
namespace p
{
	internal sealed class LDU:LDW
	{
		// Node contained in this object
		protected nD R;

		public LDU()
            : this((LDU)null, (Lr)null, (nD)null)
		{}

		public LDU(LDU b, Lr c, nD d)
            : base((LDW)b, c)
		{
			R = d;
		}

		public nD a()
		{
			return R;
		}

		public void a(nD d)
		{
			R = d;
		}

		public override string ToString()
		{
			return "\n\nNode: " + R + "\nDepth: " + cee;
		}
	}
}
