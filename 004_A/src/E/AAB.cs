using System.Runtime.CompilerServices;
using YY;

namespace E {
	public partial class AAB : Ic {
		
		/// <summary>
		/// Node to its list cell in the bucket, used for removal in constant time.
		/// </summary>
		internal Yv       E;
		/// <summary>
		/// Node to the cell in the bucket list holding its bucket; null when the node is not in the
		/// set.
		/// </summary>
		internal Yv       bzh;
		internal zaldaNia.jalsaTro.Algorithms.Graph r;
		/// <summary>
		/// Number of nodes currently held.
		/// </summary>
		internal          int X;

		public AAB(zaldaNia.jalsaTro.Algorithms.Graph graph) {
			this.r = graph;
			this.E = graph.SP();
			this.bzh = graph.SP();
			this.t = new AI();
			this.X = 0;
		}
		
		public AAB(zaldaNia.jalsaTro.Algorithms.Graph graph, Ax orderMap, int minIndex, int maxIndex)
			: this(graph, orderMap, minIndex, maxIndex, null) {
		}
		
		public AAB(zaldaNia.jalsaTro.Algorithms.Graph graph, Ax orderMap, int minIndex, int maxIndex, Ax includeMap)
			: this(graph) {
			this.K(orderMap, minIndex, maxIndex, includeMap);
		}
		
		/// <summary>
		/// Builds one bucket per index from minIndex to maxIndex, all kept even when empty; every
		/// included node's order must lie in that range or the array index fails.
		/// </summary>
		internal virtual void K(Ax orderMap, int minIndex, int maxIndex, Ax includeMap) {
			YM[] buckets = new YM[maxIndex - minIndex + 1];
			int index = minIndex;
			while (index <= maxIndex) {
				buckets[index - minIndex] = new AAB.Smz(index);
				index++;
			}
			Yu nodes = this.r.SK();
			while (nodes.r) {
				YG node = nodes.y;
				if (includeMap == null || includeMap.Z(node)) {
					this.E.v(node, buckets[orderMap.C(node) - minIndex].h(node));
					this.X++;
				}
				nodes.v();
			}
			// Bucket cells are recorded only after all nodes are placed, since the cells exist
			// only once the buckets are appended.
			int k = 0;
			while (k < buckets.Length) {
				YM bucket = buckets[k];
				Ao cell = this.t.m(bucket);
				Yu members = bucket.r();
				while (members.r) {
					this.bzh.v(members.y, cell);
					members.v();
				}
				k++;
			}
		}
		
		/// <summary>
		/// Returns both node maps to the graph; the set must not be used afterwards.
		/// </summary>
		public virtual void bO() {
			this.r.SF(this.bzh);
			this.r.SF(this.E);
		}
		
		public virtual bool B {
			get {
				return this.X == 0;
			}
		}
		
		public virtual bool bH(YG node) {
			return !(this.bzh.E(node) == null);
		}
		
		public virtual int o() {
			return this.X;
		}
		
		/// <summary>
		/// Buckets are kept consecutive, so a new index below the first or above the last adds
		/// every bucket in between.
		/// </summary>
		public virtual void Mp(YG node, int index) {
			this.X++;
			AAB.Smz bucket;
			// An empty bucket list starts from just the requested index.
			if (this.t.O) {
				bucket = new AAB.Smz(index);
				this.Assign(this.t.h(bucket), bucket.m(node), node);
				return;
			}
			bucket = (AAB.Smz)this.t.N;
			if (bucket.F() > index) {
				while (bucket.F() > index) {
					bucket = new AAB.Smz(bucket.F() - 1);
					this.t.h(bucket);
				}
				this.Assign(this.t.S, bucket.m(node), node);
				return;
			}
			bucket = (AAB.Smz)this.t.F;
			if (bucket.F() < index) {
				while (bucket.F() < index) {
					bucket = new AAB.Smz(bucket.F() + 1);
					this.t.m(bucket);
				}
				this.Assign(this.t.A, bucket.m(node), node);
				return;
			}
			Ao cell;
			for (cell = this.t.S; cell != null; cell = cell.s()) {
				bucket = (AAB.Smz)cell.W;
				if (bucket.F() == index) {
					break;
				}
			}
			this.Assign(cell, bucket.m(node), node);
		}
		
		private void Assign(Ao bucketCell, Ao nodeCell, YG node) {
			this.bzh.v(node, bucketCell);
			this.E.v(node, nodeCell);
		}
		
		/// <summary>
		/// Moves the node up one bucket at a time until it reaches index; a lower index leaves it
		/// where it is.
		/// </summary>
		public virtual void h(YG node, int index) {
			Ao c = (Ao)this.E.E(node);
			Ao e = (Ao)this.bzh.E(node);
			AAB.Smz f = (AAB.Smz)e.W;
			int g = f.F();
			while (true) {
				if (index <= g) {
					break;
				}
				this.I(node);
				g++;
			}
		}
		
