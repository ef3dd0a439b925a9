/*
 * Translates outside items into elements of the owner's current layout graph. a() fetches that
 * graph from owner B, TP(object) and p map an item to its node or edge there, and the typed TP
 * overloads go one step further to that element's layout object. RW and Rj accept elements already
 * in the current graph as they are and map anything else before asking the Ybk layout. E is a
 * separate switch-driven routine around Regex.Split.
 */
using System;
using System.Text.RegularExpressions;
namespace b
{
	sealed internal class YUU : YLV
	{
		public YUU(YbV owner) : base()
		{
			this.B = owner;
		}
		public WG a()
		{
			// Returns null whenever the owner has no layout graph; every lookup below passes that
			// null on instead of throwing.
			YLh layoutGraph = this.B.ac();
			if (layoutGraph == null)
			{
				return null;
			}
			return (WG)layoutGraph.@do();
		}
		public RL TP(object item)
		{
			// A null item throws, unlike a missing graph, which yields null.
			if (item == null)
			{
				throw new ArgumentNullException("Node must not be null");
			}
			WG graph = this.a();
			if (graph == null)
			{
				return null;
			}
			return graph.xT(item);
		}
		public Yh p(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("Edge must not be null");
			}
			WG graph = this.a();
			if (graph == null)
			{
				return null;
			}
			return graph.xJ(item);
		}
		public Ybd TP(RL item)
		{
			RL node = this.TP((object)item);
			// The mapped node must belong to a graph (w not null) before fx is asked; a
			// NullReferenceException from fx also becomes null.
			if (node == null || node.w == null)
			{
				return null;
			}
			YLh layoutGraph = this.B.ac();
			try
			{
				return layoutGraph.fx(node);
			}
			catch (NullReferenceException)
			{
				return null;
			}
		}
		public YUq TP(Yh item)
		{
			Yh edge = this.p(item);
			if (edge == null || edge.u == null)
			{
				return null;
			}
			YLh layoutGraph = this.B.ac();
			try
			{
				return layoutGraph.fy(edge);
			}
			catch (NullReferenceException)
			{
				return null;
			}
		}
		public override Ybk.FxI RW(Ybk layout, object item)
		{
			Yh edge;
			// An edge whose u is the graph from a() is used directly, without mapping.
			if (item is Yh && (object)((Yh)item).u == (object)this.a())
			{
				edge = (Yh)item;
			}
			else
			{
				edge = this.p(item);
			}
			if (edge == null)
			{
				return null;
			}
			return layout.kI(edge);
		}
		public override Ybk.FxP Rj(Ybk layout, object item)
		{
			RL node;
			if (item is RL && (object)((RL)item).w == (object)this.a())
			{
				node = (RL)item;
			}
			else
			{
				node = this.TP(item);
			}
			if (node == null)
			{
				return null;
			}
			return layout.kI(node);
		}
		internal static string[] E<T0, T1>(T0 input, T1 pattern, int key, int seed) where T0 : class where T1 : class
		{
			string[] parts = null;
			int step = 0;
			int accumulator = 0;
			int counter = 0;
			int state = 0;
			byte[] lookup = bW.JO.pC;
			int[] offsets = YRp.FSP.pq;
			char[] codes = Yq.pk;
			while (true)
			{
				switch (state)
				{
				case 0:
					switch (((key ^ seed) - 48) ^ counter)
					{
					case 0:
						state = 4;
						break;
					default:
						state = offsets[460] - 56475;
						break;
					}
					break;
				case 1:
					counter++;
					step = 1947;
					accumulator = step * step;
					state = 9;
					break;
				case 2:
				case 4:
					parts = Regex.Split((string)(object)input, (string)(object)pattern);
					state = codes[207] - 30758;
					break;
				case 3:
					return parts;
				case 5:
				case 8:
					counter = 0;
					state = 0;
					break;
				case 6:
					parts = null;
					state = 1;
					break;
				case 7:
				case 11:
					state = 0;
					break;
				case 9:
					accumulator = step + accumulator;
					if (accumulator % 2 != 0)
					{
						state = lookup[19];
					}
					else
					{
						state = 3;
					}
					break;
				default:
					state = lookup[173];
					break;
				}
			}
		}
	}
}
