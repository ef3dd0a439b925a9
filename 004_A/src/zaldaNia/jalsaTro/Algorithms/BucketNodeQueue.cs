/*
 * Implements a min/max priority queue of graph nodes in which byj holds one bucket per integer
 * priority, in ascending order with no gaps between priorities. For each node, two graph node maps
 * record the node's cell inside its bucket and the bucket's cell in byj, so a node can be moved or
 * removed without searching. count tracks the number of queued nodes. Nodes change priority only
 * one bucket at a time, through l and o, and that relies on neighbouring buckets differing by
 * exactly one. Taking from either end first drops empty buckets there.
 */
using p;

namespace zaldaNia.jalsaTro.Algorithms {
	/// <summary>
	/// A priority queue for nodes with integer priorities that keeps one
	/// bucket of nodes per priority.
	/// </summary>
	public partial class BucketNodeQueue : iD {
		/// <summary>
		/// Maps each node to its cell inside its bucket.
		/// </summary>
		internal ny nodeCells;
		/// <summary>
		/// Maps each node to the cell of its bucket.
		/// </summary>
		internal ny bucketCells;
		internal Graph graph;
		internal int count;

		/// <summary>
		/// The node maps come from graph and are handed back to it by BK, so BK should run once the
		/// queue is no longer used.
		/// </summary>
		public BucketNodeQueue(Graph graph) {
			this.graph = graph;
			nodeCells = graph.gn();
			bucketCells = graph.gn();
			byj = new Lr();
			count = 0;
		}

		public BucketNodeQueue(Graph graph, Lc priorities, int minPriority, int maxPriority) : this(graph, priorities, minPriority, maxPriority, null) {
		}

		public BucketNodeQueue(Graph graph, Lc priorities, int minPriority, int maxPriority, Lc filter) : this(graph) {
			Fill(priorities, minPriority, maxPriority, filter);
		}

		/// <summary>
		/// Buckets cover every priority from minPriority to maxPriority, and each node's priority
		/// must fall in that range or the array index fails; for example, min 2 and max 4 give
		/// three buckets, and priority 3 lands at index 1. A null filter queues every node.
		/// </summary>
		internal virtual void Fill(Lc priorities, int minPriority, int maxPriority, Lc filter) {
			nn[] buckets = new nn[maxPriority - minPriority + 1];
			for (int priority = minPriority; priority <= maxPriority; priority++) {
				buckets[priority - minPriority] = new TrF(priority);
			}
			for (ng nodes = graph.gp(); ((LU)nodes).u; nodes.s()) {
				nD node = nodes.u;
				if (filter == null || filter.L(node)) {
					nodeCells.n(node, buckets[priorities.J(node) - minPriority].i(node));
					count++;
				}
			}
			// Bucket cells are assigned only after all nodes are placed, because a bucket's cell
			// exists only once it has been appended to byj.
			for (int i = 0; i < buckets.Length; i++) {
				nn bucket = buckets[i];
				Li bucketCell = byj.c(bucket);
				for (ng nodes = bucket.p(); ((LU)nodes).u; nodes.s()) {
					bucketCells.n(nodes.u, bucketCell);
				}
			}
		}

		public virtual void BK() {
			graph.RS(bucketCells);
			graph.RS(nodeCells);
		}

		public virtual bool P {
			get {
				return count == 0;
			}
		}

		public virtual bool BB(nD node) {
			return bucketCells.n(node) != null;
		}

		public virtual int Y() {
			return count;
		}

		/// <summary>
		/// A priority outside the current range adds buckets one step at a time, so no gap appears;
		/// with a first bucket of 5, priority 3 adds 4 and then 3 at the front.
		/// </summary>
		public virtual void nf(nD node, int priority) {
			count++;
			if (byj.P) {
				TrF bucket = new TrF(priority);
				SetCells(byj.i(bucket), bucket.c(node), node);
				return;
			}
			TrF current = (TrF)byj.u;
			if (current.J() > priority) {
				while (current.J() > priority) {
					current = new TrF(current.J() - 1);
					byj.i(current);
				}
				SetCells(byj.K, current.c(node), node);
				return;
			}
			current = (TrF)byj.E;
			if (current.J() < priority) {
				while (current.J() < priority) {
					current = new TrF(current.J() + 1);
					byj.c(current);
				}
				SetCells(byj.n, current.c(node), node);
				return;
			}
			// The priority lies inside the range, so a linear search finds its bucket.
			Li cell = byj.K;
			while (cell != null) {
				current = (TrF)cell.u;
				if (current.J() == priority) {
					break;
				}
				cell = cell.e();
			}
			SetCells(cell, current.c(node), node);
		}

