using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class GDE : JG
	{
		public static readonly object WC = "y.layout.LayoutMultiplexer.LAYOUTER_DPKEY";

		/// <inheritdoc />
		public override bool RF(FZE cluster)
		{
			return !(cluster == null);
		}

		/// <inheritdoc />
		public override void PF(FZE cluster)
		{
			YCE layouter = QW(cluster);
			if (layouter != null)
			{
				layouter.PF(cluster);
			}
		}

		/// <summary>
		/// Returns the first layouter registered for a node of the specified graph,
		/// or the default layouter if there is none.
		/// </summary>
		protected virtual YCE QW(FZE cluster)
		{
			YCE layouter = null;
			// Without a registered map, every node is treated as having no layouter.
			OBE dp = cluster.RE(WC);
			if (dp != null)
			{
				REE cursor = cluster.IS();
				while (cursor.O)
				{
					// Node order decides which layouter wins when nodes carry different ones.
					if (null != (layouter = (YCE) dp.Q(cursor.RE)))
					{
						break;
					}
					cursor.G();
				}
			}
			// Falls back to the default layouter when no node has one registered.
			return layouter ?? AV;
		}
	}
}
