/*
 * Gives the base class whatever the graph's HG returns for the key S.
 */
namespace A
{
	using System;
	using JBG = A.JBG;

	internal class CAM : YQM
	{
		internal static readonly System.Object S = "DP_KEY_NODE_SPECIFIC_FORCE_CALCULATORS";

		public CAM()
		{
		}

		protected override YSG EG(JBG graph)
		{
			return graph.HG(CAM.S);
		}
	}
}
