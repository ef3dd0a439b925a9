using System;

namespace A
{
	/// <summary>
	/// This is the trigger for the motion needed in order to solve a Node Overlap. The
	/// Nodes affected by the trigger are surrounded by a Force that acts radially from a
	/// virtual center of the Node in question. The trigger only processes already
	/// existing Results.
	/// </summary>
	internal class XAS : WAS
	{
		// The strength of the Overlap Removal Action
		private double strength;


		// Create a new Trigger for Overlap Removal with the default strength
		internal XAS() : this(100)
		{
		}

		//create a new Trigger for Overlap Removal
		internal XAS(double strength)
		{
			this.strength = strength;
		}

		// return the strength of the Trigger
		public virtual double S()
		{
			return strength;
		}

		// the strength of the Trigger
		public virtual void S(double v)
		{
			strength = v;
		}


		public virtual void P(JIS.DIS dv, VAS vas, GZS modifier)
		{
			double opref;
			// A node value of zero gives no push, and the square root below would also be zero.
			if (dv.VE() == 0)
			{
				return;
			}
			// A ZE of 1 marks a fixed node, and its push factor (1 - ZE) would be zero anyway.
			if (dv.ZE() == 1.0d)
			{
				return; // this node is fixed
			}

			opref = Math.Sqrt(dv.VE());
			if (opref == 0)
			{
				return;
			}

			OZS nodeCenter = dv.AE();
			if (nodeCenter.D())
			{
				// nodecenter is unset
				return;
			}

			modifier.CE(nodeCenter.Z(), nodeCenter.Q(), nodeCenter.M());
			modifier.G();
			// Example: value 0.25, ZE 0.5 and strength 100 give 0.5 * 0.5 * 100 = 25 as the length
			// of the push along the center direction.
			modifier.NE((1.0 - dv.ZE()) * opref * strength);
			dv.P(modifier);
		}
	}
}
