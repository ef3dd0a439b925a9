namespace m {
	using zaldaNia.jalsaTro.Algorithms;

	/// <summary> Maps nodes to subsets of a bucket bin.
	/// Each bucket of the bin holds the nodes that share the same key.
	/// 
	/// <p>
	/// The nodes must be specified at construction.  If a node is unmapped,
	/// the behaviour is undefined.
	/// </p>
	/// 
	/// </summary>
	public class eWD:KJ {
		/// <summary> Stores the bucket bin.</summary>
		internal WR F;
		/// <summary> Maps nodes to the subsets of the bucket bin.</summary>
		internal WR h;
		/// <summary> Stores the nodes to sort.</summary>
		internal Graph E;
		/// <summary> Linked list representing the buckets.</summary>
		internal eB L;
		/// <summary> The number of nodes in this data structure.</summary>
		internal int W;
		/// <summary> Constructs an instance of this class.
		/// </summary>
		/// <param name="nodes">the graph containing the nodes to sort.
		/// </param>
		public eWD(Graph nodes) {
			this.E = nodes;
			this.F = nodes.VP();
			this.h = nodes.VP();
			this.L = new eB();
			this.W = 0;
		}
		/// <summary> Constructs an instance of this class.
		/// <p>
		/// <b>Pre: </b> start &lt;= end
		/// 
		/// </p>
		/// </summary>
		/// <param name="nodes">the graph containing the nodes to sort.
		/// </param>
		/// <param name="keys">the map providing access to the keys.
		/// </param>
		/// <param name="start">the least key that can be obtained from this queue.
		/// </param>
		/// <param name="end">the largest key that can be obtained from this queue.
		/// </param>
		public eWD(Graph nodes,WH keys,int start,int end) : this(nodes, keys, start, end, null) {}
		/// <summary> Constructs an instance of this class.
		/// <p>
		/// <b>Pre: </b> start &lt;= end
		/// 
		/// </p>
		/// </summary>
		/// <param name="nodes">the graph containing the nodes to sort
		/// </param>
		/// <param name="keys">the map providing access to the keys.
		/// 
		/// </param>
		/// <param name="start">the least key that can be obtained from this queue.
		/// </param>
		/// <param name="end">the largest key that can be obtained from this queue.
		/// 
		/// </param>
		/// <param name="mask">this map returns <code>true</code> for an element if it
		/// is to be considered for the calculations, otherwise <code>false</code>
		/// Setting this parameter to <code>null</code> is equal to setting
		/// <code>mask</code> to a node map  that returns <code>true</code> for all
		/// nodes.
		/// </param>
		public eWD(Graph nodes,WH keys,int start,int end,WH mask) : this(nodes) {
			H(keys, start, end, mask);
		}
		/// <summary> Fill initial values to the data structure.
		/// 
		/// </summary>
		/// <param name="keys">map of node keys
		/// </param>
		/// <param name="start">the least key to start with
		/// 
		/// </param>
		/// <param name="end">the greatest key to be included
		/// 
		/// </param>
		/// <param name="mask">this map returns <code>true</code> for an element if it
		/// is to be considered for the calculations, otherwise <code>false</code>
		/// Setting this parameter to <code>null</code> is equal to setting
		/// <code>mask</code> to a node map  that returns <code>true</code> for all
		/// nodes.
		/// 
		/// </param>
		internal virtual void H(WH keys,int start,int end,WH mask) {
			//initialize bucket bin with empty buckets
			Wp[] bins = new Wp[end - start + 1];
			for (int i = start;i <= end; ++i) {
				bins[i - start] = new RGT(i);
			}
			//fill the buckets
			WB it = E.VD();
			while (it.Q) {
				WC n = it.f;
				if (mask == null || mask.O(n)) {
					// Every masked-in node must have a key within start..end, otherwise the index
					// falls outside the array.
					this.F.U(n, bins[keys.L(n) - start].x(n));
					this.W++;
				}

				it.L();
			}

			//link the buckets and map each node to its bucket
			for (int k = 0; k < bins.Length; k++) {
				eO p = this.L.Y(bins[k]);
				WB cd = bins[k].r();
				while (cd.Q) {
					this.h.U(cd.f, p);
					cd.L();
				}
			}
		}
		/// <summary> Frees references.
		/// 
		/// </summary>
		public virtual void hO() {
			E.ra(h);
			E.ra(F);
		}
		/// <summary> Specifies whether or not this data structure contains nodes.</summary>
		/// <returns> <code>true</code> if this queue is empty, otherwise
		/// <code>false</code>
		/// </returns>
		virtual public bool I {
			get {
				return this.W == 0;
			}
		}
		/// <summary> Check whether node maps to a bucket</summary>
		/// <param name="v">the node to check
		/// 
		/// </param>
		/// <returns> <code>true</code> if node contained,<code>false</code>
		/// otherwise
		/// </returns>
		public virtual bool hg(WC v) {
			// Removed or never inserted nodes map to null, so they report false.
			return this.h.U(v) != null;
		}
		/// <summary> Returns the number of nodes stored within this data structure.</summary>
		/// <returns> the number of nodes stored within this data structure.
		/// </returns>
		public virtual int r() {
			return this.W;
		}
		/// <summary> Inserts a node with the given key, adding buckets if needed.</summary>
		/// <param name="n">The node.
		/// </param>
		/// <param name="k">the key of the node
		/// 
		/// </param>
		public virtual void PJ(WC n,int k) {
			this.W++;
			RGT bucket;
			// With no buckets yet, a single bucket for k is created.
			if (this.L.k) {
				bucket = new RGT(k);
				insert(this.L.x(bucket), bucket.Y(n), n);
				return ;
			}
			bucket = (RGT) this.L.S;
			// A key below the head adds one bucket per missing key down to k, keeping the keys
			// consecutive.
			if (bucket.w() > k) {
				while (bucket.w() > k) {
					bucket = new RGT(bucket.w() - 1);
					this.L.x(bucket);
				}
				insert(this.L.L, bucket.Y(n), n);
				return ;
			}
			bucket = (RGT) this.L.V;
			// A key above the tail adds buckets one by one up to k, so no key between them is
			// missing.
			if (bucket.w() < k) {
				while (bucket.w() < k) {
					bucket = new RGT(bucket.w() + 1);
					this.L.Y(bucket);
				}
				insert(this.L.d, bucket.Y(n), n);
				return ;
			}
			// Otherwise k lies within the existing range, and because keys are consecutive a
			// bucket for k is found.
			eO cur = this.L.L;
			while (cur != null) {
				bucket = (RGT) cur.E;
				if (bucket.w() == k) {
					break;
				}
				cur = cur.m();
			}
			insert(cur, bucket.Y(n), n);
		}
		/// <summary> Maps the node to its bucket and to its entry within that bucket.
		/// </summary>
		private void insert(eO bucket,eO newNode,WC v) {
			this.h.U(v, bucket);
			this.F.U(v, newNode);
		}
		/// <summary> Decreases the key of a given node down to the given key.
		/// 
		/// </summary>
		/// <param name="v">The node.
		/// </param>
		/// <param name="k">The new key of the node.
		/// 
		/// </param>
		public virtual void PQ(WC v,int k) {
			eO node = (eO) this.F.U(v);
			eO bs = (eO) this.h.U(v);
			RGT bucket = (RGT) bs.E;
			int key = bucket.w();
			// Moves one bucket per step, so the cost grows with the distance between the old and
			// new key; a larger k does nothing.
			while (k < key) {
				p(v);
				key--;
			}
		}
		/// <summary> Gets the key for a given node.</summary>
		/// <param name="v">The node.
		/// 
		/// </param>
		/// <returns> returns the key of the given node.
		/// 
		/// </returns>
		public virtual int hh(WC v) {
			eO bs = (eO) this.h.U(v);
			RGT bucket = (RGT) bs.E;
			return bucket.w();
		}
		/// <summary> Increases the key of a given node up to the given key.
		/// 
		/// </summary>
		/// <param name="v">The node.
		/// </param>
		/// <param name="k">The new key of the node.
		/// 
		/// </param>
		public virtual void r(WC v,int k) {
			eO node = (eO) this.F.U(v);
			eO bs = (eO) this.h.U(v);
			RGT bucket = (RGT) bs.E;
			int key = bucket.w();
			// A new key not above the current one leaves the node in place.
			while (k > key) {
				w(v);
				key++;
			}
		}
		/// <summary> Returns a node with the smallest key.</summary>
		/// <returns> a node with the smallest key value</returns>
		public virtual WC q() {
			// Empty head buckets are dropped until a nonempty one is found; on an empty queue this
			// runs out of buckets.
			while (((Wp) this.L.S).k == true) {
				this.L.x();
			}
			
			return ((Wp) this.L.S).o();
		}
		/// <summary> Removes all nodes in the bucket bin.</summary>
		public virtual void gz() {
			this.L.Clear();
			this.hO();
			this.F = this.E.VP();
			this.h = this.E.VP();
			this.W = 0;
		}
		/// <summary> Removes a node from the bucket bin.
		/// 
		/// </summary>
		/// <param name="n">Node to be removed.
		/// </param>
		public virtual void q(WC n) {
			// Like Y and U, this decreases the node count W.
			this.W--;
			eO node = (eO) this.F.U(n);
			eO bs = (eO) this.h.U(n);
			this.F.U(n, null);
			this.h.U(n, null);
			Wp bucket = (Wp) bs.E;
			bucket.cS(node);
		}
		/// <summary> Retrieves and removes a node with the smallest key.
		/// 
		/// </summary>
		/// <returns> a node with the smallest key value.</returns>
		public virtual WC gS() {
			return this.Y();
		}
		/// <summary> Retrieves and removes the node with the smallest key value.</summary>
		/// <returns> a node with the smallest key value.
		/// </returns>
		public virtual WC Y() {
			// The queue must not be empty; W is not checked here.
			while (((Wp) this.L.S).k == true) {
				this.L.x();
			}

			this.W--;
			WC n = ((Wp) this.L.S).o();
			this.h.U(n, null);
			this.F.U(n, null);
			return n;
		}
		/// <summary> Retrieves and removes the node with the largest key value.</summary>
		/// <returns> a node with the largest key value.
		/// </returns>
		public virtual WC U() {
			while (((Wp) this.L.V).k == true) {
				this.L.r();
			}

			this.W--;
			WC n = ((Wp) this.L.V).o();
			this.h.U(n, null);
			this.F.U(n, null);
			return n;
		}
		/// <summary> Increases the key by one.
		/// 
		/// </summary>
		/// <param name="v">The node.
		/// </param>
		public virtual void w(WC v) {
			eO node = (eO) this.F.U(v);
			eO bs = (eO) this.h.U(v);
			RGT bucket = (RGT) bs.E;
			Wp newBucket = null;
			// The next bucket holds key + 1 because keys are consecutive; at the tail a new bucket
			// is appended.
			eO nextNode = bs.m();
			if (nextNode == null) {
				newBucket = new RGT(bucket.w() + 1);
				this.h.U(v, this.L.Y(newBucket));
			} else {
				newBucket = (Wp) nextNode.E;
				this.h.U(v, nextNode);
			}
			bucket.cS(node);
			this.F.U(v, newBucket.x(v));
		}
		/// <summary> Decreases the key by one.
		/// 
		/// </summary>
		/// <param name="v">The node.
		/// </param>
		public virtual void p(WC v) {
			eO node = (eO) this.F.U(v);
			eO bs = (eO) this.h.U(v);
			RGT bucket = (RGT) bs.E;
			Wp newBucket = null;
			// At the head a bucket for key - 1 is prepended, so the keys stay consecutive.
			eO previousNode = bs.q();
			if (previousNode == null) {
				newBucket = new RGT(bucket.w() - 1);
				this.h.U(v, this.L.x(newBucket));
			} else {
				newBucket = (Wp) previousNode.E;
				this.h.U(v, previousNode);
			}
			bucket.cS(node);
			this.F.U(v, newBucket.x(v));
		}
		internal static void a<T0>(T0 target,short first,char second) {
			int counter = 0;
			int half = 0;
			int offset = 0;
			int state = 4;
			while (true) {
				switch (state) {
					case 0:
					case 3: {
						return ;
					}
					case 1: {
						System.Threading.Monitor.PulseAll(target);
						goto case 7;
					}
					case 2: {
						state = WC.Nj.I[112] - 87;
						break;
					}
					case 5: {
						if ((((first ^ second) - 116) ^ counter) == 0) {
							state = 1;
						} else {
							state = eHD.RE[238] - 98;
						}
						break;
					}
					case 7:
					case 8: {
						yJ.Rdp.yy[197] = (char)(yJ.Rdp.yy[197] & first & 175);
						counter++;
						half = 1076;
						offset = 15;
						goto case 6;
					}
					case 6: {
						if (538 < half / 2 - offset) {
							state = exs.RR[190] / 2;
						} else {
							state = 3;
						}
						break;
					}
					default: {
						counter = 0;
						state = epC.yz[298] - 57305;
						break;
					}
				}
			}
		}
		/// <summary> A bucket holding the nodes of one key.
		/// </summary>
		internal sealed class RGT:Wp {
			/// <summary> The key.</summary>
			internal int J;
			/// <summary> Creates a new instance.
			/// 
			/// </summary>
			/// <param name="key">the key.
			/// </param>
			internal RGT(int key) {
				// The key is fixed for the life of the bucket; changing a node's key moves it to
				// another bucket.
				this.J = key;
			}
			/// <summary> returns the key of the bucket.
			/// 
			/// </summary>
			/// <returns> the key of the bucket.
			/// </returns>
			internal int w() {
				return this.J;
			}
		}
	}
}
