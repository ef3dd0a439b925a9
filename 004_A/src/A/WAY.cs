/*
 * Works out a minimum and maximum position for a graph from constraint info and layer data fetched
 * through a data-provider key. The factory R falls back to fixed ranges when either is missing,
 * and otherwise scans elements for their extreme positions.
 */
using System;
namespace A
{
	
	
	internal class WAY
	{
		public virtual int MaxPosition
		{
			get
			{
				return maxPosition;
			}
			
		}
		public virtual int MinPosition
		{
			get
			{
				return minPosition;
			}
			
		}
		private readonly int minPosition;
		private readonly int maxPosition;
		
		internal WAY(int minPos, int maxPos)
		{
			minPosition = minPos;
			maxPosition = maxPos;
		}
		
		public static WAY R(FYX gc, TTX dpKey)
		{
			TWX cinfo = TWX.WX(dpKey);
			if (cinfo == null)
			{
				// With no constraint info, the range collapses to 0..0.
				return new WAY(0, 0);
			}
			
			JRX rankData = dpKey.GX(TWX.W);
			NWX nLayerer = (NWX) rankData.T(gc);
			if (nLayerer == null || nLayerer.U.V)
			{
				// With no layer data or the flag set, the range spans every entry of cinfo.M; for
				// example, 5 entries give 0..4.
				return new WAY(0, cinfo.M.Count - 1);
			}
			int min = System.Int32.MaxValue;
			int max = System.Int32.MinValue;
			DV nodeCursor = nLayerer.U.MX();
			while (nodeCursor.F)
			{
				NWX.LWX first = (NWX.LWX) nodeCursor.P();
				int pos = first.U.I;
				min = System.Math.Min(min, pos);
				max = System.Math.Max(max, pos);
			}
			
			return new WAY(min, max);
		}
	}
}
