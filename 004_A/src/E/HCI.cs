/*
 * Counts, for each node, the calls made to L, and uses those counts to split the entries reached
 * through nodePorts.f into two lists. b keeps a node when it has no count or when entry.L is above
 * its count, and a keeps every other node, so each entry goes to exactly one of the two lists.
 * Both lists are empty when nodePorts is null.
 */
using System.Runtime.CompilerServices;
namespace E
{
	internal sealed class HCI
	{
		internal static readonly object cbu = "y.layout.router.polyline.NodePortsInfo.NODE_PORTS_INFO_DPKEY";
		private readonly SF usedPortCounts;
		private oy nodePorts;
		
		private HCI(oy nodePortsInfo)
		{
			nodePorts = nodePortsInfo;
			usedPortCounts = new oB();
		}
		
		[SpecialName]
		public Sr b()
		{
			Sy result = new Sy();
			if (nodePorts != null)
			{
				SI cursor = nodePorts.f;
				while (cursor.HasNext)
				{
					oy.nB entry = (oy.nB) cursor.F();
					oj node = entry.D;
					System.Nullable<int> used = (System.Nullable<int>) usedPortCounts.gl(node);
					// Example: an entry whose L is 2, for a node with two calls to L, fails this
					// test and is returned by a instead.
					if (!used.HasValue || entry.L > SC.h(used))
					{
						result.Add(node);
					}
				}
			}
			return result;
		}
		
		[SpecialName]
		public Sr a()
		{
			Sy result = new Sy();
			if (nodePorts != null)
			{
				SI cursor = nodePorts.f;
				while (cursor.HasNext)
				{
					oy.nB entry = (oy.nB) cursor.F();
					oj node = entry.D;
					System.Nullable<int> used = (System.Nullable<int>) usedPortCounts.gl(node);
					if (used.HasValue && entry.L <= SC.h(used))
					{
						result.Add(node);
					}
				}
			}
			return result;
		}
		
		public void L(oj c)
		{
			// The first call for a node stores 1, and each later call adds one to the value stored
			// for it.
			if (usedPortCounts.gb(c))
			{
				System.Nullable<int> count = (System.Nullable<int>) usedPortCounts.gl(c);
				usedPortCounts.U(c, SC.h(count) + 1);
			}
			else
			{
				usedPortCounts.U(c, 1);
			}
		}
	}
}
