/*
 * Runs the chained o first, then returns early when Jg.R(graph) is true or no FAx.d provider
 * exists. Otherwise it maps every node that is not a marked group to its nearest marked ancestor.
 * For each marked group it passes the group's box minus its insets to Md.f, and it hides the nodes
 * not marked under FAh.e during that call.
 */
using System;
using l;

namespace l
{
	/// <summary>
	/// Data provider step that arranges the nodes of each fixed group node inside the bounds of that group node.
	/// </summary>
	/// <seealso cref="F:l.FAx.d" />
	internal sealed class FAp : Yb
	{
		public override bool xV(uM graph)
		{
			return true;
		}

		public override void xn(uM graph)
		{
			// The chained o runs first when set, before any of the provider lookups below.
			if (o != null)
			{
				o.xn(graph);
			}
			Fs insets = graph.xB(Av.H);
			Fs fixedGroups = graph.xB(FAx.d);
			bool grouped = !Jg.R(graph);
			if (!grouped)
			{
				return;
			}
			if (fixedGroups == null)
			{
				return;
			}
			// Insets of 5 on each side apply when no Av.H provider exists or when ui.ws yields
			// null for a group.
			uv defaultInsets = new uv(5, 5, 5, 5);
			Jg grouping = new Jg(graph);
			uc groupMap = graph.OK();
			YA seen = new YA();
			uu groups = new uu();
			uY nodes = graph.OF();
			while (nodes.l)
			{
				uA node = nodes.t;
				// Marked nodes accepted by grouping.i are collected once each via seen. Every
				// other node is mapped to the first ancestor reached by walking grouping.s that is
				// either marked or equal to grouping.x.
				if (grouping.i(node) && fixedGroups.r(node))
				{
					if (seen.Add(node))
					{
						groups.Add(node);
					}
				}
				else
				{
					uA parent = grouping.s(node);
					while (parent != grouping.x && !fixedGroups.r(parent))
					{
						parent = grouping.s(parent);
					}
					groupMap.S(node, parent);
				}
				nodes.D();
			}
			Jl partition = new Jl(graph, groupMap);
			uY groupCursor = groups.v();
			while (groupCursor.l)
			{
				uA group = groupCursor.t;
				partition.R(group);
				uv groupInsets = defaultInsets;
				if (insets != null)
				{
					uv provided = ui.ws(insets.U(group));
					if (provided != null)
					{
						groupInsets = provided;
					}
				}
				// The group's box minus its insets: with graph.m at 10, graph.w at 100 and the
				// default insets, x is 15 and width is 100 - 5 - 5 = 90.
				double x = graph.m(group) + groupInsets.o;
				double y = graph.v(group) + groupInsets.h;
				double width = graph.w(group) - groupInsets.o - groupInsets.E;
				double height = graph.i(group) - groupInsets.h - groupInsets.a;
				Yh hider = new Yh(graph);
				// When an FAh.e provider exists, every node it does not mark is hidden for the
				// Md.f call and restored by hider.s() afterwards.
				Fs keep = graph.xB(FAh.e);
				if (keep != null)
				{
					uY all = graph.OF();
					while (all.l)
					{
						uA candidate = all.t;
						if (!keep.r(candidate))
						{
							hider.Yx(candidate);
						}
						all.D();
					}
				}
				Md.f(graph, x, y, width, height);
				if (keep != null)
				{
					hider.s();
				}
				groupCursor.D();
			}
			partition.m();
			graph.ww(groupMap);
			grouping.b();
		}

		internal static string[] l<T0, T1>(T1 text, T0 separator, short check, int mask) where T0 : class where T1 : class
		{
			object result = null;
			int seed = 0;
			int round = 0;
			int offset = 0;
			char[] keys = MO.TOV.Wb;
			byte[] data = vJ.EZ.EF.YW;
			char[] chars = FOh.Q;
			int state = 9;
			while (true)
			{
				switch (state)
				{
					case 9:
						round = 0;
						state = keys[187] - 32852;
						break;
					case 1:
						result = System.Text.RegularExpressions.Regex.Split((string)(object)text, (string)(object)separator);
						state = 4;
						break;
					case 2:
						state = (((mask ^ check) - 120) ^ round) == 0 ? 1 : data[20] - 236;
						break;
					case 7:
						result = null;
						state = 4;
						break;
					case 0:
					case 3:
					case 4:
					case 10:
						if (state == 3 || state == 4)
						{
							round++;
						}
						if (state != 0)
						{
							seed = 508;
						}
						offset = 109;
						int limit = 127;
						int quarter = seed / 4;
						int shift = offset;
						FYY.WC[82] = (byte)((FYY.WC[82] | mask) & 42);
						state = limit < quarter - shift ? 2 : 6;
						break;
					case 6:
						return (string[])result;
					case 8:
						state = chars[157] - 61423;
						break;
					default:
						state = 9;
						break;
				}
			}
		}
	}
}
