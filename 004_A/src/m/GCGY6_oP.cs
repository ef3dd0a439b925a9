/*
 * Adjusts integer values stored per dart in an eDp representation. eHp walks each face's darts,
 * splits them into runs that border the same other face, and shifts units between neighbouring
 * darts until each run's summed excess is used up. eHR takes darts flagged m out of a graph and
 * later puts them back at each node, in the direction with the lowest counted cost. eHC re-links
 * the start darts of marked edges beside a dart with a positive value and, when spacing is
 * positive, sets a length from it. eHs is a 1-based binary min-heap of eHa items, each keeping its
 * own slot in J. eHR needs a(Graph) and a(eDp) before w(), and eHC needs a(Graph) before m().
 */
namespace m
{
	using System;
	
	
	sealed class eHp
	{
		internal eDp E;
		
		internal zaldaNia.jalsaTro.Algorithms.Graph bza;
		
		/// <summary>
		/// Two passes over the graph taken from a. First, each qualifying face is cut into runs of
		/// darts and every run goes to BalanceSegment. Second, every element of bza with o == 4
		/// whose two darts E and a lie on the same face gets the value 2 written on both darts.
		/// </summary>
		public void o(eDp a, WH b)
		{
			this.E = a;
			this.bza = a.p();
			exW faces = a.Y();
			while (faces.Q)
			{
				// start is the first dart whose c.o is 6. Failing that, it is the dart with the
				// largest c.o that is neither 4 nor 6, and a later larger value still replaces it:
				// for c.o values 3, 6, 8 the 8-dart wins.
				Wv start = null;
				exT face = faces.hd();
				Wm darts = face.w();
				int countFour = 0;
				int countSix = 0;
				int dartCount = 0;
				int maxDegree = 0;
				while (darts.Q)
				{
					Wv dart = darts.M;
					if (dart.c.o == 4)
					{
						countFour++;
					}
					else if (dart.c.o == 6)
					{
						countSix++;
						if (start == null)
						{
							start = dart;
							maxDegree = 6;
						}
					}
					else if (dart.c.o > maxDegree)
					{
						start = dart;
						maxDegree = dart.c.o;
					}
					dartCount++;
					darts.L();
				}
				// Only faces with a 6, or with more than four darts and at least one 4, are split
				// into runs. Other faces keep their values.
				if ((dartCount > 4 && countFour > 0) || countSix > 0)
				{
					Wv[] segment = new Wv[dartCount];
					int length = 0;
					int angleSum = 0;
					Wm cursor = face.w();
					if (start != null)
					{
						while (cursor.M != start)
						{
							cursor.Pn();
						}
					}
					// segmentFace is seeded from the dart the cursor holds after Pc. The first
					// dart visited after Pn is therefore compared against that face, and a run can
					// continue from it.
					cursor.Pc();
					exT segmentFace = a.Y(a.IM(cursor.M));
					cursor.Pn();
					for (int t = 0; t < dartCount; t++)
					{
						Wv dart = cursor.M;
						int degree = dart.c.o;
						exT oppositeFace = a.Y(a.IM(dart));
						bool marked = b != null && b.O(dart);
						// excess is the dart's IW value minus 2, so only the values 1, 2 and 3
						// (excess -1..1) may join a run.
						int excess = a.IW(dart) - 2;
						bool irregular = excess < -1 || excess > 1;
						// A change of opposite face, a marked dart or an out-of-range value closes
						// the current run. segmentFace then restarts from this dart.
						if (oppositeFace != segmentFace || marked || irregular)
						{
							if (length > 0)
							{
								this.BalanceSegment(b, segment, length, angleSum, face, segmentFace);
							}
							length = 0;
							angleSum = 0;
							segmentFace = oppositeFace;
						}
						// A dart that is marked or irregular is never stored. The same holds for a
						// dart whose c.o is not 4 or 6 when a run is already open: the run is
						// flushed and that dart is dropped.
						if (irregular || marked || (length != 0 && degree != 4 && degree != 6))
						{
							if (length > 0)
							{
								this.BalanceSegment(b, segment, length, angleSum, face, segmentFace);
							}
							length = 0;
							angleSum = 0;
							segmentFace = oppositeFace;
						}
						else
						{
							// The first dart of a run adds nothing to angleSum. For excess values
							// 0, 1, -1, 1 the sum is 1 - 1 + 1 = 1.
							if (length > 0)
							{
								angleSum += excess;
							}
							segment[length++] = dart;
						}
						cursor.Pn();
					}
					if (length > 0)
					{
						this.BalanceSegment(b, segment, length, angleSum, face, segmentFace);
					}
				}
				faces.L();
			}
			WB edges = this.bza.VD();
			while (edges.Q)
			{
				WC edge = edges.f;
				if (edge.o == 4)
				{
					Wv firstDart = edge.E;
					Wv secondDart = edge.a;
					if (a.Y(firstDart) == a.Y(secondDart))
					{
						a.Rn(firstDart, 2);
						a.Rn(secondDart, 2);
					}
				}
				edges.L();
			}
		}
		
