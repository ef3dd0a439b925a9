/*
 * Computes a per-port penalty for overlapping edge labels. NE reads a cost factor from shared
 * settings, and RE sums the values stored on the port under EW.K, scales the sum by that factor
 * and passes any positive total to JVC.P together with the costs array.
 */
namespace A
{
	/// <summary>
	/// Penalizes ports that overlap edge labels.
	/// </summary>
	internal class GLC : RO
	{
		private double labelCostFactor;
		private bool enabled;

		public GLC()
		{
		}

		protected internal override void NE(IW group)
		{
			base.NE(group);
			labelCostFactor = EE.EE.U.XE;
			// A factor of zero or less switches the penalty off, so GetLabelCost then returns 0
			// for every port.
			enabled = labelCostFactor > 0.0f;
		}

		internal override void RE(KO point, PW port, CW[] styles
		                          , SG[] neighbours, double[] costs, double[] weights)
		{
			double offset = GetLabelCost(port);
			JE("punish edge label crossing", offset, false)
			;
			if (offset > 0.0)
			{
				JVC.P(costs, offset);
			}
		}

		/// <summary>
		/// Returns the edge label overlap cost of the given port.
		/// </summary>
		private double GetLabelCost(PW port)
		{
			if (!enabled)
			{
				return 0.0;
			}
			DBE labels = (DBE)port.I(EW.K);
			if (labels == null)
			{
				return 0.0;
			}
			if (labels.Count == 0)
			{
				return 0.0;
			}
			double labelCost = 0.0;
			HG it = labels.HE();
			while (it.I)
			{
				double? neighborWeights = (double?)it.Z()
				;
				// Each stored value goes through MAC.V and is then scaled. For example, values 1.0
				// and 2.0 with a factor of 0.5 give 0.5 + 1.0 = 1.5, assuming MAC.V returns the
				// value unchanged.
				labelCost += MAC.V(neighborWeights) * labelCostFactor;
			}
			return labelCost;
		}
	}
}
