/*
 * Gives each edge whose value is 0 or 50 a length: its entry in the graph map under ZIS.aof if
 * positive as an int, else the layouter's G().
 */
namespace A
{
	/// <summary>
	/// assigns a value to edges whose value is unset
	/// </summary>
	///
	internal class PIS : YNS
	{
		private ZIS layouter;

		internal PIS(ZIS layouter)
		{
			this.layouter = layouter;
		}

		public virtual void CE(VAS view, JIS result)
		{
			OBE lengthMap = result.KE().RE(ZIS.aof);
			YBE edges = result.KE().ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				JIS.MIS value = (JIS.MIS) result.O(edge);
				if (value.F() == 0.0d || value.F() == 50)
				{
					double length = this.layouter.G();
					int mapped;
					// The cast truncates, so a mapped 0.5 becomes 0 and G() stays.
					if (lengthMap != null && (mapped = (int) lengthMap.J(edge)) > 0)
					{
						length = mapped;
					}
					value.S(length);
				}
				edges.G();
			}
		}
	}
}
