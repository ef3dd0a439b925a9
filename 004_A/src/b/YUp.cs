/*
 * Gives each edge whose al() is 0 or 50 a new value: the integer from the YbV.G data provider when
 * it is positive, otherwise layouter.q().
 */
namespace b
{
	internal sealed class YUp : Ybj
	{
		private YbV layouter;

		internal YUp(YbV main)
		{
			layouter = main;
		}

		public void sb(YbG context,Ybk layout)
		{
			Yx pnc = layout.@do().yT(YbV.G);
			Rq pnIter = layout.@do().fp();
			while (pnIter.h)
			{
				Yh n = pnIter.S;
				Ybk.FxI np = (Ybk.FxI)layout.fy(n);
				if (np.al() == 0 || np.al() == 50)
				{
					double value = layouter.q();
					int i = pnc != null ? pnc.T(n) : -1;
					if (i > 0)
						value = i;
					np.a(value);
				}
				pnIter.G();
			}
		}
	}
}