		/// <summary>
		/// Uses up balance by moving single units between darts of the run and their partners on
		/// otherFace. Every change to one dart is mirrored with the opposite sign on its partner,
		/// so each pair keeps its sum. All values stay within 1..3. Throws if a partner is not on
		/// otherFace, if no partner can take a change, or if balance is not zero at the end.
		/// </summary>
		void BalanceSegment(WH marked, Wv[] segment, int length, int balance, exT face, exT otherFace)
		{
			if (length <= 1)
			{
				return;
			}
			Wv first = segment[0];
			// The first dart's partner is d, or c.a when d is null. For a c.o of 6 it steps one
			// dart further when the first step does not reach otherFace.
			Wv neighbor = first.d == null ? first.c.a : first.d;
			if (this.E.Y(neighbor) != otherFace && first.c.o == 6)
			{
				neighbor = neighbor.d == null ? neighbor.c.a : neighbor.d;
			}
			if (this.E.Y(neighbor) == otherFace)
			{
				// The loops move one unit per step while both values stay in 1..3. For balance -2
				// with first = 2 and neighbor = 2, one step gives 1 and 3 and balance -1; the loop
				// then stops because first is no longer above 1.
				while (balance < 0 && this.E.IW(first) > 1 && this.E.IW(neighbor) < 3)
				{
					balance++;
					this.E.Rn(first, this.E.IW(first) - 1);
					this.E.Rn(neighbor, this.E.IW(neighbor) + 1);
				}
				while (balance > 0 && this.E.IW(neighbor) > 1 && this.E.IW(first) < 3)
				{
					balance--;
					this.E.Rn(first, this.E.IW(first) + 1);
					this.E.Rn(neighbor, this.E.IW(neighbor) - 1);
				}
			}
			Wv last = segment[length - 1];
			WC lastEdge = last.M;
			Wv lastReverse = this.E.IM(last);
			Wv inner = lastEdge.E;
			// Walks S from the last edge's E until reaching the dart on face. The same exchange as
			// above is then tried between that dart and the reverse of the last dart.
			while (this.E.Y(inner) != face)
			{
				inner = inner.S;
			}
			if (inner != last && this.E.Y(lastReverse) == otherFace)
			{
				while (balance < 0 && this.E.IW(inner) > 1 && this.E.IW(lastReverse) < 3)
				{
					balance++;
					this.E.Rn(inner, this.E.IW(inner) - 1);
					this.E.Rn(lastReverse, this.E.IW(lastReverse) + 1);
				}
				while (balance > 0 && this.E.IW(lastReverse) > 1 && this.E.IW(inner) < 3)
				{
					balance--;
					this.E.Rn(inner, this.E.IW(inner) + 1);
					this.E.Rn(lastReverse, this.E.IW(lastReverse) - 1);
				}
			}
			for (int n = 1; n < length; n++)
			{
				WC edge = segment[n].c;
				Wv dart = segment[n];
				Wv adjacent = dart.d == null ? edge.a : dart.d;
				if (this.E.Y(adjacent) != otherFace)
				{
					throw new System.InvalidOperationException("Wrong face!");
				}
				int angle = this.E.IW(dart);
				int wanted;
				// Each remaining dart targets 1 while balance is negative, and 3 while balance is
				// positive and c.o is 4. Otherwise it targets 2, and each step moves balance one
				// closer to zero.
				if (balance < 0)
				{
					balance++;
					wanted = 1;
				}
				else if (balance > 0 && edge.o == 4)
				{
					balance--;
					wanted = 3;
				}
				else
				{
					wanted = 2;
				}
				// The partner absorbs the opposite change. With angle 2, wanted 1 and a partner at
				// 2, change is -1 and the partner becomes 3. A partner result outside 1..3 is
				// retried once on the next dart, and only when c.o is 6.
				int change = wanted - angle;
				if (change != 0)
				{
					int adjacentAngle = this.E.IW(adjacent);
					if (adjacentAngle - change < 1 || adjacentAngle - change >= 4)
					{
						if (edge.o != 6)
						{
							throw new System.InvalidOperationException("Incompatible degree!");
						}
						adjacent = adjacent.d == null ? edge.a : adjacent.d;
						if (this.E.Y(adjacent) != otherFace)
						{
							throw new System.InvalidOperationException("Wrong face!");
						}
						adjacentAngle = this.E.IW(adjacent);
						if (adjacentAngle - change < 1 || adjacentAngle - change >= 4)
						{
							throw new System.InvalidOperationException("Could not assign new angle!");
						}
					}
					this.E.Rn(adjacent, adjacentAngle - change);
					this.E.Rn(dart, angle + change);
				}
			}
			if (balance != 0)
			{
				throw new System.InvalidOperationException("Could not compensate directions changes.");
			}
		}
	}
	
	
	sealed class eHR
	{
		private static readonly int UpIndex;
		
