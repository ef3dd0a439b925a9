/*
 * Alternately builds the two constraint graphs of a planarization and stops once the total edge
 * length measured by nMp.A no longer shrinks. Each build rebuilds the graph's edges, then sweeps
 * the segment endpoints in position order. A start event inserts the segment into a sweep line
 * kept sorted by k() and links it to its neighbours with a minimum distance of 1, and an end event
 * removes it. A generator chosen by constraintGeneration then processes the graph.
 */
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	/// <summary> Constructs the constraint graph by computing a local minimum spanning tree
	/// 
	/// </summary>
	internal sealed partial class nOz : nsQ
	{
		/// <summary>
		/// Picks the generator run at the end of P: 0 runs nsw, 1 runs nsg and 2 runs nsX; any
		/// other value runs none.
		/// </summary>
		private int constraintGeneration = 1;

		/// <summary> Initializes a new instance of the class.
		/// </summary>
		public nOz()
		{
		}

		/// <summary> Gets the constraint generation option.
		/// 
		/// </summary>
		/// <returns> the constraint generation option.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return constraintGeneration;
		}

		/// <summary> Sets the constraint generation option.
		/// 
		/// </summary>
		/// <param name="option">the constraint generation option.
		/// </param>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(int option)
		{
			constraintGeneration = option;
		}

		/// <summary> main
		/// 
		/// </summary>
		public void DB(nsC planarization, nOK first, nOK second)
		{
			nMp init = new nMp(first, second);
			init.a(planarization);
			// lastLength starts at int.MaxValue, so the first pass always counts as an
			// improvement.
			int lastLength = int.MaxValue, next = 0, current = 1, length = 0;
			bool improved = true;
			while (improved)
			{
				DQ.a(this, nMK.R<object, object>("New Iteration: ", (object) current, 289, 311));
				// The loop ends after the first pass that is not strictly shorter than the pass
				// before; lengths of 120, 100 and 100 stop it after the third pass.
				improved = false;
				switch (current)
				{
					case 1:
						next = 0;
						P(planarization, second, nsy.u);
						length = nMp.A(planarization, first, second);
						if (length < lastLength)
						{
							improved = true;
						}
						lastLength = length;
						break;
					case 0:
						next = 1;
						P(planarization, first, nsy.O);
						length = nMp.A(planarization, first, second);
						if (length < lastLength)
						{
							improved = true;
						}
						lastLength = length;
						break;
				}
				current = next;
				DQ.a(this, nMK.R<object, object>("Total Edge Length: ", (object) length, 182, 160));
			}
		}

		/// <summary>  creation of the constraint graph
		/// </summary>
		public void P(nsC planarization, nOK constraintGraph, nsy direction)
		{
			// Rebuilding from the planarization also leaves matrix mode, so the sweep's additions
			// go through the list-mode setter.
			constraintGraph.G();
			nH queue = a(constraintGraph.v());
			ng cursor = queue.K();
			nOz.Ahp sweepLine = new nOz.Ahp(constraintGraph);
			while (cursor.r)
			{
				nOz.AhX element = (nOz.AhX) cursor.t;
				switch (element.b())
				{
					case 0:
					{
						nMf segment = element.c();
						nMf[] neighbours = sweepLine.F(segment);
						nMf lower = neighbours[0];
						nMf upper = neighbours[1];
						if (lower != null && lower.k() != segment.k() && !I(planarization, lower, segment))
						{
							constraintGraph.Y(lower, segment, 1);
						}
						if (upper != null && segment.k() != upper.k() && !I(planarization, segment, upper))
						{
							constraintGraph.Y(segment, upper, 1);
						}
						break;
					}
					case 1:
						sweepLine.Y(element.c());
						break;
				}
				cursor.e();
			}
			switch (constraintGeneration)
			{
				case 0:
				{
					nsw generator = new nsw();
					generator.m(constraintGraph);
					return;
				}
				case 1:
				{
					nsg generator = new nsg();
					generator.Y(constraintGraph);
					return;
				}
				case 2:
				{
					nsX generator = new nsX();
					generator.a(true);
					generator.a(constraintGraph);
					return;
				}
			}
		}

		/// <summary> Initialize the priority queue with the global Points of the  Segments 
		/// 
		/// </summary>
		/// <param name="segments">
		/// </param>
		/// <returns> the PriorityQueue with the endpoints of the given segments
		/// </returns>
		protected nH a(ng segments)
		{
			nH queue = new nH();
			while (true)
			{
				if (!segments.r)
				{
					break;
				}
				nMf segment = (nMf) segments.t;
				// Kind 0 marks a start event at i().k() and kind 1 an end event at d().k().
				nOz.AhX start = new nOz.AhX(segment.i().k(), 0, segment);
				nOz.AhX end = new nOz.AhX(segment.d().k(), 1, segment);
				queue.Add(start);
				queue.Add(end);
				segments.e();
			}
			queue.S(new nOz.AhS(this));
			return queue;
		}

		/// <summary>
		/// Returns true when one segment's d() is the other's i() and the first one's j() has an
		/// edge to the second one's e(); otherwise false.
		/// </summary>
		protected static bool I(nsC planarization, nMf first, nMf second)
		{
			if ((object) first.d() == (object) second.i())
			{
				Dp edge = first.j().o(second.e());
				return !(edge == null);
			}
			if ((object) second.d() == (object) first.i())
			{
				Dp edge = second.j().o(first.e());
				return !(edge == null);
			}
			return false;
		}

		internal static IEnumerator q<T0>(T0 nodes, int seed, char key) where T0 : System.Xml.XmlNodeList
		{
			object result = null;
			int counter = 0;
			byte[] startTable = yO.B;
			char[] checkTable = wy.rg;
			byte[] afterTable = nni.AYc.Z;
			byte[] oddTable = wT.rc;
			char[] skipTable = Ma.nd;
			int state = startTable[36];
			while (true)
			{
				switch (state)
				{
					case 0:
					case 2:
						counter++;
						state = (key * key + key) % 2 == 0 ? 6 : oddTable[218] * 4;
						break;
					case 1:
						state = 10;
						break;
					case 3:
					case 11:
						result = nodes.GetEnumerator();
						state = afterTable[77] - 188;
						break;
					case 4:
						state = skipTable[416] - 25206;
						break;
					case 5:
						result = null;
						state = 0;
						break;
					case 6:
					case 7:
						return result as IEnumerator;
					case 8:
						counter = 0;
						state = startTable[36];
						break;
					case 10:
						state = ((key ^ seed) - 51 ^ counter) == 0 ? checkTable[8] - 41786 : 5;
						break;
					default:
						state = 8;
						break;
				}
			}
		}

		/// <summary> Element of the priority queue
		/// 
		/// </summary>
		internal sealed class AhX
		{
			private double position;
			private int kind;
			private nMf segment;
			public AhX(double position, int kind, nMf segment)
			{
				this.segment = segment;
				this.position = position;
				this.kind = kind;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public double a()
			{
				return position;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public int b()
			{
				return kind;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public nMf c()
			{
				return segment;
			}
			public override string ToString()
			{
				if (kind == 0)
				{
					object[] start = new object[4];
					start[0] = "S: ";
					start[1] = position;
					start[2] = " ";
					start[3] = segment;
					return nfM.b(start, 'ɛ', 621);
				}
				if (kind == 1)
				{
					object[] end = new object[4];
					end[0] = "E: ";
					end[1] = position;
					end[2] = " ";
					end[3] = segment;
					return nfM.b(end, 'Η', 929);
				}
				return null;
			}
		}

		/// <summary> the Comparator that compare the given Pair according their position
		/// 
		/// </summary>
		public sealed class AhS : System.Collections.IComparer
		{
			private readonly nOz owner;
			public int Compare(object b, object c)
			{
				nOz.AhX first = (nOz.AhX) b;
				nOz.AhX second = (nOz.AhX) c;
				// Events sort by position, then a start before an end at the same position, then
				// by segment k(). A segment starting where another ends is therefore inserted
				// while the other is still on the sweep line.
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
				if (first.c().k() > second.c().k())
				{
					return 1;
				}
				return 0;
			}
			internal AhS(nOz owner)
			{
				this.owner = owner;
			}
		}

		/// <summary> the class that represent a single Pair of a segment of the Plane
		/// 
		/// </summary>
		internal sealed partial class Ahp
		{
			internal nOK d;
			internal Ahp(nOK graph)
			{
				this.l = new nH();
				d = graph;
			}
			public nMf[] F(nMf segment)
			{
				nMf[] neighbours = new nMf[2];
				neighbours[0] = null;
				neighbours[1] = null;
				// Walks to the first segment whose k() is not below the new one and inserts before
				// it, so a tie places the new segment below the equal one. The returned pair holds
				// the lower and upper neighbours, either of which may be null.
				nC cell = this.l.E;
				nC previous = null;
				while (cell != null)
				{
					nMf current = (nMf) this.l.v(cell);
					if (current.k() >= segment.k())
					{
						break;
					}
					previous = cell;
					cell = this.l.c(cell);
				}
				this.l.E((object) segment, cell);
				if (previous != null)
				{
					neighbours[0] = (nMf) this.l.v(previous);
				}
				if (cell != null)
				{
					neighbours[1] = (nMf) this.l.v(cell);
				}
				return neighbours;
			}

			public void Y(nMf segment)
			{
				// Takes a segment off the sweep line when its end event is reached.
				this.l.Remove((object) segment);
			}
		}
	}
}
