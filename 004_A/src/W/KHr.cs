/*
 * Adjusts layout settings: VV runs the base setup, turns n off and installs OVa. OVa copies
 * grouping details from a wT built over the graph into each node's layout info. K is a small state
 * machine over an XmlNodeList.
 */
namespace W
{
	using System.Xml;

	internal sealed class KHr : KHH
	{
		public override void VV(KiY settings)
		{
			base.VV(settings);
			settings.n = false;
			settings.b(new OVa());
		}

		internal sealed class OVa : KiK
		{
			public void Xn(Kis context, Kic layoutGraph)
			{
				sv graph = layoutGraph.@do();
				// Graphs for which wT.z holds are left as they are.
				if (wT.z(graph))
				{
					return;
				}
				wT hierarchy = new wT(graph);
				try
				{
					sc cursor = graph.S();
					while (cursor.W)
					{
						sH node = cursor.I;
						Kic.OnT info = layoutGraph.bO(node);
						// A node for which t holds and N gives a positive count gets a(true). A
						// node whose L differs from G gets the info that bm returns for that L.
						if (hierarchy.t(node) && hierarchy.N(node).W > 0)
						{
							info.a(true);
						}
						if ((object) hierarchy.L(node) != (object) hierarchy.G)
						{
							info.a(layoutGraph.bm(hierarchy.L(node)));
						}
						cursor.V();
					}
				}
				finally
				{
					// B runs even when the walk throws.
					hierarchy.B();
				}
			}

			internal static int K<T0>(T0 list, short key, char salt) where T0 : XmlNodeList
			{
				int result = 0;
				int pass = 0;
				int[] table = KcT.vv;
				byte[] bytes = KM.OX.cy;
				int state = 5;
				while (true)
				{
					switch (state)
					{
					case 0:
					case 10:
						result = list.Count;
						state = 7;
						break;
					case 1:
					case 9:
						return result;
					case 4:
						result = 9;
						state = table[121] - 33996;
						break;
					case 5:
						pass = 0;
						state = 11;
						break;
					case 6:
						state = bytes[93] - 37;
						break;
					case 7:
						pass++;
						// salt * salt + salt is a product of consecutive integers, so it is even,
						// and int wrapping keeps that parity. State 7 therefore always goes to 1
						// and returns result.
						state = (salt * salt + salt) % 2 == 0 ? 1 : 8;
						break;
					case 8:
						state = 11;
						break;
					case 11:
						// From start state 5, pass is 0, so this reduces to (key ^ salt) - 20 ==
						// 0, because subtraction binds before XOR. If it holds, state 10 reads
						// list.Count; otherwise state 4 sets result to 9 and takes its next state
						// from a table entry.
						state = ((key ^ salt) - 20 ^ pass) == 0 ? 10 : 4;
						break;
					default:
						state = 5;
						break;
					}
				}
			}
		}
	}
}
