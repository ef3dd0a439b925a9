using System;
using zaldaNia.jalsaTro.Algorithms;

namespace b {
	/// <summary>
	/// Handler that records every non-reversed edge it is offered into the result collection, so g
	/// returns exactly the edges passed to M with reversed false.
	/// </summary>
	internal sealed class Yji : GM, YOk {
		private Graph graph = null;

		public Yji() {
			T = new RU();
		}

		public void jL(YOq planarization) {
			graph = planarization.k();
			this.sh(graph);
			Rf.h(0, "  Create reversed edges ...");

			// Every edge of the planarization graph is handed to H on the same planarization
			// before e and d run; d then receives Y applied to the cursor's first element.
			Rq cursor = graph.fp();
			cursor.v();
			while (cursor.h) {
				((YRM)planarization).H(cursor.S);
				cursor.n();
			}

			planarization.e();
			cursor.v();
			planarization.d(((YRM)planarization).Y(cursor.S));
		}

		public RU g() {
			return T;
		}

		/// <summary>
		/// Reversed edges are ignored, so each edge enters the result at most once per call with
		/// reversed false.
		/// </summary>
		protected override void M(Yh edge, RL list, bool reversed) {
			if (!reversed) {
				T.Add(edge);
				list.w.yR(edge);
			}
		}
	}

	/// <summary>
	/// Planarizes a graph and hands non-planar graphs to another handler.
	/// </summary>
	internal sealed class Yjf : YOk {
		internal YOk L = null;

		/// <summary>
		/// 0 before any jL call, 1 when the graph was planarized directly, 2 when the fallback
		/// handler ran; g depends on this order.
		/// </summary>
		private int state;
		private Yjn planarizer;

		public Yjf(YOk handler) {
			if (handler == null) {
				throw new ArgumentException("You must specify a handler for non-planar graphs!");
			}
			L = handler;

			planarizer = new Yjn();
		}

		public void jL(YOq planarization) {
			// Only a failed planarization reaches the fallback, so the fallback never runs for
			// graphs Ey accepts.
			if (planarizer.Ey(planarization)) {
				state = 1;
				return;
			}

			L.jL(planarization);
			state = 2;
		}

		public RU g() {
			// Calling g before jL has no result to return, so it fails instead of returning an
			// empty collection.
			if (state == 0) {
				throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
			}
			if (state == 1) {
				return planarizer.a();
			}
			return L.g();
		}
	}

	/// <summary>
	/// Cursor that yields pairs of edges.
	/// </summary>
	internal sealed class YjO : YOW {
		// multi edge cursor
		Rq edgeCursor;
		// valid?
		bool valid;

		public YjO(Rq cursor) {
			edgeCursor = cursor;
			// The cursor is positioned by C before validity is read, so an empty edge cursor
			// yields an invalid pair cursor from the start.
			edgeCursor.C();
			valid = edgeCursor.h;
		}

		/// <summary>
		/// Puts the contents of the cursor in the given array.
		/// </summary>
		public void jR(Yh[] pair) {
			if (pair == null) {
				throw new ArgumentException("Parameter == null");
			}
			if (pair.Length < 2) {
				throw new ArgumentException("Parameter Array Size < 2");
			}
			if (!valid) {
				throw new Exception("Cursor is not valid");
			}
			// Reads the current edge and its successor, then steps back, so jR leaves the position
			// unchanged and needs at least two edges left from the current one.
			pair[0] = edgeCursor.S;
			edgeCursor.yU();
			pair[1] = edgeCursor.S;
			edgeCursor.ya();
		}

		public bool Ok {
			get {
				return valid;
			}
		}

		public void G() {
			edgeCursor.G();
			valid = edgeCursor.h;
		}

		public void n() {
			edgeCursor.n();
			valid = edgeCursor.h;
		}

		public void C() {
			edgeCursor.C();
			valid = edgeCursor.h;
		}

		public void v() {
			edgeCursor.v();
			valid = edgeCursor.h;
		}

		public object Current {
			get {
				// Every read allocates a fresh two-element array, so callers may keep the result
				// without it changing on later moves.
				Yh[] arr = new Yh[2];
				this.jR(arr);
				return arr;
			}
		}

		/// <summary>
		/// Reports the edge count of the underlying cursor, not the number of pairs.
		/// </summary>
		public int Size {
			get {
				return edgeCursor.l;
			}
		}
	}

	/// <summary>
	/// Planarization wrapper.
	/// </summary>
	internal sealed class Yjn {
		internal YjU L = null;

		public Yjn() {
			L = new YjU();
		}

		public bool Ey(Graph graph) {
			return L.Ex(graph);
		}

		/// <summary>
		/// Planarizes the given graph and returns true if the graph is planar
		/// and no edges need to be removed. In any other case, false will be returned.
		/// </summary>
		public bool Ey(YOq planarization) {
			return L.jI(planarization);
		}

		/// <summary>
		/// Returns the ergebnis of the last call to <c>createPlanarization</c>.
		/// </summary>
		public RU a() {
			return L.h();
		}

		public bool l(YOq planarization) {
			return L.Po(planarization);
		}
	}
}
