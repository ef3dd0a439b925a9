/*
 * Gives each edge whose al() is 0 or 50 a length of algorithm.q(), replaced by the edge's integer
 * from the nnw.Q map when that map exists and the value is positive; other edges keep their
 * length.
 */
namespace l
{
	internal sealed class npX : nnH
	{
		private nnw algorithm;

		internal npX(nnw algorithm)
		{
			this.algorithm = algorithm;
		}

		public void sp(nne context, nnU layout)
		{
			DD lengths = layout.@do().nO(nnw.Q);
			Di edges = layout.@do().EC();
			while (edges.r)
			{
				Dp edge = edges.T;
				nnU.AYO edgeData = (nnU.AYO)layout.el(edge);
				if (edgeData.al() == 0 || edgeData.al() == 50)
				{
					double length = this.algorithm.q();
					if (lengths != null)
					{
						int preferred = lengths.R(edge);
						if (preferred > 0)
						{
							length = preferred;
						}
					}
					edgeData.a(length);
				}
				edges.e();
			}
		}
	}
}
