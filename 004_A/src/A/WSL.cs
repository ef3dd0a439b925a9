namespace A
{
	internal abstract class WSL:USL
	{
		
		protected WSL():base()
		{
		}
		
		public override DXR W(DXR path, MSL[] lists)
		{
			FXR points = R(path, lists);
			FXR result = new FXR();
			AB.XB previous = null, current = null;
			for (GRR cell = points.WR; cell != null; cell = cell.U())
			{
				AB.XB next = (AB.XB) cell.M;
				if (current != null)
				{
					bool risingBefore = true;
					if (previous != null)
					{
						risingBefore = previous.aj < current.aj;
					}
					bool rising = current.aj < next.aj;
					bool turnsAfter = false;
					if (cell.U() != null)
					{
						AB.XB after = (AB.XB) cell.U().M;
						bool risingAfter = next.aj < after.aj;
						turnsAfter = rising != risingAfter;
					}
					// Pairs with a zero aj are skipped while bqu is set. The very first point is
					// never copied here, and the last point is copied only through I.
					if (!bqu || (current.aj != 0 && next.aj != 0))
					{
						if (previous != null)
						{
							result.K(AB.XB.L(current.aj, current.ak));
						}
						I(result, current, next, risingBefore != rising, turnsAfter);
					}
				}
				previous = current;
				current = next;
			}
			R(result);
			return result;
		}
		
		protected abstract void  I(FXR points, AB.XB start, AB.XB end, bool turnsBefore, bool turnsAfter);
	}
}
