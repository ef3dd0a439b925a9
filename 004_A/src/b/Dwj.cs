using B;

namespace B 
{
	/// <summary>
	/// Assigns weights to the edges of an aggregated graph.
	/// </summary>
	internal sealed class Dwj:zz 
	{
		private DML myCopier;

		/// <summary>
		/// Initialize with a reference to the calling layouter instance.
		/// </summary>
		/// <param name="pCopier">The layouter instance that created this observer.</param>
		internal Dwj(DML pCopier):base()
		{
			myCopier=pCopier;
		}

		/// <summary>
		/// Sets the weights of the edges of the given graph.
		/// </summary>
		/// <param name="parent">The aggregation data.</param>
		/// <param name="micro">The graph whose edge weights are set.</param>
		public void WW(DMM parent,DMD micro)
		{
			DS dsExtS=micro.@do().BF(DML.C);
			wD vj=micro.@do().OI();

			while (vj.C)
			{
				Dz vEdge=vj.b;
				DMD.VGS vEdgeData=(DMD.VGS)(object) micro.Iv(vEdge);

				// Only edges whose weight is 0 or 50 get a new weight; others keep theirs.
				if(vEdgeData.al() == 0||vEdgeData.al() == 50)
				{
					double vL=myCopier.q();
					int vCya;
					// A positive value from the provider overrides the copier default; zero or
					// negative keeps the default.
					if(dsExtS != null&&(vCya=dsExtS.q(vEdge))> 0)
					{
						vL=vCya;
					}
					vEdgeData.a(vL);
				}

				vj.T();
			}
		}
	}
}
