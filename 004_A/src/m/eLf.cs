/*
 * Computes how a set of segments is laid out by sweeping a line across them. The events are the
 * segment endpoints and the crossings found along the way, kept in an ordered queue. A status list
 * keeps the segments that cross the sweep line in their order. H drives the sweep. t runs H while
 * building a graph with a node per event point and an edge per piece of segment between two
 * events, and Y instead sets up reporting of segment pairs that meet at an event to a callback.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	/// <summary>
	/// Sweep line over a set of segments that finds the points where segments
	/// start, end or cross each other.
	/// </summary>
	sealed class eLf
	{
        public eLf()
		{}

		/// <summary>
		/// Callback that receives each event node as it leaves the queue, before the status is
		/// updated.
		/// </summary>
		public interface RcO
		{
			void y(RcN nd);
		}

		RcO process;

		/// <summary>
		/// Sets the event callback; null turns it off.
		/// </summary>
		public void a(RcO b)
		{
			process = b;
		}

		public interface RcM
		{
			void y(object n, object nm);
		}
		RcM processEdge;
		Graph g;
		WR nodeInfos;
		WO edgeInfos;
		/// <summary>
		/// 0 means H builds the graph for t, 1 means H reports segment pairs through processEdge; H
		/// checks it at every event.
		/// </summary>
		int method;
		eLC that;


		/// <summary>
		/// Only sets up pair reporting: k and ed are not used here and no sweep starts, so H must
		/// be called afterwards.
		/// </summary>
		public void Y(eLC k, WG ed, RcM rcm)
		{
			processEdge = rcm;
			g = null;
			nodeInfos = null;
			edgeInfos = null;
			method = 1;
		}


		/// <summary>
		/// During the sweep every graph edge maps to its Rcp; the loop below replaces that with the
		/// input segment the Rcp came from.
		/// </summary>
		public void t(eLC k, WG ed, Graph g, WR nodeInfos,
			WO edInfos)
		{
			this.g = g;
			g.VE();
			this.nodeInfos = nodeInfos;
			this.edgeInfos = edInfos;
			method = 0;
			H(k, ed);

			// restore the original segments of the edges:
			Wm eit = g.VA();
			while(eit.Q)
			{
				Wv e = eit.M;
				Rcp ev = (Rcp) edInfos.U(e);
				edInfos.U(e, ev.u);
				eit.L();
			}
		}


		/// <summary>
		/// Each pass pops the smallest event by k's order and finds the segments through it and its
		/// neighbours. It then removes segments ending there, reverses those passing through and
		/// inserts those starting there. Finally it tests the two pairs that became adjacent for a
		/// later crossing.
		/// </summary>
		public void H(eLC k, WG ed)
		{
			that = k;
			eLU W = new eLU(k.at());
			SweepStatus ns = new SweepStatus(this);

			InitEvents(ed, W, ns);

			Rcp[] neighbours = new Rcp[2];
			Wz segments = new Wz();
			WC v = null;

			for(; ! W.get_Empty();)
			{
				object key = W.RM();
				RcN ni = (RcN) W.Pz(key);
				eLs point = ni.B;
				W.gO(key);

				if(process != null)
				{
					process.y(ni);
				}

				ns.Find(point, segments, neighbours);

				if(method == 0)
				{
					// Each segment through the point gets an edge from the node where it was last
					// reached to this new node, and then continues from here.
					v = g.w();
					nodeInfos.U(v, point);
					for(int i = 0; i < segments.get_Count(); i++)
					{
						Rcp u = (Rcp) segments.I(i);
						Wv edge = g.y(v, v.E, u.w, (Wv) null, Wa.l, Wa.l);
						edgeInfos.U(edge, u);
						u.w = v;
					}
				}

				for(int i = 0; i < ni.V.get_Count(); i++)
				{
					Rcp u = (Rcp) ni.V.I(i);
					ns.Remove(u);
				}

				// Runs after the removals and before the insertions, so segments that end or start
				// here are not part of the reversed run.
				ns.Reverse(point);

				for(int i = 0; i < ni.u.get_Count(); i++)
				{
					Rcp u = (Rcp) ni.u.I(i);
					// v stays null in mode 1, so w only holds a node when the graph is built.
					u.w = v;
					ns.Insert(point, u);
				}

				if(method == 1)
				{
					segments.g((WG) ni.u);
					// Both loops cover the whole list, so n segments give n*n calls, including
					// each segment paired with itself and every pair in both orders.
					for(int i = 0; i < segments.get_Count(); i++)
					{
						object first = segments.I(i);
						for(int j = 0; j < segments.get_Count(); j++)
						{
							object second = segments.I(j);
							processEdge.y(first, second);
						}
					}
				}

				// neighbours[0] is the last cell on the positive side of the point and
				// neighbours[1] the first on the negative side. After the reorder, only the
				// segments now next to them can form new crossings.
				Rcp next = ns.Next(neighbours[0]);
				AddIntersection(point, W, neighbours[0], next);
				Rcp previous = ns.Previous(neighbours[1]);
				AddIntersection(point, W, previous, neighbours[1]);
			}
		}

		/// <summary>
		/// Orients each segment so its source comes first in the event order, and merges equal
		/// endpoints into one event node. It doubles bound until bound is strictly above every
		/// absolute coordinate; for example, a largest coordinate of 4 gives 1, 2, 4, 8, so bound
		/// ends at 8.
		/// </summary>
		private void InitEvents(WG segments, eLU queue, SweepStatus status)
		{
			int index = 0;
			IComparer order = that.at();
			double bound = 1d;
			Wq it = segments.g();
			while(it.s)
			{
				eLa segment = (eLa) it.y();
				eLs source = segment.d();
				eLs target = segment.b();
				if(order.Compare(source, target) > 0)
				{
					eLs tmp = target;
					target = source;
					source = tmp;
				}

				double x1 = Math.Abs(that.Qg(source));
				double y1 = Math.Abs(that.Qh(source));
				double x2 = Math.Abs(that.Qg(target));
				double y2 = Math.Abs(that.Qh(target));
				while(x1 >= bound || y1 >= bound || x2 >= bound || y2 >= bound)
				{
					bound *= 2d;
				}

				RcN start = (RcN) queue.Pz(source);
				if(start == null)
				{
					start = new RcN(source);
					queue.V(source, start);
				}
				RcN end = (RcN) queue.Pz(target);
				if(end == null)
				{
					end = new RcN(target);
					queue.V(target, end);
				}

				// Segments for which vH.l holds on their endpoints still get event nodes but no
				// Rcp, so they never enter the status.
				if(!vH.l<object, object>(source, target, 554, 'ɐ'))
				{
					Rcp r = new Rcp(this, source, target, segment, index++);
					start.u.Add(r);
					end.V.Add(r);
				}
			}

			// two bounding segments above and below all others
			eLs topLeft = that.dM(-bound, bound);
			eLs topRight = that.dM(bound, bound);
			eLs bottomLeft = that.dM(-bound, -bound);
			eLs bottomRight = that.dM(bound, -bound);
			eLa topLine = that.dV(topLeft, topRight);
			eLa bottomLine = that.dV(bottomLeft, bottomRight);
			Rcp top = new Rcp(this, topLeft, topRight, topLine, index++);
			Rcp bottom = new Rcp(this, bottomLeft, bottomRight, bottomLine, index++);
			status.Insert(topLeft, top);
			status.Insert(bottomLeft, bottom);
		}

		/// <summary>
		/// Queues the crossing of a and b only if it comes strictly after the current event, lies
		/// before the end of at least one segment in each chain, and is not already queued. A
		/// crossing at the target of every segment in a's chain is dropped, since no segment there
		/// continues past it.
		/// </summary>
		private void AddIntersection(object point, eLU queue, Rcp a, Rcp b)
		{
			eLs pt = a.V.Z(b.V);
			if(pt == null)
			{
				return;
			}
			if(that.at().Compare(point, pt) >= 0)
			{
				return;
			}

			bool aContinues = false;
			do
			{
				if(that.at().Compare(pt, a.v) < 0)
				{
					aContinues = true;
				}
				// a is reused to walk the chain of segments that share its status cell, through J.
				a = a.J;
			} while(a != null && !aContinues);

			bool bContinues = false;
			do
			{
				if(that.at().Compare(pt, b.v) < 0)
				{
					bContinues = true;
				}
				b = b.J;
			} while(b != null && !bContinues);

			if(aContinues && bContinues && !queue.Px(pt))
			{
				RcN ni = new RcN(pt);
				queue.V(pt, ni);
			}
		}

		/// <summary>
		/// Returns the service from context; key and salt are not used.
		/// </summary>
		internal static object u<T0, T1>(T0 context, T1 type, char key, short salt) where T0 : System.ComponentModel.LicenseContext where T1 : Type
		{
			return context.GetService(type);
		}

		/// <summary>
		/// Event node for one point: u holds the segments starting there and V those ending there.
		/// Crossing events created during the sweep start with both lists empty.
		/// </summary>
		public sealed class RcN
		{
			public Wz u;
			public Wz V;
			internal eLs B;

			public RcN(eLs k)
			{
				B = k;
				u = new Wz();
				V = new Wz();
			}

			public object a()
			{
				return B;
			}

			public override string ToString()
			{
				return evH.i<object>(B, 277, 273);
			}
		}

		/// <summary>
		/// Sweep entry for one oriented input segment. H and v are its endpoints in event order, u
		/// is the input segment, V is a segment rebuilt from H to v, and bpa is its index. J is the
		/// next segment in the same status cell, boz is that cell and w is the last graph node
		/// reached.
		/// </summary>
		public sealed class Rcp
		{
			internal eO boz;
			internal eLs H;
			internal eLs v;
			internal eLa u;
			internal int bpa;
			internal eLa V;
			internal Rcp J;
			internal WC w;

			private readonly eLf owner;
			public Rcp(eLf owner, eLs source, eLs target, eLa original, int index)
			{
				this.owner = owner;
				H = source;
				v = target;
				this.bpa = index;
				u = original;
				V = this.owner.that.dV(H, v);
				J = null;
			}


			/// <summary>
			/// Linking through J forms the chain of segments that compare equal in the status; Y
			/// reports whether the chain goes on.
			/// </summary>
			public void a(Rcp v)
			{
				this.J = v;
			}

			public bool Y()
			{
				return !(J == null);
			}

			public void a(eO v)
			{
				boz = v;
			}

			public override string ToString()
			{
				return H + " " + v;
			}

			public bool a()
			{
				return vH.l<object, object>(H, u.d(), 634, 'Ȁ');
			}

			public int b()
			{
				return this.bpa;
			}
		}

		/// <summary>
		/// Ordered list of cells, each holding the head of a chain of segments that the comparer
		/// found equal when they were inserted.
		/// </summary>
		private sealed class SweepStatus
		{
			public SweepStatus(eLf l)
			{
				owner = l;
				list = new eB();
				comparer = new Rcc(owner);
			}

			private eB list;
			private Rcc comparer;
			private readonly eLf owner;

			/// <summary>
			/// Scans all cells. A containing segment found after a segment on the negative side
			/// means the order is broken, hence the exception.
			/// </summary>
			internal void Find(eLs point, Wz segments, Rcp[] neighbours)
			{
				segments.Clear();
				eO cell = list.L;
				eO before = null;
				eO after = null;
				bool passed = false;
				while(cell != null) {
					Rcp c = (Rcp) list.cx(cell);
					int side = owner.that.du(c.V, point);
					if (side > 0) {
						before = cell;
					}
					if (side == 0) {
						if (passed) {
							throw new Exception("YStruct not correct on get !");
						}
						do {
							segments.Add(c);
							c = c.J;
						} while(c != null);
					}
					if (side < 0) {
						if (!passed) {
							after = cell;
						}
						passed = true;
					}
					cell = list.m(cell);
				}

				neighbours[0] = (Rcp) list.cx(before);
				neighbours[1] = (Rcp) list.cx(after);
			}

			/// <summary>
			/// Places segment at the first cell that compares greater. On a tie it joins that
			/// cell's chain, sorted by increasing index, and becomes the head if its index is the
			/// smallest. With no match it goes into a new cell through J.
			/// </summary>
			internal void Insert(eLs point, Rcp segment)
			{
				eO cell = list.L;
				comparer.SetReference(point);
				while (cell != null) {
					Rcp current = (Rcp) list.cx(cell);
					int c = comparer.Compare(segment, current);
					if (c > 0) {
						eO x = list.H(segment, cell);
						segment.a(x);
						return;
					}
					if (c == 0) {
						Rcp previous = null;
						while (current.b() < segment.b()) {
							previous = current;
							current = current.J;
							if (current == null) {
								break;
							}
						}

						if (previous == null) {
							Rcp first = (Rcp) list.cx(cell);
							segment.a(first);
							list.q(cell, segment);
						} else {
							segment.a(previous.J);
							previous.a(segment);
						}
						segment.a(cell);
						return;
					}
					cell = list.m(cell);
				}

				eO w = list.J((object) segment, (eO) null);
				segment.a(w);
			}

			/// <summary>
			/// A head is replaced by its successor, or its cell is dropped when the chain becomes
			/// empty; otherwise the segment is unlinked from the chain. The segment must be in the
			/// chain of its boz cell.
			/// </summary>
			internal void Remove(Rcp segment)
			{
				Rcp current = (Rcp) list.cx(segment.boz);
				if (current == segment) {
					if (segment.J != null) {
						list.q(segment.boz, segment.J);
					} else {
						list.cS(current.boz);
					}
					return;
				}
				while (current.J != segment) {
					current = current.J;
				}
				current.J = segment.J;
			}

			/// <summary>
			/// Collects the cells whose head segment contains point; they must be contiguous, and
			/// Reverse(Wz) then flips their order.
			/// </summary>
			internal void Reverse(eLs point)
			{
				Wz found = new Wz();
				eO cell = list.L;
				eO last = null;
				bool gap = false;
				while (cell != null) {
					Rcp c = (Rcp) list.cx(cell);
					if (c.V.QF(point)) {
						if (gap) {
							throw new Exception("YStruct not correct on swap !");
						}
						last = cell;
						found.Add(c);
					} else if (last != null) {
						gap = true;
					}

					cell = list.m(cell);
				}

				this.Reverse(found);
			}

			/// <summary>
			/// Rewrites the run of cells that starts at the one holding segments[0] with the list
			/// in reverse, so A, B, C become C, B, A. It checks that each cell still holds the
			/// expected entry and repoints boz for every segment of each moved chain.
			/// </summary>
			internal void Reverse(Wz segments)
			{
				if (segments.get_Count() == 0) {
					return;
				}
				eO cell = list.L;
				object first = segments.I(0);
				while (list.cx(cell) != first) {
					cell = list.m(cell);
				}
				for (int i = segments.get_Count() - 1; i >= 0; i--) {
					if (!vH.l<object, object>(list.cx(cell), segments.I(segments.get_Count() - 1 - i), 925, 'ϧ')) {
						throw new Exception("Cannot swap segments");
					}
					Rcp r = (Rcp) segments.I(i);
					list.q(cell, r);

					do {
						r.a(cell);
						r = r.J;
					} while(r != null);
					cell = list.m(cell);
				}
			}

			/// <summary>
			/// Next and Previous return null at either end of the list.
			/// </summary>
			internal Rcp Next(Rcp f)
			{
				eO cell = list.m(f.boz);
				if(cell == null) {
				   return null;
				} else {
				   return (Rcp) list.cx(cell);
				}
			}

			internal Rcp Previous(Rcp f)
			{
				eO cell = list.cw(f.boz);
				if(cell == null)
				{
				  return null;
				}
				else
				{
				   return (Rcp) list.cx(cell);
				}
			}
		}

		/// <summary>
		/// Orders a segment against r by the negated sign of ga on r's endpoints and the reference
		/// point, and a zero result falls back to RcF. SetReference must be called before
		/// comparing, as Insert does.
		/// </summary>
		sealed internal class Rcc : IComparer, WD.pv
		{
			internal eLs reference;
			internal IComparer fallback;
			private readonly eLf owner;
			internal Rcc(eLf m)
			{
				owner = m;
				fallback = new RcF(owner);
			}

			internal void SetReference(eLs point)
			{
				reference = point;
			}

			public int Compare(object u, object v)
			{
				Rcp j = (Rcp) u, r = (Rcp) v;
				int xp = owner.that.ga(r.H, r.v, reference);
				return xp == 0 ? fallback.Compare(j, r) : -xp;
			}
		}


		sealed internal class RcF : IComparer, WD.pv
		{
			internal IComparer order;
			private readonly eLf owner;
			public RcF(eLf m)
			{
				owner = m;
				order = owner.that.@as();
			}

			public int Compare(object j, object l)
			{
				if(j == l)
				{
					return 0;
				}
				Rcp r = (Rcp) j, other = (Rcp) l;
				return order.Compare(other.V, r.V);
			}

			/// <summary>
			/// The key and salt arguments are not used here or in w.
			/// </summary>
			internal static string D<T0, T1, T2>(T2 first, T0 second, T1 third, short key, short salt)
			{
				return string.Concat((object) first, (object) second, (object) third);
			}

			internal static char[] w<T0>(T0 text, char key, short salt) where T0 : class
			{
				return ((string)(object) text).ToCharArray();
			}
		}

		/// <summary>
		/// Maps both keys to Rcp objects through stratMapper, compares them with RcF, and breaks
		/// ties by the segments' indexes with the arguments swapped.
		/// </summary>
		sealed internal class RcG : IComparer, WD.pv
		{
			private WO stratMapper;
			private RcF comparer;
			private readonly eLf owner;
			public RcG(eLf u, WO mgw)
			{
				owner = u;
				stratMapper = mgw;
				comparer = new RcF(owner);
			}
			public int Compare(object K, object v)
			{
				if(K == v)
	       		{
					return 0;
				}
				int Sh = comparer.Compare(stratMapper.U(K), stratMapper.U(v));
				if(Sh != 0)
				{
					return Sh;
				}
				Rcp r = (Rcp) stratMapper.U(K);
				Rcp other = (Rcp) stratMapper.U(v);
				return WD.I(other.b(), r.b());
	       	}
		}
	}
}