		private void SetCells(Li bucketCell, Li nodeCell, nD node) {
			bucketCells.n(node, bucketCell);
			nodeCells.n(node, nodeCell);
		}

		/// <summary>
		/// Lowers the priority one step per o call, and does nothing if the new priority is not
		/// lower.
		/// </summary>
		public virtual void nj(nD node, int priority) {
			Li bucketCell = (Li)bucketCells.n(node);
			TrF bucket = (TrF)bucketCell.u;
			for (int current = bucket.J(); priority < current; current--) {
				o(node);
			}
		}

		public virtual int Bc(nD node) {
			Li bucketCell = (Li)bucketCells.n(node);
			TrF bucket = (TrF)bucketCell.u;
			return bucket.J();
		}

		/// <summary>
		/// Raises the priority one step per l call.
		/// </summary>
		public virtual void e(nD node, int priority) {
			Li bucketCell = (Li)bucketCells.n(node);
			TrF bucket = (TrF)bucketCell.u;
			for (int current = bucket.J(); priority > current; current++) {
				l(node);
			}
		}

		/// <summary>
		/// Drops empty leading buckets before peeking, so reading this property can shrink byj.
		/// </summary>
		public virtual nD u {
			get {
				while (((nn)byj.u).P) {
					byj.c();
				}
				return ((nn)byj.u).V();
			}
		}

		public virtual void rZ() {
			byj.Clear();
			BK();
			nodeCells = graph.gn();
			bucketCells = graph.gn();
			count = 0;
		}

		/// <summary>
		/// Leaves the bucket in byj even if it becomes empty.
		/// </summary>
		public virtual void p(nD node) {
			Li nodeCell = (Li)nodeCells.n(node);
			Li bucketCell = (Li)bucketCells.n(node);
			nodeCells.n(node, null);
			bucketCells.n(node, null);
			nn bucket = (nn)bucketCell.u;
			bucket.yD(nodeCell);
			count--;
		}

		public virtual nD ra() {
			return T();
		}

		public virtual nD T() {
			while (((nn)byj.u).P) {
				byj.c();
			}
			count--;
			nD node = ((nn)byj.u).V();
			bucketCells.n(node, null);
			nodeCells.n(node, null);
			return node;
		}

		/// <summary>
		/// Mirrors T from the high end, taking a node of the largest priority.
		/// </summary>
		public virtual nD J() {
			while (((nn)byj.E).P) {
				byj.e();
			}
			count--;
			nD node = ((nn)byj.E).V();
			bucketCells.n(node, null);
			nodeCells.n(node, null);
			return node;
		}

		/// <summary>
		/// Moves the node up one priority; the next cell has priority one higher because buckets
		/// have no gaps, and a new bucket is appended if the node's bucket is last.
		/// </summary>
		public virtual void l(nD node) {
			Li nodeCell = (Li)nodeCells.n(node);
			Li bucketCell = (Li)bucketCells.n(node);
			TrF bucket = (TrF)bucketCell.u;
			nn next;
			Li nextCell = bucketCell.e();
			if (nextCell == null) {
				next = new TrF(bucket.J() + 1);
				bucketCells.n(node, byj.c(next));
			} else {
				next = (nn)nextCell.u;
				bucketCells.n(node, nextCell);
			}
			bucket.yD(nodeCell);
			nodeCells.n(node, next.i(node));
		}

		/// <summary>
		/// Moves the node down one priority, prepending a bucket if the node's bucket is first.
		/// </summary>
		public virtual void o(nD node) {
			Li nodeCell = (Li)nodeCells.n(node);
			Li bucketCell = (Li)bucketCells.n(node);
			TrF bucket = (TrF)bucketCell.u;
			nn previous;
			Li previousCell = bucketCell.t();
			if (previousCell == null) {
				previous = new TrF(bucket.J() - 1);
				bucketCells.n(node, byj.i(previous));
			} else {
				previous = (nn)previousCell.u;
				bucketCells.n(node, previousCell);
			}
			bucket.yD(nodeCell);
			nodeCells.n(node, previous.i(node));
		}
	}
}
