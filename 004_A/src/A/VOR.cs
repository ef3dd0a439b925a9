/*
 * Wraps a USR that is never null. VC has the USR fill a fresh map and list for R, then creates
 * that many entries in L. It files each node of R under its mapped index, and finally hands every
 * listed item to R.PR and the map to R.AL.
 */
namespace A
{
	public class VOR : ISR
	{
		/// <summary>
		/// The constructor and the ZP setter both reject null, so VC can call it without checking.
		/// </summary>
		private USR layerer;

		public VOR(USR R)
		{
			if (R == null)
			{
				throw new System.ArgumentNullException();
			}
			this.layerer = R;
		}

		public virtual void VC(JCR R, HTR L, ETR S)
		{
			YXR edgeList = new YXR();
			KRR layerIds = R.XL();
			int layerCount = this.layerer.AC(R, layerIds, edgeList);
			for (int i = 0; i < layerCount; i++)
			{
				L.M(BIR.R, i);
			}
			for (IRR cursor = R.CA(); cursor.Q; cursor.P())
			{
				VAR node = cursor.IR;
				int layerIndex = layerIds.F(node);
				// The index comes from the map that AC filled, so it must fall below layerCount.
				L.W(layerIndex).J(node);
			}
			for (GRR cell = edgeList.WR; cell != null; cell = cell.U())
			{
				R.PR((OXR)cell.M);
			}
			R.AL(layerIds);
		}

		public virtual USR ZP
		{
			get
			{
				return layerer;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}
				layerer = value;
			}
		}
	}
}
