/*
 * Compacts one constraint list at a time by turning its graph into inputs for MEE.S and reading
 * the resulting positions back into the segments. Capacities, excesses and temporary preference
 * edges are set first. The temporary edges and the node and edge maps are removed after the
 * positions are read.
 */
namespace A
{
	/// <summary>
	/// Algorithm which compacts a constraint graph by a flow algorithm.
	/// </summary>
	internal class QOS : AOS
	{
		public QOS()
		{
		}
		public virtual void R(KGS kgs, KOS cl1, KOS cl2)
		{
			HDC.T(this, 3, "Flow Compaction");
			S(cl1);
			S(cl2);
		}
		public virtual void S(KOS list)
		{
			zaldaNia.jalsaTro.Algorithms.Graph agrDepGraph = list.L();

			int[] excess = new int[agrDepGraph.BS];

			XBE capMap = agrDepGraph.BC();

			UBE v = new UBE();
			// Initialize excess for each node
			int total = 0;
			YBE nc = agrDepGraph.ZS();
			while (nc.O)
			{
				ABE e = nc.PE;

				// Update weight
				capMap.G(e, MAC.S(list.P(e)));
				int flow = list.L(e);
				// Each edge's flow leaves its source's excess and enters its target's, and total
				// sums all flows.
				excess[e.O.U] -= flow;
				excess[e.G.U] += flow;

				total += flow;

				nc.G();
			}

			HDC.T(this, "Total weight: " + total);
			// weight exceeds the total flow, e.g. total 10 gives 11; a node with VE 2 and FE 1
			// gains 11 excess.
			int weight = total + 1;
			REE degreeLoop = agrDepGraph.IS();
			while (degreeLoop.O)
			{
				KSE node = degreeLoop.RE;
				excess[node.U] += weight * node.VE - weight * node.FE;
				degreeLoop.G();
			}

			REE le = agrDepGraph.IS();
			while (le.O)
			{
				WOS segment = list.P(le.RE);
				VOS prefSeg = list.S(segment);
				// A segment whose preference names it as P() gets an extra edge from the L()
				// segment's node, kept in v for removal.
				if (prefSeg != null && prefSeg.P() == segment)
				{
					ABE de = agrDepGraph.ZE(prefSeg.L().K(), prefSeg.P().K());
					capMap.G(de, MAC.S(prefSeg.S()));
					v.M(de);
				}
				le.G();
			}

			XBE w = new IOS(weight);
			XBE constWeightFunc = new ZOS();
			IEE excessMap = TJC.S(excess);
			XBE flowMap = agrDepGraph.BC();
			IEE positionMap = agrDepGraph.XS();

			MEE.S(agrDepGraph, constWeightFunc, w, capMap, excessMap, flowMap, positionMap);
			REE loop = agrDepGraph.IS();
			while (loop.O)
			{
				WOS segment = list.P(loop.RE);
				segment.L(positionMap.J(loop.RE));
				loop.G();
			}

			YBE nc_ = v.DS();
			while (nc_.O)
			{
				agrDepGraph.ME(nc_.PE);
				nc_.G();
			}

			agrDepGraph.SC(capMap);
			agrDepGraph.SC(flowMap);
			agrDepGraph.EC(positionMap);
		}
		private sealed class IOS : USE
		{
			private readonly int value;
			public IOS(int value)
			{
				this.value = value;
			}
			public override int J(object item)
			{
				return value;
			}
		}
		private sealed class ZOS : USE
		{
			public ZOS()
			{
			}
			public override int J(object item)
			{
				return 0;
			}
		}
	}
}
