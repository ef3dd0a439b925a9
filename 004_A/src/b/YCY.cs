/*
 * Orders segments by sweeping across the positions of the other segment set, adds distance-1
 * constraints between neighbouring segments, and then compacts them. ba alternates H between the
 * second set (Yia.G) and the first set (Yia.X). After each pass it measures the total edge length
 * with YCU.Y and stops once a pass fails to lower it. Each H pass turns every segment into a start
 * event and an end event at the positions of its start and end segments, then sorts them with FeV.
 * It keeps the open segments in a FeW ordered by position and calls bv between each newly opened
 * segment and its neighbours.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace b
{
	internal sealed partial class YCY : YiE
	{
		
		sealed internal class Fek
		{
			private double coordinate;
			/// <summary>
			/// 0 marks a start event and 1 an end event, as a(Yk) builds them; ToString returns
			/// null for any other kind.
			/// </summary>
			private int kind;
			private YCR segment;

			public Fek(double coordinate, int kind, YCR segment)
			{
				this.segment = segment;
				this.coordinate = coordinate;
				this.kind = kind;
			}
			
			public double a()
			{
				return coordinate;
			}
			
			public int b()
			{
				return kind;
			}
			
			public YCR c()
			{
				return segment;
			}
			
			override public string ToString()
			{
				if (kind == 0)
				{
					return "S: " + coordinate + " " + segment;
				}
				else
				{
					if (kind == 1)
					{
						return "E: " + coordinate + " " + segment;
					}
				}
				return null;
			}
		}
		
		sealed public class FeV : IComparer
		{
			private readonly YCY owner;

			/// <summary>
			/// Orders by coordinate, then puts starts before ends at the same coordinate, then
			/// orders by segment position. So a segment starting at 4 is inserted while a segment
			/// ending at 4 is still open, and the two can become neighbours.
			/// </summary>
			public int Compare(object x, object y)
			{
				YCY.Fek first = (YCY.Fek) x;
				YCY.Fek second = (YCY.Fek) y;
				if (first.a() < second.a())
				{
					return -1;
				}
				
				if (first.a() > second.a())
				{
					return 1;
				}
				
				if (first.b() == 1 && second.b() == 0)
				{
					return 1;
				}
				
				if (first.b() == 0 && second.b() == 1)
				{
					return -1;
				}
				
				if (first.c().k() < second.c().k())
				{
					return -1;
				}
				
				if (first.c().k() <= second.c().k())
				{
					return 0;
				}
				else
				{
					return 1;
				}
			}
			
			internal FeV(YCY owner)
			{
				this.owner = owner;
			}
		}
		
		internal sealed partial class FeW
		{
			/// <summary>
			/// Inserts segment before the first open segment whose position is at least its own.
			/// Returns the open segments just below and just above it, with null at either end of
			/// the list.
			/// </summary>
			public YCR[] H(YCR segment)
			{
				YCR[] neighbours = new YCR[]{null, null};
				Yi cell = cag.U;
				Yi previous = null;
				while (cell != null)
				{
					YCR current = ((YCR) cag.tH(cell));
					if (current.k() >= segment.k())
					{
						break;
					}
					previous = cell;
					cell = cag.Q(cell);
				}
				cag.O(segment, cell);
				if (previous != null)
				{
					neighbours[0] = ((YCR) cag.tH(previous));
				}
				if (cell != null)
				{
					neighbours[1] = ((YCR) cag.tH(cell));
				}
				return neighbours;
			}
			
			public void Y(YCR segment)
			{
				cag.Remove(segment);
			}
			
			internal FeW(YCq segments)
			{
				cag = new Yf();
				P = segments;
			}
			
			internal YCq P;
		}
		
		/// <summary>
		/// Selects the compactor run after each sweep: 0 runs YiV, 1 runs Yis and 2 runs Yip; any
		/// other value skips compaction.
		/// </summary>
		private int mode = 1;
		
		public int a()
		{
			return mode;
		}

		public void a(int value)
		{
			mode = value;
		}

		public YCY()
		{}
		
		public void ba(Yin graph, YCq firstSegments, YCq secondSegments)
		{
			YCU dependencies = new YCU(firstSegments, secondSegments);
			dependencies.a(graph);
			int bestLength = System.Int32.MaxValue;
			int nextPhase = 0;
			// Starts with the second set, and every pass switches to the other set.
			int phase = 1;
			int length = 0;
			bool improved = true;
			while (improved)
			{
				Rf.K(this, "New Iteration: " + phase);
				improved = false;
				switch (phase)
				{
					case 0:
					{
						nextPhase = 1;
						H(graph, firstSegments, Yia.X);
						length = YCU.Y(graph, firstSegments, secondSegments);
						if (length < bestLength)
						{
							improved = true;
						}
						// Always takes the latest length, so a pass counts as improved only when
						// it beats the pass just before; lengths 10, 8, 8 give three passes and
						// then stop.
						bestLength = length;
						break;
					}
					
					case 1:
					{
						nextPhase = 0;
						H(graph, secondSegments, Yia.G);
						length = YCU.Y(graph, firstSegments, secondSegments);
						if (length < bestLength)
						{
							improved = true;
						}
						bestLength = length;
						break;
					}
				}
				phase = nextPhase;
				Rf.K(this, "Total Edge Length: " + length);
			}
		}
		
		public void H(Yin graph, YCq segments, Yia direction)
		{
			segments.t();
			Yf events = a(segments.YY());
			Yk cursor = events.v();
			YCY.Fek current;
			YCY.FeW sweepLine = new YCY.FeW(segments);
			while (cursor.h)
			{
				current = ((YCY.Fek) cursor.U);
				int kind = current.b();
				switch (kind)
				{
					case 0:
					{
						YCR segment = current.c();
						YCR[] neighbours = sweepLine.H(segment);
						YCR lower = neighbours[0];
						YCR upper = neighbours[1];
						// Neighbours at the same position, or neighbours that i() finds joined
						// directly by an edge, get no constraint.
						if (lower != null && lower.k() != segment.k() && !i(graph, lower, segment))
						{
							segments.bv(lower, segment, 1);
						}
						if (upper != null && segment.k() != upper.k() && !i(graph, segment, upper))
						{
							segments.bv(segment, upper, 1);
						}
						break;
					}
					
					case 1:
					{
						sweepLine.Y(current.c());
						break;
					}
				}
				cursor.G();
			}
			switch (mode)
			{
				case 0:
				{
					YiV compactor = new YiV();
					compactor.Wx(segments);
					return;
				}
				
				case 1:
				{
					Yis simpleCompactor = new Yis();
					simpleCompactor.H(segments);
					return;
				}
				
				case 2:
				{
					Yip otherCompactor = new Yip();
					otherCompactor.a(true);
					otherCompactor.a(segments);
					return;
				}
				
				default:
				{
					return;
				}
			}
		}
		
		/// <summary>
		/// Each segment becomes open over the positions of its start and end segments, for example
		/// from 2 to 5.
		/// </summary>
		protected Yf a(Yk segments)
		{
			Yf events = new Yf();
			
			while (segments.h)
			{
				YCR segment = ((YCR) segments.U);
				YCY.Fek startEvent = new YCY.Fek(segment.i().k(), 0, segment);
				YCY.Fek endEvent = new YCY.Fek(segment.d().k(), 1, segment);
				events.Add(startEvent);
				events.Add(endEvent);
				segments.G();
			}
			events.ts(new YCY.FeV(this));
			return events;
		}
		
		/// <summary>
		/// True when one segment's end segment is the other's start segment and t finds an edge
		/// from the earlier segment's j() member to the later segment's e() member.
		/// </summary>
		protected static bool i(Yin graph, YCR first, YCR second)
		{
			if (first.d() == second.i())
			{
				Yh edge = first.j().t(second.e());
				return !(edge == null);
			}
			else
			{
				if (second.d() == first.i())
				{
					Yh edge = second.j().t(first.e());
					return !(edge == null);
				}
			}
			return false;
		}
	}
}
