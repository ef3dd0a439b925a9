/*
 * Runs R through one CVI picked per call: EC checks the map R holds under the UV key, takes the
 * layouter mapped to the first element of the HP cursor that has one, and falls back to YX.
 */
namespace A
{
	using A;
	using A2;
	using A4;
	using I;
	using I9;
	using OZ;
	using X9;

	public class RTI : MK
	{
		public RTI() : base()
		{
		}

		public static readonly object UV = "y.layout.LayoutMultiplexer.LAYOUTER_DPKEY";

		// y.layout.LayoutMultiplexer
		public override bool QL(HZI R)
		{
			return !(R == null);
		}

		// y.layout.LayoutMultiplexer
		public override void PL(HZI R)
		{
			// When neither the map nor YX yields a layouter, PL does nothing.
			CVI layouter = this.EC(R);
			if (layouter != null)
			{
				layouter.PL(R);
			}
		}

		// y.layout.LayoutMultiplexer
		protected virtual CVI EC(HZI R)
		{
			CVI layouter = null;
			GRI layouterMap = R.YI(UV);
			if (layouterMap != null)
			{
				// The first non-null mapping wins and later elements are not checked.
				for (XII nodeCursor = R.HP(); nodeCursor.U; nodeCursor.K())
				{
					layouter = (CVI)layouterMap.Z(nodeCursor.YI);
					if (layouter != null)
					{
						return layouter;
					}
				}
			}

			return YX;
		}
	}
}
