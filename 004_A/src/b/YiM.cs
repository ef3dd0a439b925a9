/*
 * Turns two graph-wide maps into per-edge settings and layout constraints, then runs the base
 * step. Insets stored under YiW.P are chosen by each edge's direction, divided by bmm, passed
 * through YbO.Fxl.s and RO.HC, and written to the edge and to U.TT(edge). Edges that carry a
 * border node under YiW.q are grouped by that node. For each group that has preferred-distance
 * data, Y finds the corner segments and two Yix constraints are added. The grouping map is
 * released with P.kv before base.sI runs.
 */
using System;

namespace b
{
	internal sealed class YiM : Yqx
	{
		internal sealed class SegmentEnds
		{
			internal RL rightDown;
			internal RL leftDown;
			internal RL leftUp;
			internal RL rightUp;
		}

		public override void sI()
		{
			Yx insetsMap = P.yT(YiW.P);

			if (insetsMap != null)
			{
				Rq edgeCursor = P.fp();
				for (; edgeCursor.h; edgeCursor.G())
				{
					Yh edge = edgeCursor.S;

					// Edges flagged by U.yo are skipped, and so are edges that have no insets
					// entry.
					if (U.yo(edge))
						continue;

					Rn insets = RO.HA(insetsMap.j(edge));
					Yia direction = U.yu(edge);
					if (insets == null)
						continue;

					double upperInset = 0d;
					double lowerInset = 0d;
					// A direction has one index, so at most one test matches and only one inset is
					// set; the other stays 0. T matches none of the tests, so both stay 0.
					if (direction.Wx(Yia.w))
						upperInset = insets.X;
					if (direction.Wx(Yia.X))
						upperInset = insets.u;
					if (direction.Wx(Yia.G))
						lowerInset = insets.w;
					if (direction.Wx(Yia.bxv))
						lowerInset = insets.J;

					lowerInset = YbO.Fxl.s(lowerInset / bmm, '\u0324', 888);
					upperInset = YbO.Fxl.s(upperInset / bmm, '\u01D7', 395);
					// The lower and upper grid values go to both the edge and U.TT(edge), so the
					// two share the same insets.
					U.B(edge, RO.HC(lowerInset));
					U.B(U.TT(edge), RO.HC(lowerInset));
					U.S(edge, RO.HC(upperInset));
					U.S(U.TT(edge), RO.HC(upperInset));
				}
			}

			Yx preferredMap = P.yT(UR.W);
			Yx borderMap = P.yT(YiW.q);
			if (preferredMap != null && borderMap != null)
			{
				RY borderNodes = new RY();
				Rb edgesByBorder = P.fY();
				Rq cursor = P.fp();
				for (; cursor.h; cursor.G())
				{
					Yh edge = cursor.S;
					RL border = (RL)borderMap.j(edge);

					if (U.yo(edge) || border == null)
						continue;

					RU connection = (RU)edgesByBorder.j(border);
					// The first edge seen for a border creates its list and records the border
					// once in borderNodes. Borders are therefore visited in first-seen order with
					// no duplicates.
					if (connection == null)
					{
						connection = new RU(edge);
						edgesByBorder.j(border, connection);
						borderNodes.Add(border);
					}
					else
					{
						connection.Add(edge);
					}
				}

				RR borderCursor = borderNodes.H();
				for (; borderCursor.h; borderCursor.G())
				{
					RL border = borderCursor.d;
					RU connection = (RU)edgesByBorder.j(border);
					Yp prefInfo = (Yp)preferredMap.j(border);
					// Borders without a preferred-distance entry get no constraints.
					if (prefInfo == null)
						continue;

					int preferredDistanceGrid = RO.HC(YbO.Fxl.s(prefInfo.U / bmm, '\u0325', 889));
					int minimumDistanceGrid = RO.HC(YbO.Fxl.s(prefInfo.T / bmm, '\u0092', 206));

					// Both constraints run from the rightDown segment to the leftUp segment with
					// weight 1. The one with direction X carries the preferred distance and the
					// one with G the minimum.
					SegmentEnds ends = Y(connection);
					U.a(new Yix(ends.rightDown, ends.leftUp, preferredDistanceGrid, 1, Yia.X));
					U.a(new Yix(ends.rightDown, ends.leftUp, minimumDistanceGrid, 1, Yia.G));
				}

				P.kv(edgesByBorder);
			}

			base.sI();
		}

		/// <summary>
		/// Builds a code string attr for each edge's source node with jO.G, from the directions of
		/// the node's yI() edges. It then maps that code to a corner, and a code and its reverse
		/// ("&gt;^" and "^&gt;") give the same corner. Unmatched codes are ignored, a later node
		/// overwrites an earlier one at the same corner, and corners never matched stay null.
		/// </summary>
		private SegmentEnds Y(RU connection)
		{
			SegmentEnds ends = new SegmentEnds();
			Rq connectionCursor = connection.A();
			while (connectionCursor.h)
			{
				Yh nodeSegment = connectionCursor.S;
				RL segment = nodeSegment.R;

				string attr = String.Empty;
				Rq attrCursor = segment.yI();
				while (attrCursor.h)
				{
					Yh attribute = attrCursor.S;
					Yia atom = U.yu(attribute);

					attr = jO.G<object, object>(attr, atom, 'E', 68);

					attrCursor.G();
				}

				if (sM.Tn.a<string, string>(attr, ">^", 313, '\u0128'))
					ends.rightUp = segment;
				else if (sM.Tn.a<string, string>(attr, ">_", 205, '\u00DC'))
					ends.rightDown = segment;
				else if (sM.Tn.a<string, string>(attr, "<^", 512, '\u0211'))
					ends.leftUp = segment;
				else if (attr.Equals("<_"))
					ends.leftDown = segment;
				else if (attr.Equals("^>"))
					ends.rightUp = segment;
				else if (sM.Tn.a<string, string>(attr, "^<", 529, '\u0200'))
					ends.leftUp = segment;
				else if (sM.Tn.a<string, string>(attr, "_>", 245, '\u00E4'))
					ends.rightDown = segment;
				else if (sM.Tn.a<string, string>(attr, "_<", 454, '\u01D7'))
					ends.leftDown = segment;

				connectionCursor.G();
			}

			return ends;
		}
	}
}
