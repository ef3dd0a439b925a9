/*
 * Lowers the total edge length of a graph by working on its two segment sets in turn. yB runs k on
 * the second set (direction E), then on the first set (direction S), and keeps going while FsP.F
 * reports a smaller total. k sweeps over the start and end events of every segment and keeps the
 * open segments ordered by coordinate in a Gdq list. For each pair of open segments that are next
 * to each other and not joined by a graph edge, it adds a constraint with value 1. It then hands
 * the set to the compactor chosen by mode. FsP builds a dependency graph between segments of the
 * two sets that share a face, and applies an ordering through FsX wherever only one ordering is
 * possible.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using zaldaNia.jalsaTro.Algorithms;

namespace t
{
	internal sealed partial class FsC : FYY
	{
		internal static char[] NT;

		/// <summary>
		/// Chooses the compactor at the end of k: 0 selects FYw, 1 (the default) selects FYV, and 2
		/// selects FYu with a(true) set. Any other value runs the sweep but skips compaction.
		/// </summary>
		private int mode = 1;

		public FsC()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return mode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			mode = value;
		}

		/// <summary>
		/// Alternates phases until a phase fails to lower the total. The first pass always counts
		/// as an improvement because bestLength starts at int.MaxValue. Example: totals 100, 90, 90
		/// give three passes, and the loop stops after the third because 90 is not below 90.
		/// </summary>
		public void yB(FYQ graph, FsM firstSegments, FsM secondSegments)
		{
			FsP dependencies = new FsP(firstSegments, secondSegments);
			dependencies.a(graph);
			int bestLength = int.MaxValue;
			int nextPhase = 0;
			int phase = 1;
			int length = 0;
			bool improved = true;

			while (improved)
			{
				rw.T(this, lN.YY.YR.b<object, object>("New Iteration: ", (object) phase, 'Ȗ', 521));
				improved = false;
				// Phase 1 works on the second set along E and is followed by phase 0. Phase 0
				// works on the first set along S and is followed by phase 1.
				switch (phase)
				{
					case 1:
					{
						nextPhase = 0;
						k(graph, secondSegments, FYa.E);
						length = FsP.F(graph, firstSegments, secondSegments);
						if (length < bestLength)
						{
							improved = true;
						}
						// bestLength is overwritten even when the pass did not improve. This is
						// harmless, because such a pass also ends the loop.
						bestLength = length;
						break;
					}
					case 0:
					{
						nextPhase = 1;
						k(graph, firstSegments, FYa.S);
						length = FsP.F(graph, firstSegments, secondSegments);
						if (length < bestLength)
						{
							improved = true;
						}
						bestLength = length;
						break;
					}
				}
				phase = nextPhase;
				rw.T(this, lN.YY.YR.b<object, object>("Total Edge Length: ", (object) length, '͔', 843));
			}
		}

		/// <summary>
		/// The sweep only adds constraints between segments whose event intervals overlap. The
		/// compaction step that follows then works on those constraints.
		/// </summary>
		public void k(FYQ graph, FsM segments, FYa direction)
		{
			segments.G();
			Fw events = CreateEvents(segments.cb());
			FN cursor = events.X();
			Gdq sweepLine = new Gdq(segments);
			// Events arrive in Gdm order, so every start of a segment is handled before its end,
			// and that end removes it from the sweep line.
			while (cursor.V)
			{
				GdK current = (GdK) cursor.d;
				switch (current.b())
				{
					case 0:
					{
						Fsi segment = current.c();
						Fsi[] neighbours = sweepLine.G(segment);
						Fsi below = neighbours[0];
						Fsi above = neighbours[1];
						// Segments with equal coordinates are skipped, and so are segments joined
						// by a graph edge. A constraint is added only between distinct
						// coordinates, always from the lower neighbour to the higher one.
						if (below != null && below.k() != segment.k() && !IsConnected(graph, below, segment))
						{
							segments.D(below, segment, 1);
						}
						if (above != null && segment.k() != above.k() && !IsConnected(graph, segment, above))
						{
							segments.D(segment, above, 1);
						}
						break;
					}
					case 1:
					{
						sweepLine.N(current.c());
						break;
					}
				}
				cursor.l();
			}

			switch (mode)
			{
				case 0:
				{
					FYw compactor = new FYw();
					compactor.N(segments);
					return;
				}
				case 1:
				{
					FYV compactor = new FYV();
					compactor.G(segments);
					return;
				}
				case 2:
				{
					FYu compactor = new FYu();
					compactor.a(true);
					compactor.a(segments);
					return;
				}
			}
		}

		/// <summary>
		/// Each segment gives two events. The start event sits at the coordinate of its start
		/// neighbour i(), and the end event at the coordinate of its end neighbour d(). Both
		/// neighbours come from the other set, as linked by FsP. The list is sorted with Gdm before
		/// it is returned.
		/// </summary>
		protected Fw CreateEvents(FN segments)
		{
			Fw events = new Fw();
			while (segments.V)
			{
				Fsi segment = (Fsi) segments.d;
				GdK start = new GdK(segment.i().k(), 0, segment);
				GdK end = new GdK(segment.d().k(), 1, segment);
				events.Add(start);
				events.Add(end);
				segments.l();
			}
			events.aP(new Gdm(this));
			return events;
		}

		/// <summary>
		/// Two segments count as connected only when one's end neighbour is the other's start
		/// neighbour and an edge exists between the j() element of the first and the e() element of
		/// the second. Both directions are tried, and in any other case the result is false.
		/// </summary>
		protected static bool IsConnected(FYQ graph, Fsi first, Fsi second)
		{
			if (first.d() == second.i())
			{
				FZ edge = first.j().V(second.e());
				return edge != null;
			}
			if (second.d() == first.i())
			{
				FZ edge = second.j().V(first.e());
				return edge != null;
			}
			return false;
		}

		/// <summary>
		/// Sweep event: position is the coordinate along the sweep, kind is 0 for a start and 1 for
		/// an end, and segment is the Fsi it belongs to.
		/// </summary>
		internal sealed class GdK
		{
			public GdK(double coordinate, int eventKind, Fsi source)
			{
				segment = source;
				position = coordinate;
				kind = eventKind;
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
			public Fsi c()
			{
				return segment;
			}

			/// <summary>
			/// Any kind other than 0 or 1 yields null.
			/// </summary>
			public override string ToString()
			{
				if (kind == 0)
				{
					object[] startParts = new object[4];
					startParts[0] = "S: ";
					startParts[1] = position;
					startParts[2] = " ";
					startParts[3] = segment;
					return MV.V(startParts, 47, 31);
				}
				if (kind == 1)
				{
					object[] endParts = new object[4];
					endParts[0] = "E: ";
					endParts[1] = position;
					endParts[2] = " ";
					endParts[3] = segment;
					return MV.V(endParts, 551, 535);
				}
				return null;
			}

			private double position;
			private int kind;
			private Fsi segment;
		}

		/// <summary>
		/// Sorts events by position first. At equal positions, starts come before ends, so segments
		/// that only touch at a point are open together and can become neighbours. Remaining ties
		/// are broken by the segment's own coordinate k(). Equal position, kind and coordinate
		/// compare as 0.
		/// </summary>
		public sealed class Gdm : IComparer
		{
			public int Compare(object x, object y)
			{
				GdK first = (GdK) x;
				GdK second = (GdK) y;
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

			internal Gdm(FsC splitter)
			{
				owner = splitter;
			}

			private readonly FsC owner;
		}

		internal sealed partial class Gdq
		{
			internal FsM O;
			internal Gdq(FsM segments)
			{
				x = new Fw();
				O = segments;
			}

			/// <summary>
			/// Scans x linearly for the first cell whose segment coordinate is at least the new
			/// one, and inserts the segment before that cell. It returns the segments before and
			/// after the insertion point. Example: with coordinates 2, 5, 9 open, inserting 5 stops
			/// at the existing 5, and the neighbours are the 2 segment and the 5 segment. k then
			/// skips the 5 segment because the coordinates are equal.
			/// </summary>
			public Fsi[] G(Fsi segment)
			{
				Fsi[] neighbours = new Fsi[2];
				neighbours[0] = null;
				neighbours[1] = null;
				FV cell = x.K;
				FV previous = null;
				while (cell != null)
				{
					Fsi current = (Fsi) x.ab(cell);
					if (current.k() >= segment.k())
					{
						break;
					}
					previous = cell;
					cell = x.aU(cell);
				}
				x.I(segment, cell);
				if (previous != null)
				{
					neighbours[0] = (Fsi) x.ab(previous);
				}
				if (cell != null)
				{
					neighbours[1] = (Fsi) x.ab(cell);
				}
				return neighbours;
			}

			/// <summary>
			/// Called on an end event, after which the segment no longer takes part in neighbour
			/// lookups.
			/// </summary>
			public void N(Fsi segment)
			{
				x.Remove(segment);
			}
		}
	}

	internal sealed partial class Fsi
	{
		public Fsi(rB origin, int number, short kind)
		{
			node = origin;
			index = number;
			orientation = kind;
			cbu = new Fw();
		}

		public void b(rB element)
		{
			cbu.Add(element);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public rB l()
		{
			return dependencyNode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(rB value)
		{
			dependencyNode = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public rB f()
		{
			return node;
		}

		public int G()
		{
			return index;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public short g()
		{
			return orientation;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool b()
		{
			return orientation == 1;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool n()
		{
			return orientation == 0;
		}

		public void E(Fsi start, Fsi end)
		{
			startNeighbour = start;
			endNeighbour = end;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fsi i()
		{
			return startNeighbour;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fsi d()
		{
			return endNeighbour;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public rB e()
		{
			return (rB) cbu.b;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public rB j()
		{
			return (rB) cbu.G;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fw m()
		{
			return cbu;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int k()
		{
			return coordinate;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void c(int value)
		{
			coordinate = value;
		}

		/// <summary>
		/// Joins the elements of cbu with "-" between them, for log output.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			String separator = String.Empty;
			rN cursor = cbu.y();
			while (cursor.V)
			{
				MV.U<string, StringBuilder>(builder, separator, 119, 71);
				dZ.s<StringBuilder, object>(builder, cursor.I(), 533, 'ț');
				separator = "-";
			}

			return builder.ToString();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int a()
		{
			return lowerBound;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			lowerBound = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int h()
		{
			return upperBound;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(int value)
		{
			upperBound = value;
		}

		private rB node;
		private rB dependencyNode;
		private int index;
		private short orientation;
		private Fsi startNeighbour;
		private Fsi endNeighbour;
		private int coordinate;
		private int lowerBound;
		private int upperBound;
	}

	/// <summary>
	/// Integer matrix addressed by segment indices. Callers must size it so that every G() value is
	/// within range.
	/// </summary>
	internal sealed class FsO
	{
		public FsO(int size)
		{
			values = (int[][]) ru.V(typeof (int), size, size);
		}

		public FsO(int rows, int columns)
		{
			values = (int[][]) ru.V(typeof (int), rows, columns);
		}

		public void W(int row, int column, int value)
		{
			values[row][column] = value;
		}

		public int sf(int row, int column)
		{
			return values[row][column];
		}

		/// <summary>
		/// Looks up the cell by the two segments' G() indices. The first segment gives the row.
		/// </summary>
		public int sf(Fsi first, Fsi second)
		{
			return sf(first.G(), second.G());
		}

		private int[][] values;
	}

	/// <summary>
	/// Immutable pairing of two segments with a double weight.
	/// </summary>
	internal sealed class Fse
	{
		public Fse(Fsi first, Fsi second, double amount)
		{
			N = first;
			Q = second;
			weight = amount;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fsi b()
		{
			return N;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fsi c()
		{
			return Q;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public double a()
		{
			return weight;
		}

		protected internal Fsi N;
		protected internal Fsi Q;
		protected double weight;
	}

	/// <summary>
	/// Builds and reduces the dependency graph between segments of the two sets. The constructor
	/// links neighbours right away. G() needs a graph to be set first through a(FYQ), because
	/// InitDependencies reads its faces and nodes.
	/// </summary>
	internal sealed class FsP
	{
		public FsP(FsM firstSegments, FsM secondSegments)
		{
			firstSet = firstSegments;
			secondSet = secondSegments;
			LinkSegments();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(FYQ value)
		{
			graph = value;
		}

		/// <summary>
		/// Turns each dependency edge back into a two-element array, source segment first and
		/// target segment second, using segmentMap.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Fw c()
		{
			Fw pairs = new Fw();
			rF cursor = dependencyGraph.aD();
			while (cursor.V)
			{
				FZ edge = cursor.J;
				Fsi[] pair = new Fsi[2];
				pair[0] = GetSegment(edge.o);
				pair[1] = GetSegment(edge.X);
				pairs.Add(pair);
				cursor.l();
			}

			return pairs;
		}

		/// <summary>
		/// The order matters: nodes must exist and be mapped before InitDependencies adds edges
		/// between them, and cd() runs on both sets before the dependencies are checked against
		/// them.
		/// </summary>
		public void G()
		{
			dependencyGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			segmentMap = dependencyGraph.ah();
			CreateDependencyNodes(firstSet);
			CreateDependencyNodes(secondSet);
			rw.b(this, 3, "-->> All Pair longest path");
			firstSet.cd();
			secondSet.cd();
			rw.b(this, 3, "-->> Init Dependency Graph");
			InitDependencies();
			rw.b(this, 5, e());
		}

		protected Fsi GetSegment(rB node)
		{
			return (Fsi) segmentMap.t(node);
		}

		/// <summary>
		/// Reports whether the sets' sc queries already place the pair relative to each other's
		/// neighbours. The first set is checked against second.i() and second.d(), and the second
		/// set against first.i() and first.d(). Any one true answer is enough.
		/// </summary>
		protected bool IsOrdered(Fsi first, Fsi second)
		{
			if (firstSet.sc(first, second.i()))
			{
				return true;
			}
			if (firstSet.sc(second.d(), first))
			{
				return true;
			}
			if (secondSet.sc(second, first.i()))
			{
				return true;
			}
			return secondSet.sc(first.d(), second);
		}

		/// <summary>
		/// Collects up to four ways to order the two segments, each as an FsX in the set it belongs
		/// to. Each option (a, b) is offered only when sc(b, a) is false in that set, so orderings
		/// that contradict the set are left out.
		/// </summary>
		public rK j(Fsi first, Fsi second)
		{
			rM options = new rM(4);
			if (!firstSet.sc(second.i(), first))
			{
				options.Add(new FsX(first, second.i(), firstSet));
			}
			if (!firstSet.sc(first, second.d()))
			{
				options.Add(new FsX(second.d(), first, firstSet));
			}
			if (!secondSet.sc(first.i(), second))
			{
				options.Add(new FsX(second, first.i(), secondSet));
			}
			if (!secondSet.sc(second, first.d()))
			{
				options.Add(new FsX(first.d(), second, secondSet));
			}
			return options;
		}

		/// <summary>
		/// A pair is settled only when exactly one option remains, which is then applied. No option
		/// at all is written out as an error. Two or more options leave the pair as it is and
		/// return false.
		/// </summary>
		protected bool TrySeparate(Fsi first, Fsi second)
		{
			rK options = j(first, second);
			FsX option;
			int count = options.I;
			if (count == 1)
			{
				option = (FsX) options.r(0);
				option.V();
				return true;
			}
			if (count == 0)
			{
				TextWriter writer = Xw.x('\u0092', 250);
				object[] parts = new object[4];
				parts[0] = "ERROR: No Possibilities to separate Segments: ";
				parts[1] = first;
				parts[2] = " ";
				parts[3] = second;
				writer.WriteLine(MV.V(parts, 813, 797));
			}

			return false;
		}

		/// <summary>
		/// The matrix cell for a first-set segment and a second-set segment becomes 1 when both
		/// touch a common face. The two segments that meet at a graph node get 0 again.
		/// </summary>
		private void InitDependencies()
		{
			rN firstCursor, secondCursor;
			FsO matrix = new FsO(firstSet.f(), secondSet.f());
			rw.b(this, 3, "Init Dependency Matrix");
			Fw firstInFace = new Fw();
			Fw secondInFace = new Fw();
			bool[] secondSeen = new bool[secondSet.f()];
			bool[] firstSeen = new bool[firstSet.f()];
			FYC faces = graph.G();
			while (faces.V)
			{
				FYi face = faces.hd();
				firstInFace.Clear();
				secondInFace.Clear();
				// The seen flags are reset for each face, so a segment is listed once per face but
				// can appear again in other faces.
				for (int o = 0; o < secondSeen.Length; o++)
				{
					secondSeen[o] = false;
				}

				for (int p = 0; p < firstSeen.Length; p++)
				{
					firstSeen[p] = false;
				}

				rF edges = face.j();
				while (edges.V)
				{
					rB source = edges.J.o;
					Fsi segment = secondSet.MM(source);
					if (!secondSeen[segment.G()])
					{
						secondInFace.Add(segment);
						secondSeen[segment.G()] = true;
					}
					segment = firstSet.MM(source);
					if (!firstSeen[segment.G()])
					{
						firstInFace.Add(segment);
						firstSeen[segment.G()] = true;
					}
					edges.l();
				}

				firstCursor = firstInFace.y();
				while (firstCursor.V)
				{
					Fsi firstSegment = (Fsi) firstCursor.I();
					secondCursor = secondInFace.y();
					while (secondCursor.V)
					{
						Fsi secondSegment = (Fsi) secondCursor.I();
						matrix.W(firstSegment.G(), secondSegment.G(), 1);
					}
				}
				faces.l();
			}

			rl nodes = graph.p().aL();
			while (nodes.V)
			{
				rB node = nodes.D;
				matrix.W(firstSet.MM(node).G(), secondSet.MM(node).G(), 0);
				nodes.l();
			}

			// Clears all existing dependency edges, walking from the end backward, before the
			// matrix is turned into edges, so a repeated call starts fresh.
			rF allEdges = dependencyGraph.aD();
			allEdges.U();
			while (allEdges.V)
			{
				FZ edge = allEdges.J;
				dependencyGraph.sD(edge);
				allEdges.X();
			}

			firstCursor = firstSet.cc();
			while (firstCursor.V)
			{
				Fsi firstSegment = (Fsi) firstCursor.I();
				secondCursor = secondSet.cc();
				while (secondCursor.V)
				{
					Fsi secondSegment = (Fsi) secondCursor.I();
					if (matrix.sf(firstSegment.G(), secondSegment.G()) == 1)
					{
						dependencyGraph.Y(firstSegment.l(), secondSegment.l());
					}
				}
			}

			// Removes every dependency whose order the segment sets already fix.
			rF dependencies = dependencyGraph.aD();
			while (dependencies.V)
			{
				FZ dependency = dependencies.J;
				Fsi source = GetSegment(dependency.o);
				Fsi target = GetSegment(dependency.X);
				if (IsOrdered(source, target))
				{
					dependencyGraph.sD(dependency);
				}
				dependencies.l();
			}

			rw.b(this, 3, "Check for simple Extensions");
			// Repeats full passes, because separating one pair changes the sc answers and can
			// leave later pairs with only one option. The loop ends after a pass in which nothing
			// was separated.
			bool changed = true;
			while (changed)
			{
				changed = false;
				rF remaining = dependencyGraph.aD();
				while (remaining.V)
				{
					FZ dependency = remaining.J;
					Fsi source = GetSegment(dependency.o);
					Fsi target = GetSegment(dependency.X);
					if (TrySeparate(source, target))
					{
						changed = true;
						dependencyGraph.sD(dependency);
					}
					remaining.l();
				}
			}
		}

		/// <summary>
		/// Gives each segment a node in the dependency graph, stores it on the segment through
		/// a(rB), and records the reverse mapping in segmentMap for GetSegment.
		/// </summary>
		private void CreateDependencyNodes(FsM segments)
		{
			rN cursor = segments.cc();
			while (cursor.V)
			{
				Fsi segment = (Fsi) cursor.I();
				rB node = dependencyGraph.aK();
				segment.a(node);
				segmentMap.t(node, segment);
			}
		}

		/// <summary>
		/// Text form of c(), one "source -&gt; target" line per dependency, used in G's log output.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string e()
		{
			StringBuilder builder = new StringBuilder();
			MV.U<string, StringBuilder>(builder, "Dependencies: ", 179, 131);
			FN cursor = c().X();
			while (cursor.V)
			{
				Fsi[] pair = (Fsi[]) cursor.d;
				StringBuilder target = builder;
				object[] parts = new object[4];
				parts[0] = pair[0];
				parts[1] = " -> ";
				parts[2] = pair[1];
				parts[3] = "\n";
				MV.U<string, StringBuilder>(target, MV.V(parts, 775, 823), 909, 957);
				cursor.l();
			}

			return builder.ToString();
		}

		/// <summary>
		/// Both directions are linked, so every segment in each set gets its i() and d() neighbours
		/// from the other set.
		/// </summary>
		private void LinkSegments()
		{
			LinkNeighbours(firstSet, secondSet);
			LinkNeighbours(secondSet, firstSet);
		}

		/// <summary>
		/// Reads the node at the cursor's start and the node reached after U() on the segment's
		/// element list. Each is mapped through MM of the other set to become the start and end
		/// neighbour.
		/// </summary>
		private void LinkNeighbours(FsM segments, FsM others)
		{
			rN cursor = segments.cc();
			while (cursor.V)
			{
				Fsi segment = (Fsi) cursor.I();
				FN nodes = segment.m().X();
				rB firstNode = (rB) nodes.d;
				nodes.U();
				rB lastNode = (rB) nodes.d;
				segment.E(others.MM(firstNode), others.MM(lastNode));
			}
		}

		/// <summary>
		/// Adds target minus source coordinate for each graph edge. The first set is used when the
		/// edge has direction S, and the second set when it has E. The two tests are separate.
		/// Example: an S edge from a segment at 3 to one at 7 adds 4.
		/// </summary>
		public static int F(FYQ graph, FsM first, FsM second)
		{
			int total = 0;
			rF edges = graph.p().aD();
			while (edges.V)
			{
				FZ edge = edges.J;
				if (graph.me(edge).eg(FYa.S))
				{
					Fsi source = first.MM(edge.o);
					Fsi target = first.MM(edge.X);
					total = total + target.k() - source.k();
				}
				if (graph.me(edge).eg(FYa.E))
				{
					Fsi source = second.MM(edge.o);
					Fsi target = second.MM(edge.X);
					total = total + target.k() - source.k();
				}
				edges.l();
			}

			return total;
		}

		internal static byte[] Nu;

		protected FYQ graph;
		protected FsM firstSet;
		protected FsM secondSet;
		protected zaldaNia.jalsaTro.Algorithms.Graph dependencyGraph;
		protected rY segmentMap;
	}

	/// <summary>
	/// One ordering choice: calling V() asks the owning set to order source before target through
	/// N.
	/// </summary>
	internal sealed class FsX
	{
		public FsX(Fsi from, Fsi to, FsM owner)
		{
			source = from;
			target = to;
			segments = owner;
		}

		public void V()
		{
			segments.N(source, target);
		}

		/// <summary>
		/// True when the source segment has orientation 1.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool d()
		{
			return source.b();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fsi b()
		{
			return source;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fsi c()
		{
			return target;
		}

		public override string ToString()
		{
			return Ju.G<object, object, object>(source, " -> ", target, '͕', 'ͻ');
		}

		private Fsi source;
		private Fsi target;
		private FsM segments;
	}

	internal sealed partial class Fst
	{
		public Fst()
		{
			T = new Fw();
		}

		public Fst(Fsi segment) : this()
		{
			G(segment);
		}

		public void G(Fsi segment)
		{
			T.Add(segment);
		}

		public FN xQ()
		{
			return T.X();
		}

		/// <summary>
		/// Returns the element at the start of the group's cursor.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Fsi a()
		{
			FN cursor = xQ();
			Fsi first = (Fsi) cursor.d;
			return first;
		}

		/// <summary>
		/// Adds a constraint with the given distance for each source and target pair, so groups of
		/// n and m segments produce n × m calls to D.
		/// </summary>
		public static void j(FsM segments, Fst sources, Fst targets, int distance)
		{
			FN sourceCursor = sources.xQ();
			while (sourceCursor.V)
			{
				Fsi source = (Fsi) sourceCursor.d;
				FN targetCursor = targets.xQ();
				while (targetCursor.V)
				{
					Fsi target = (Fsi) targetCursor.d;
					segments.D(source, target, distance);
					targetCursor.l();
				}
				sourceCursor.l();
			}
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			FN cursor = xQ();
			while (cursor.V)
			{
				Fsi segment = (Fsi) cursor.d;
				MV.U<string, StringBuilder>(builder, FhF.K<string, string>(FQF.O<object>(segment, 537, 628), "  ", 'Ư', 441), 1016, 968);
				cursor.l();
			}

			return builder.ToString();
		}

		internal static bool i<T0>(T0 type, char first, char second) where T0 : Type
		{
			bool result = false;
			int square = 0;
			int counter = 0;
			char[] keys = FwQ.X;
			byte[] starts = Os.E;
			byte[] alternatives = FaN.WN;
			byte[] offsets = GF.NI;
			char[] steps = uZ.F;
			int state = 2;
			while (true)
			{
				switch (state)
				{
					case 0:
					{
						return result;
					}
					case 2:
					case 8:
					{
						counter = 0;
						state = starts[49];
						break;
					}
					case 3:
					case 10:
					{
						if (((second ^ first) - 35 ^ counter) == 0)
						{
							state = offsets[404] - 211;
						}
						else
						{
							state = alternatives[125] - 170;
						}
						break;
					}
					case 4:
					case 11:
					{
						counter++;
						square = second * second;
						square = second + square;
						state = steps[109] - 3041;
						break;
					}
					case 5:
					{
						if (square % 2 != 0)
						{
							state = 10;
						}
						else
						{
							state = keys[45] - 49969;
						}
						break;
					}
					case 6:
					{
						state = offsets[118];
						break;
					}
					case 7:
					{
						result = false;
						state = steps[141] - 22972;
						break;
					}
					case 9:
					{
						result = type.IsGenericTypeDefinition;
						state = 11;
						break;
					}
					default:
					{
						state = keys[584] - 25303;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Links two segment groups with a kind, a direction and an integer value, plus the marked and
	/// handled flags read through f() and a(). A kind of 1 prints as "KONKAVE" and any other value
	/// as "KONVEX".
	/// </summary>
	internal sealed class FsJ
	{
		public FsJ(Fst first, Fst second, int type, FYa dir, int amount)
		{
			firstGroup = first;
			secondGroup = second;
			kind = type;
			direction = dir;
			value = amount;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int e()
		{
			return kind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int type)
		{
			kind = type;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int c()
		{
			return value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public FYa d()
		{
			return direction;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fst g()
		{
			return firstGroup;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Fst b()
		{
			return secondGroup;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool f()
		{
			return marked;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(bool flag)
		{
			marked = flag;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return handled;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(bool flag)
		{
			handled = flag;
		}

		public override string ToString()
		{
			string name;
			if (kind == 1)
			{
				name = "KONKAVE";
			}
			else
			{
				name = "KONVEX";
			}
			string typeName = name;
			object[] parts = new object[4];
			parts[0] = "type=";
			parts[1] = typeName;
			parts[2] = " dir=";
			parts[3] = direction;
			return MV.V(parts, 397, 445);
		}

		private Fst firstGroup;
		private Fst secondGroup;
		private int kind;
		private FYa direction;
		private int value;
		private bool marked;
		private bool handled;
	}

	internal static class FsZ
	{
		/// <summary>
		/// Fixed string key, exposed as N.
		/// </summary>
		public static readonly string N = "y.layout.orthogonal.general.NodeSplitter.NODE_FACES";
	}

	/// <summary>
	/// Holds a graph of type FYQ in Y and an algorithms Graph in q. Both start unset.
	/// </summary>
	internal sealed class FVQ
	{
		internal FYQ Y;
		internal zaldaNia.jalsaTro.Algorithms.Graph q;

		public FVQ()
		{
		}
	}
}
