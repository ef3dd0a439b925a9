/*
 * Fills the gap between two path points with evenly spaced intermediate points, adding more of
 * them as a weighted length grows.
 */
using System;

namespace A
{
	
	internal class ISL:WSL
	{
		public ISL():base()
		{
		}
		
		protected override void  I(FXR points, AB.XB start, AB.XB end, bool turnsBefore, bool turnsAfter)
		{
			/* Calculate deltas for a vector between start and target. */
			bool flag = start.R(end);
			double dx = end.aj - start.aj;
			double dy = AB.XB.R(start.ak, end.ak, flag);
			
			if (System.Math.Abs(dy) < 0.0001)
				return ;
			
			// The length mixes |dx| with |dy| scaled by the midpoint aj. Dividing by count+1 keeps
			// every inserted point strictly between start and end.
			double length = System.Math.Abs(dx) + (start.aj + dx / 2) * System.Math.Abs(dy);
			int count = System.Math.Max(1, DOL.R(System.Math.Floor(length / M())));
			double stepX = dx / (count + 1);
			double stepY = dy / (count + 1);
			double px = start.aj;
			double py = start.ak;
			for (int i = 0; i < count; i++)
			{
				px += stepX;
				py += stepY;
				points.K(AB.XB.L(px, py));
			}
		}
	}
}