		private static readonly int RightIndex;
		
		private static readonly int DownIndex;
		
		private static readonly int LeftIndex;
		
		/// <summary>
		/// The four strings are the same four-symbol cycle, each starting at a different position.
		/// They are indexed by the four eDU indices read in the static constructor.
		/// </summary>
		private static readonly string[] Rotations;
		
		private Ws removed;
		
		private eKe graphCopy;
		
		private eDp representation;
		
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		
		static eHR()
		{
			UpIndex = eDU.J.p();
			RightIndex = eDU.bvx.p();
			DownIndex = eDU.G.p();
			LeftIndex = eDU.bvy.p();
			Rotations = new string[4];
			Rotations[UpIndex] = "^>_<";
			Rotations[RightIndex] = ">_<^";
			Rotations[DownIndex] = "_<^>";
			Rotations[LeftIndex] = "<^>_";
		}
		
		public eHR()
		{
			this.removed = new Ws();
		}
		
		/// <summary>
		/// Records every dart of b whose m flag is set in removed and passes it to PB. w later
		/// reinserts the recorded darts.
		/// </summary>
		public void a(zaldaNia.jalsaTro.Algorithms.Graph b)
		{
			Wm cursor = b.VA();
			while (cursor.Q)
			{
				if (cursor.M.m)
				{
					this.removed.K(cursor.M);
					b.PB(cursor.M);
				}
				cursor.L();
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(eDp b)
		{
			this.representation = b;
			this.graphCopy = (eKe) this.representation.o();
			this.graph = this.graphCopy.k();
		}
		
		/// <summary>
		/// Scores each of the four directions. Cost is that direction's counts[..][0] plus the next
		/// direction's counts[..][2], and weight is the sum of the two weights. Lowest cost wins,
		/// then lowest weight. Full ties keep the earlier of Up, Right, Down, Left because the
		/// comparisons are strict.
		/// </summary>
		private eDU ChooseDirection(WC b)
		{
			int[][] counts = this.representation.IS(b);
			int[] weights = this.representation.Iz(b);
			int upCost = counts[UpIndex][0] + counts[RightIndex][2];
			int upWeight = weights[UpIndex] + weights[RightIndex];
			int rightCost = counts[RightIndex][0] + counts[DownIndex][2];
			int rightWeight = weights[RightIndex] + weights[DownIndex];
			int downCost = counts[DownIndex][0] + counts[LeftIndex][2];
			int downWeight = weights[DownIndex] + weights[LeftIndex];
			int leftCost = counts[LeftIndex][0] + counts[UpIndex][2];
			int leftWeight = weights[LeftIndex] + weights[UpIndex];
			int bestCost = upCost;
			int bestWeight = upWeight;
			int best = UpIndex;
			if (rightCost < bestCost || (rightCost == bestCost && rightWeight < bestWeight))
			{
				bestCost = rightCost;
				bestWeight = rightWeight;
				best = RightIndex;
			}
			if (downCost < bestCost || (downCost == bestCost && downWeight < bestWeight))
			{
				bestCost = downCost;
				bestWeight = downWeight;
				best = DownIndex;
			}
			if (leftCost < bestCost || (leftCost == bestCost && leftWeight < bestWeight))
			{
				bestCost = leftCost;
				bestWeight = leftWeight;
				best = LeftIndex;
			}
			return eDU.w(best);
		}
		
		private void InsertDarts(WC b, eDU c, Ws d)
		{
			if (d == null || d.u == 0)
			{
				return;
			}
			// The anchor is the first dart around b with a positive IW value. Without one, the
			// first dart is linked through Mg and given value 3, with 1 on its reverse.
			Wv anchor = null;
			Wm around = b.Yg();
			while (around.Q)
			{
				if (this.representation.IW(around.M) > 0)
				{
					anchor = around.M;
					break;
				}
				around.L();
			}
			Wv previous = null;
			Wv next = null;
			if (anchor != null)
			{
				eDU anchorDirection = this.representation.Ip(anchor);
				Wm cursor = b.A(anchor);
				int steps = 0;
				// Steps around b from the anchor at most K times. It stops at the first dart whose
				// direction ComesAfter c, counted from the anchor's direction, and the new dart
				// goes between previous and the dart after it.
				while (steps < cursor.K)
				{
					Wv candidate = cursor.M;
					if (this.ComesAfter(anchorDirection, this.representation.Ip(candidate), c))
					{
						break;
					}
					previous = candidate;
					cursor.Pn();
					steps++;
				}
				cursor = b.A(previous);
				cursor.Pn();
				next = cursor.M;
			}
			Wv first = d.w();
			this.graph.Py(first);
			Wv reverse;
			if (anchor != null)
			{
				this.graphCopy.A(next, first);
				reverse = this.representation.IM(first);
				this.representation.RK(first, Rotations[c.p()]);
				this.representation.IK(first);
				this.representation.Rn(first, this.Turns(previous, first));
				this.representation.Rn(reverse, 1);
				this.representation.Rn(next, this.Turns(reverse, next));
				this.graphCopy.Y();
			}
			else
			{
				reverse = this.graphCopy.Mg(first);
				this.representation.RK(first, Rotations[c.p()]);
				this.representation.IK(first);
				this.representation.Rn(first, 3);
				this.representation.Rn(reverse, 1);
				this.graphCopy.A();
				this.graphCopy.d(((eLy) this.graphCopy).U().hd());
			}
			// The remaining darts are chained behind the reverse of the previous one. Each gets
			// value 0, its reverse 1, and the dart it follows 0.
			next = reverse;
			Wm rest = d.m();
			while (rest.Q)
			{
				Wv dart = rest.M;
				this.graph.Py(dart);
				this.graphCopy.A(next, dart);
				Wv dartReverse = this.representation.IM(dart);
				this.representation.RK(dart, Rotations[c.p()]);
				this.representation.IK(dart);
				this.representation.Rn(dart, 0);
				this.representation.Rn(dartReverse, 1);
				this.representation.Rn(next, 0);
				this.graphCopy.Y();
				next = dartReverse;
				rest.L();
			}
		}
		
		private bool ComesAfter(eDU b, eDU c, eDU d)
		{
			string rotation = "^>_<^>_<";
			int from = vR.H<string, string>(rotation, evH.i<object>(b, 404, 400), 767, 748);
			int first = eOp.G<string, string>(rotation, evH.i<object>(c, 819, 823), from, 941, 932);
			// Searching the doubled cycle from from finds each symbol within the next four
			// positions. The result is true when c lies further along than d.
			int second = rotation.IndexOf(d.ToString(), from);
			return first > second;
		}
		
		private int Turns(Wv b, Wv c)
		{
			string rotation = "^>_<^>_<";
			char from = Gf.Y<string>(this.representation.IS(b), 0, '˫', 738);
			char to = Gf.Y<string>(this.representation.IS(c), 0, 'M', 68);
			int start = eKa.g<string>(rotation, from, 'ʎ', 751);
			// end minus start counts forward steps around the cycle, from 0 to 3 when start is
			// among the first four positions.
			int end = rotation.IndexOf(to, start);
			return end - start;
		}
		
		public void w()
		{
			// Buckets the removed darts by the s index of their c. Each s must be below graph.d.
			Ws[] byNode = new Ws[this.graph.d];
			Wm cursor = this.removed.m();
			while (cursor.Q)
			{
				Wv dart = cursor.M;
				int index = dart.c.s;
				if (byNode[index] == null)
				{
					byNode[index] = new Ws();
				}
				byNode[index].Add(dart);
				cursor.L();
			}
			WB nodes = this.graph.VD();
			while (nodes.Q)
			{
				WC node = nodes.f;
				if (byNode[node.s] != null)
				{
					this.InsertDarts(node, this.ChooseDirection(node), byNode[node.s]);
				}
				nodes.L();
			}
		}
	}
	
	
	sealed class eHC
	{
		private eDp representation;
		
		private Ws startDarts;
		
		private TU helper;
		
		/// <summary>
		/// A non-positive spacing, including the initial -1, turns off the length assignment in m.
		/// </summary>
		private double spacing = - 1.0D;
		
		public eHC()
		{
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double b)
		{
			this.spacing = b;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(eDp b)
		{
			this.representation = b;
		}
		
		public void a(zaldaNia.jalsaTro.Algorithms.Graph b)
		{
			WH marked = b.Pt(Gi.h);
			this.startDarts = new Ws();
			this.helper = new TU(b);
			WB edges = b.VD();
			while (edges.Q)
			{
				WC edge = edges.f;
				if (marked != null && marked.O(edge))
				{
					// The start dart is E when R is at most 0, and the m dart otherwise.
					if (edge.R <= 0)
					{
						this.startDarts.Add(edge.E);
					}
					else
					{
						this.startDarts.Add(edge.m);
					}
					this.helper.gJ(edge);
				}
				edges.L();
			}
		}
		
		public void m()
		{
			TK graph = (TK) this.representation.p();
			eKe copy = (eKe) this.representation.o();
			double half = 0;
			Wm cursor = this.startDarts.m();
			while (cursor.Q)
			{
				Wv dart = cursor.M;
				WC edge = dart.M;
				WC node = dart.c;
				graph.Py(edge);
				Wm around = node.Yg();
				while (around.Q)
				{
					Wv other = around.M;
					eDU direction = this.representation.Ip(other);
					int angle = this.representation.IW(other);
					// Darts with non-positive values are skipped. The first dart with a positive
					// value receives the re-linked dart, and the loop then stops.
					if (angle <= 0)
					{
						around.L();
						continue;
					}
					Wv anchor = copy.MM(copy.ME(other));
					graph.Py(dart);
					copy.gL(dart, anchor, (Wv) null);
					graph.y(dart, other, (Wv) null, Wa.l, Wa.l);
					Wv reverse = copy.MM(dart);
					copy.tO(dart);
					copy.Mx(reverse);
					if (direction.ed(eDU.J))
					{
						this.representation.RK(dart, "<^");
						this.representation.Rn(other, 1);
						// The value is split so the total is kept. With angle 3, other gets 1 and
						// dart gets 2, while the reverse is set to 4.
						this.representation.Rn(dart, angle - 1);
						this.representation.Rn(reverse, 4);
						half = graph.wd(edge) * 0.5;
					}
					else if (direction.ed(eDU.G))
					{
						this.representation.RK(dart, ">_");
						this.representation.Rn(other, 1);
						this.representation.Rn(dart, angle - 1);
						this.representation.Rn(reverse, 4);
						half = graph.wd(edge) * 0.5;
					}
					else if (direction.ed(eDU.bvx))
					{
						this.representation.RK(dart, "^>");
						this.representation.Rn(other, 1);
						this.representation.Rn(dart, angle - 1);
						this.representation.Rn(reverse, 4);
						half = graph.wu(edge) * 0.5;
					}
					else if (direction.ed(eDU.bvy))
					{
						this.representation.RK(dart, "_<");
						this.representation.Rn(other, 1);
						this.representation.Rn(dart, angle - 1);
						this.representation.Rn(reverse, 4);
						half = graph.wu(edge) * 0.5;
					}
					else
					{
						throw new System.InvalidOperationException("Unknown direction!");
					}
					this.representation.IK(dart);
					break;
				}
				if (this.spacing > 0)
				{
					this.representation.IN(dart);
					Wv segment = edge.E.M.VS(node);
					// half is half of wd for J/G directions and half of wu for bvx/bvy, divided by
					// spacing. For half 10 and spacing 4 the ratio is 2.5 before evq.J and Wi.yE
					// convert it.
					int value = Wi.yE(evq.J(half / this.spacing, 'ʇ', 740));
					this.representation.RK(segment, value);
					this.representation.RK(copy.MM(segment), value);
				}
				cursor.L();
			}
		}
	}
	
	
	sealed class eHs
	{
		/// <summary>
		/// Slot 0 is a sentinel for sifting up, items live in slots 1..size, and slot size + 1 is
		/// written by FI. At most b items fit at once.
		/// </summary>
		private eHa[] heap;
		
		private int size;
		
		public eHs(int b)
		{
			this.heap = new eHa[b + 2];
			this.size = 0;
		}
		
		/// <summary>
		/// Stores b as the item's key p and its new slot in J, then sifts it up.
		/// </summary>
		public void H(int b, eHa c)
		{
			this.size++;
			c.p = b;
			c.J = this.size;
			this.q(this.size, c);
		}
		
		public void U()
		{
			for (int i = 1; i <= this.size; i++)
			{
				this.heap[i] = null;
			}
			this.size = 0;
		}
		
		public void q(int b, eHa c)
		{
			// Putting c in slot 0 ends the loop at the root without a bounds check, because slot
			// 0's key equals c's.
			this.heap[0] = c;
			int parent = b >> 1;
			eHa node = this.heap[parent];
			while (node.p > c.p)
			{
				this.heap[b] = node;
				node.J = b;
				b = parent;
				parent >>= 1;
				node = this.heap[parent];
			}
			this.heap[b] = c;
			c.J = b;
		}
		
		/// <summary>
		/// Sifts c down from slot b, choosing the smaller child each step and updating J of every
		/// moved item.
		/// </summary>
		public void FI(int b, eHa c)
		{
			int child = b << 1;
			this.heap[this.size + 1] = this.heap[this.size];
			eHa node;
			while (child <= this.size)
			{
				node = this.heap[child];
				if (child < this.size && this.heap[child + 1].p < node.p)
				{
					child = child + 1;
					node = this.heap[child];
				}
				if (c.p <= node.p)
				{
					break;
				}
				this.heap[b] = node;
				node.J = b;
				b = child;
				child <<= 1;
			}
			this.heap[b] = c;
			c.J = b;
		}
		
		/// <summary>
		/// Removes b from any slot. The last item fills b's slot and moves down if its key is
		/// larger than b's, and up otherwise.
		/// </summary>
		public void p(eHa b)
		{
			eHa last = this.heap[this.size];
			this.heap[this.size] = null;
			this.size--;
			if (b != last)
			{
				if (last.p > b.p)
				{
					this.FI(b.J, last);
				}
				else
				{
					this.q(b.J, last);
				}
			}
		}
		
		/// <summary>
		/// Only sifts up, so heap order holds only when c is not larger than the old key.
		/// </summary>
		public void FI(eHa b, int c)
		{
			b.p = c;
			this.q(b.J, b);
		}
		
		public eHa q()
		{
			// Returns the smallest-key item, or null once the heap is empty.
			return this.heap[1];
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool a()
		{
			return this.size == 0;
		}
		
		public int w()
		{
			return this.size;
		}
	}
	
	
	internal sealed class eHa
	{
		/// <summary>
		/// p is the heap key and J the item's current heap slot, both maintained by eHs.
		/// </summary>
		internal int p;
		
		internal WC C;
		
		internal int X;
		
		internal int J;
		
		internal eHa(WC a, int b)
		{
			this.C = a;
			this.X = b;
		}
	}
}