		/// <summary>
		/// Moves the node down one bucket at a time until it reaches index; a higher index leaves
		/// it where it is.
		/// </summary>
		public virtual void Mv(YG node, int index) {
			Ao c = (Ao)this.E.E(node);
			Ao e = (Ao)this.bzh.E(node);
			AAB.Smz f = (AAB.Smz)e.W;
			int g = f.F();
			while (true) {
				if (index >= g) {
					break;
				}
				this.K(node);
				g--;
			}
		}
		
		public virtual int bE(YG node) {
			Ao b = (Ao)this.bzh.E(node);
			AAB.Smz c = (AAB.Smz)b.W;
			return c.F();
		}
		
		/// <summary>
		/// Drops empty buckets from the low end, then returns a node of lowest order without
		/// removing it; an empty set keeps dropping until the list access fails.
		/// </summary>
		public virtual YG d {
			get {
				while (true) {
					if (!((YM)this.t.N).O) {
						break;
					}
					this.t.F();
				}
				return ((YM)this.t.N).y();
			}
		}
		
		/// <summary>
		/// Clears this data structure so that it appears like a new one.
		/// </summary>
		public virtual void bx() {
			this.t.Clear();
			this.bO();
			this.E = this.r.SP();
			this.bzh = this.r.SP();
			this.X = 0;
		}
		
		/// <summary>
		/// Removes the given Node from the set.
		/// </summary>
		/// <param name="node">the Node that should be removed</param>
		public virtual void U(YG node) {
			// The node must be in the set. The count is lowered here so it keeps matching the held
			// nodes.
			this.X--;
			Ao b = (Ao)this.E.E(node);
			Ao c = (Ao)this.bzh.E(node);
			this.E.v(node, null);
			this.bzh.v(node, null);
			YM e = (YM)c.W;
			e.o(b);
		}
		
		public virtual YG bq() {
			return this.D();
		}
		
		/// <summary>
		/// Removes and returns a node of lowest order, dropping empty low buckets on the way; the
		/// set must not be empty.
		/// </summary>
		public virtual YG D() {
			while (true) {
				if (!((YM)this.t.N).O) {
					break;
				}
				this.t.F();
			}
			this.X--;
			YG a = ((YM)this.t.N).y();
			this.bzh.v(a, null);
			this.E.v(a, null);
			return a;
		}
		
		/// <summary>
		/// Same as the lowest removal but from the highest bucket.
		/// </summary>
		public virtual YG V() {
			while (true) {
				if (!((YM)this.t.F).O) {
					break;
				}
				this.t.D();
			}
			this.X--;
			YG a = ((YM)this.t.F).y();
			this.bzh.v(a, null);
			this.E.v(a, null);
			return a;
		}
		
		/// <summary>
		/// Moves the <tt>Node</tt> to the group with next higher order, e.g. if the given <tt>Node</tt> has so far left ordering information <tt>ℓ</tt> associated with it, its new ordering information will be <tt>ℓ+1</tt>.
		/// </summary>
		/// <param name="node">the <tt>Node</tt> that should be moved to the next ordering group</param>
		public virtual void I(YG node) {
			Ao b = (Ao)this.E.E(node);
			Ao c = (Ao)this.bzh.E(node);
			AAB.Smz e = (AAB.Smz)c.W;
			YM f = null;
			// Takes the next bucket if present, otherwise appends a new one with index one higher.
			Ao g = c.s();
			if (g != null) {
				f = (YM)g.W;
				this.bzh.v(node, g);
			} else {
				f = new AAB.Smz(e.F() + 1);
				this.bzh.v(node, this.t.m(f));
			}
			e.o(b);
			this.E.v(node, f.h(node));
		}
		
		/// <summary>
		/// Moves the <tt>Node</tt> to the group with next lower order, e.g. if the given <tt>Node</tt> has so far left ordering information <tt>ℓ</tt> associated with it, its new ordering information will be <tt>ℓ-1</tt>.
		/// </summary>
		/// <param name="node">the <tt>Node</tt> that should be moved to the previous ordering group</param>
		public virtual void K(YG node) {
			Ao b = (Ao)this.E.E(node);
			Ao c = (Ao)this.bzh.E(node);
			AAB.Smz e = (AAB.Smz)c.W;
			YM f = null;
			// Takes the previous bucket if present, otherwise prepends a new one with index one
			// lower.
			Ao g = c.j();
			if (g != null) {
				f = (YM)g.W;
				this.bzh.v(node, g);
			} else {
				f = new AAB.Smz(e.F() - 1);
				this.bzh.v(node, this.t.h(f));
			}
			e.o(b);
			this.E.v(node, f.h(node));
		}
	}
}
