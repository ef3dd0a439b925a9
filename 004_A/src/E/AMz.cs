/*
 * Counts how often l registers each FM node, and splits the nodes in info by that count against
 * each entry's D value.
 */
using System;

namespace E
{
	using IMap = hF;

	internal sealed class AMz
	{
		internal static readonly object W = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";

		private readonly IMap counts;

		private FI info;

		private AMz(FI info)
		{
			this.info = info;
			counts = new hM();
		}

		public jI b()
		{
			jQ result = new jQ();
			// A null info gives an empty list from both a and b.
			if (info != null)
			{
				jM cursor = info.r;
				while (cursor.P)
				{
					FI.Aw entry = (FI.Aw)cursor.g();
					FM node = entry.r;
					int? count = (int?)counts.MN(node);
					// A node that was never registered always lands here; with D=2, a count of 1
					// still qualifies but a count of 2 moves the node to a().
					if (!count.HasValue || entry.D > jA.K((IConvertible)count))
					{
						result.Add(node);
					}
				}
			}
			return result;
		}

		public jI a()
		{
			jQ result = new jQ();
			if (info != null)
			{
				jM cursor = info.r;
				while (cursor.P)
				{
					FI.Aw entry = (FI.Aw)cursor.g();
					FM node = entry.r;
					int? count = (int?)counts.MN(node);
					if (count.HasValue && entry.D <= jA.K((IConvertible)count))
					{
						result.Add(node);
					}
				}
			}
			return result;
		}

		public void l(FM node)
		{
			if (counts.Mi(node))
			{
				int? count = (int?)counts.MN(node);
				// The first call stores 1, and each later call adds one.
				counts.u(node, jA.K((IConvertible)count) + 1);
				return;
			}
			counts.u(node, 1);
		}
	}
}
