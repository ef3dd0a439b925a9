/*
 * Three independent pieces share this namespace. DDL is a bucket priority queue of graph nodes: U
 * is a list of level buckets kept in ascending, gap-free order, chf maps each node to its entry
 * inside a bucket, and L maps each node to its bucket's cell in U, so removals and one-step moves
 * need no search. GZL layers a provider over whatever the graph had registered under a key,
 * answers object reads from the provider first, and MR restores the earlier registration. FZL
 * builds bounded ints, distinct samples, flag arrays and shuffles on top of S.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// W counts inserted nodes minus removed ones. Buckets emptied by removals stay in U until a
	/// min or max pop discards them from the ends.
	/// </summary>
	public class DDL : JFL
	{
		internal KRR chf;
		internal KRR L;
		internal Graph S;
		internal FXR U;
		internal int W;
		public DDL(Graph R)
		{
			S = R;
			chf = R.XL();
			L = R.XL();
			U = new FXR();
			W = 0;
		}
		public DDL(Graph R, BXR L, int S, int U) : this(R, L, S, U, null)
		{
		}
		public DDL(Graph R, BXR L, int S, int U, BXR W) : this(R)
		{
			SR(L, S, U, W);
		}
		/// <summary>
		/// One bucket is built per level from L to S inclusive, even for unused levels, so U stays
		/// gap-free. A null filter U accepts every node. Each value from R must lie in L..S: with
		/// L=2 and S=4 there are three buckets, and value 3 goes to buckets[1]. Bucket cells are
		/// recorded only after each bucket is appended to U, because the cells exist only then.
		/// </summary>
		internal virtual void SR(BXR R, int L, int S, BXR U)
		{
			TAR[] buckets = new TAR[S - L + 1];
			int value = L;
			for ( ; value <= S; value++)
			{
				buckets[value - L] = new FDL(value);
			}
			IRR nodes;
			for (nodes = this.S.CA(); nodes.Q; nodes.P())
			{
				VAR node = nodes.IR;
				if (U == null || U.K(node))
				{
					chf.D(node, buckets[R.F(node) - L].V(node));
					W++;
				}
			}
			for (int i = 0; i < buckets.Length; i++)
			{
				TAR bucket = buckets[i];
				GRR bucketCell = this.U.J(bucket);
				for (IRR entries = bucket.EA(); entries.Q; entries.P())
				{
					this.L.D(entries.IR, bucketCell);
				}
			}
		}
		public virtual void Q()
		{
			S.AL(L);
			S.AL(chf);
		}
		public virtual bool J
		{
			get
			{
				return W == 0;
			}
		}
		public virtual bool T(VAR R)
		{
			return L.O(R) != null;
		}
		public virtual int LR()
		{
			return W;
		}
		/// <summary>
		/// U grows at whichever end is needed, one level at a time, so levels stay consecutive.
		/// With the head at level 3, inserting at level 1 prepends level 2 and then level 1, and
		/// the node lands in the new head. A level already inside the range is found by walking
		/// from the head.
		/// </summary>
		public virtual void O(VAR R, int L)
		{
			W++;
			if (U.P)
			{
				FDL level = new FDL(L);
				Assign(U.V(level), level.J(R), R);
			}
			else
			{
				FDL level = (FDL) U.H;
				if (level.R() > L)
				{
					while (level.R() > L)
					{
						level = new FDL(level.R() - 1);
						U.V(level);
					}
					Assign(U.WR, level.J(R), R);
				}
				else
				{
					level = (FDL) U.LR;
					if (level.R() < L)
					{
						while (level.R() < L)
						{
							level = new FDL(level.R() + 1);
							U.J(level);
						}
						Assign(U.MR, level.J(R), R);
					}
					else
					{
						GRR cell = U.WR;
						while (cell != null)
						{
							level = (FDL) cell.M;
							if (level.R() == L)
							{
								break;
							}
							cell = cell.U();
						}
						Assign(cell, level.J(R), R);
					}
				}
			}
		}
		private void Assign(GRR R, GRR L, VAR S)
		{
			this.L.D(S, R);
			chf.D(S, L);
		}
		/// <summary>
		/// Lowers the level by repeated one-step IR moves, creating missing buckets on the way; an
		/// L at or above the current level does nothing.
		/// </summary>
		public virtual void F(VAR R, int L)
		{
			GRR cell = (GRR) this.L.O(R);
			FDL level = (FDL) cell.M;
			int current = level.R();
			while (L < current)
			{
				IR(R);
				current--;
			}
		}
		public virtual int Z(VAR R)
		{
			GRR cell = (GRR) L.O(R);
			FDL level = (FDL) cell.M;
			return level.R();
		}
		/// <summary>
		/// Mirror of F: raises the level through MR steps and ignores an L at or below the current
		/// level.
		/// </summary>
		public virtual void H(VAR R, int L)
		{
			GRR cell = (GRR) this.L.O(R);
			FDL level = (FDL) cell.M;
			int current = level.R();
			while (L > current)
			{
				MR(R);
				current++;
			}
		}
		/// <summary>
		/// The loop calls U.XR while the head bucket reports P before reading the first entry, so
		/// even this getter changes U.
		/// </summary>
		public virtual VAR K
		{
			get
			{
				while (((TAR) U.H).P)
				{
					U.XR();
				}
				return ((TAR) U.H).EA().IR;
			}
		}
		/// <summary>
		/// The node maps, the bucket list and the count are all reset.
		/// </summary>
		public virtual void D()
		{
			for (IRR nodes = S.CA(); nodes.Q; nodes.P())
			{
				chf.D(nodes.IR, null);
				L.D(nodes.IR, null);
			}
			U.Clear();
			W = 0;
		}
		/// <summary>
		/// Like the pop methods, removal lowers the count W.
		/// </summary>
		public virtual void P(VAR R)
		{
			W--;
			GRR entryCell = (GRR) chf.O(R);
			GRR bucketCell = (GRR) L.O(R);
			chf.D(R, null);
			L.D(R, null);
			TAR bucket = (TAR) bucketCell.M;
			// The bucket stays in U even when left empty; the pop methods skip such buckets later.
			bucket.DR(entryCell);
		}
		public virtual VAR G()
		{
			return UR();
		}
		/// <summary>
		/// Clears both map entries of the popped node, so T reports false for it afterwards.
		/// </summary>
		public virtual VAR UR()
		{
			while (((TAR) U.H).P)
			{
				U.XR();
			}
			W--;
			VAR node = ((TAR) U.H).XL();
			L.D(node, null);
			chf.D(node, null);
			return node;
		}
		/// <summary>
		/// Same as UR but works from the tail bucket, so it yields a node of the highest level.
		/// </summary>
		public virtual VAR WR()
		{
			while (((TAR) U.LR).P)
			{
				U.SR();
			}
			W--;
			VAR node = ((TAR) U.LR).XL();
			L.D(node, null);
			chf.D(node, null);
			return node;
		}
		/// <summary>
		/// Uses the next bucket in U if there is one, or else appends a new bucket one level
		/// higher. The bucket-cell map is updated first, then the entry leaves its old bucket, and
		/// the new entry cell is stored last.
		/// </summary>
		public virtual void MR(VAR R)
		{
			GRR entryCell = (GRR) chf.O(R);
			GRR bucketCell = (GRR) L.O(R);
			FDL current = (FDL) bucketCell.M;
			TAR target = null;
			GRR next = bucketCell.U();
			if (next == null)
			{
				target = new FDL(current.R() + 1);
				L.D(R, U.J(target));
			}
			else
			{
				target = (TAR) next.M;
				L.D(R, next);
			}
			current.DR(entryCell);
			chf.D(R, target.V(R));
		}
		/// <summary>
		/// Mirror of MR: moves down one level, prepending a bucket one level lower when the node
		/// sits in the head bucket.
		/// </summary>
		public virtual void IR(VAR R)
		{
			GRR entryCell = (GRR) chf.O(R);
			GRR bucketCell = (GRR) L.O(R);
			FDL current = (FDL) bucketCell.M;
			TAR target = null;
			GRR previous = bucketCell.W();
			if (previous == null)
			{
				target = new FDL(current.R() - 1);
				L.D(R, U.V(target));
			}
			else
			{
				target = (TAR) previous.M;
				L.D(R, previous);
			}
			current.DR(entryCell);
			chf.D(R, target.V(R));
		}
		/// <summary>
		/// Largest VR over all nodes, never below 1; an empty graph gives 1.
		/// </summary>
		internal static int R(Graph R)
		{
			int max = 1;
			for (IRR nodes = R.CA(); nodes.Q; nodes.P())
			{
				max = System.Math.Max(max, nodes.IR.VR);
			}
			return max;
		}
		/// <summary>
		/// Value source for SR that ranks each node by its VR and accepts every node.
		/// </summary>
		internal class GDL : UB
		{
			public GDL()
			{
			}
			public override int F(object R)
			{
				return ((VAR) R).VR;
			}
			public override bool K(object R)
			{
				return true;
			}
		}
		internal class FDL : TAR
		{
			internal int chg;
			internal FDL(int R)
			{
				chg = R;
			}
			internal virtual int R()
			{
				return chg;
			}
		}
	}
	public class GZL : BXR
	{
		private BXR fallback;
		private object key;
		private Graph graph;
		private BXR provider;
		private HXR acceptor;
		/// <summary>
		/// No key is set here, so MR and JR throw until WR is called.
		/// </summary>
		public GZL(BXR R, BXR L)
		{
			fallback = L;
			provider = R;
			InitAcceptor(R);
		}
		public GZL(BXR R, Graph L, object S)
		{
			provider = R;
			WR(L, S);
			InitAcceptor(R);
		}
		/// <summary>
		/// Available only when the provider is an EXR; reads then go through the wrapper and writes
		/// go straight to the provider.
		/// </summary>
		public virtual HXR UR
		{
			get
			{
				if (acceptor == null)
				{
					throw new System.InvalidOperationException("wrapper must be of type DataAcceptor");
				}
				return acceptor;
			}
		}
		private void InitAcceptor(BXR R)
		{
			if (R is EXR)
			{
				acceptor = new CZL(this);
			}
		}
		public static GZL OR(Graph R, object L)
		{
			return new GZL((BXR) R.RL(), R, L);
		}
		/// <summary>
		/// Same as OR, but the provider comes from XL, the call DDL uses for its node maps.
		/// </summary>
		public static GZL KR(Graph R, object L)
		{
			return new GZL((BXR) R.XL(), R, L);
		}
		/// <summary>
		/// The previous registration under L becomes the fallback. If one existed, this wrapper
		/// replaces it; if not, the bare provider is registered, since there is nothing to fall
		/// back to.
		/// </summary>
		public virtual void WR(Graph R, object L)
		{
			if (L == null)
			{
				throw new System.ArgumentException("Key must be non-null!");
			}
			fallback = R.IR(L);
			key = L;
			graph = R;
			if (fallback != null)
			{
				R.ML(L);
				R.WL(L, this);
			}
			else
			{
				R.WL(L, provider);
			}
		}
		/// <summary>
		/// Removes whatever now sits under the key and re-registers the earlier provider; the key
		/// is left empty when there was none.
		/// </summary>
		public virtual void MR()
		{
			if (key == null)
			{
				throw new System.InvalidOperationException("Provider must have been wrapped previously!");
			}
			if (graph.IR(key) != null)
			{
				graph.ML(key);
			}
			if (fallback != null)
			{
				graph.WL(key, fallback);
			}
		}
		public virtual object O(object R)
		{
			object value = provider.O(R);
			if (value != null)
			{
				return value;
			}
			if (fallback != null)
			{
				return fallback.O(R);
			}
			return null;
		}
		public virtual bool K(object R)
		{
			throw new System.NotSupportedException("Object supported only!");
		}
		public virtual double G(object R)
		{
			throw new System.NotSupportedException("Object supported only!");
		}
		public virtual int F(object R)
		{
			throw new System.NotSupportedException("Object supported only!");
		}
		public virtual BXR IR
		{
			get
			{
				return fallback;
			}
		}
		public virtual BXR VR
		{
			get
			{
				return provider;
			}
		}
		/// <summary>
		/// Restores the key first, then hands the provider to AL or LL according to its type and
		/// drops every reference, so the wrapper can't be used afterwards.
		/// </summary>
		public virtual void JR()
		{
			MR();
			if (provider is KRR)
			{
				graph.AL((KRR) provider);
			}
			if (provider is NXR)
			{
				graph.LL((NXR) provider);
			}
			provider = null;
			fallback = null;
			graph = null;
		}
		private sealed class CZL : HXR
		{
			private readonly GZL owner;
			public CZL(GZL R)
			{
				owner = R;
			}
			/// <summary>
			/// This path reads through O on the wrapper (provider first, fallback second).
			/// </summary>
			public object O(object R)
			{
				return owner.O(R);
			}
			public int F(object R)
			{
				throw new System.InvalidOperationException("Only get(Object) may be used");
			}
			public double G(object R)
			{
				throw new System.InvalidOperationException("Only get(Object) may be used");
			}
			public bool K(object R)
			{
				throw new System.InvalidOperationException("Only get(Object) may be used");
			}
			/// <summary>
			/// Writes bypass the fallback, so a value written here shadows the fallback on later
			/// reads.
			/// </summary>
			public void D(object R, object L)
			{
				((EXR) owner.provider).D(R, L);
			}
			public void P(object R, int L)
			{
				throw new System.InvalidOperationException("Only set(Object) may be used");
			}
			public void Q(object R, double L)
			{
				throw new System.InvalidOperationException("Only set(Object) may be used");
			}
			public void Z(object R, bool L)
			{
				throw new System.InvalidOperationException("Only set(Object) may be used");
			}
		}
	}
	public class FZL : JKL
	{
		public FZL()
		{
		}
		public FZL(long R) : base(R)
		{
		}
		/// <summary>
		/// Value is bits mod R. When a nonnegative bits lies in the incomplete last block of R
		/// below the int limit, bits - value + (R - 1) overflows to negative and a fresh draw is
		/// taken, which avoids modulo bias.
		/// </summary>
		public override int S(int R)
		{
			if (R <= 0)
			{
				throw new System.ArgumentException("n must be positive");
			}
			int bits;
			int value;
			do
			{
				bits = L(31);
				value = bits % R;
			} while (bits - value + (R - 1) < 0);
			return value;
		}
		/// <summary>
		/// Partial Fisher-Yates over a pool of L up to S exclusive. It returns null when R &lt;= 0
		/// or the range holds fewer than R values. For R=2, L=5, S=8 the pool is {5,6,7}; drawing
		/// index 0 takes 5 and moves 7 into slot 0, so the next draw comes from {7,6}.
		/// </summary>
		public virtual int[] V(int R, int L, int S)
		{
			S--;
			int[] pool;
			int[] result = null;
			int count = S - L + 1;
			if (count >= R)
			{
				if (R <= 0)
				{
					return result;
				}
				pool = new int[count];
				result = new int[R];
				int i = 0;
				for (int value = L; i < count; i++, value++)
				{
					pool[i] = value;
				}
				int index;
				int picked = 0;
				int last = count - 1;
				while (picked < R)
				{
					index = this.S(last + 1);
					result[picked] = pool[index];
					if (index < last)
					{
						pool[index] = pool[last];
					}
					picked++;
					last--;
				}
			}
			return result;
		}
		/// <summary>
		/// Length R with exactly L random true slots, using V for distinct indices; L &lt;= 0 gives
		/// all false.
		/// </summary>
		public virtual bool[] J(int R, int L)
		{
			if (L > R)
			{
				throw new System.Exception("YRandom.getBoolArray( " + R + ", " + L + " )");
			}
			int[] indices = V(L, 0, R);
			bool[] flags = new bool[R];
			if (indices == null)
			{
				return flags;
			}
			int i = 0;
			while (i < indices.Length)
			{
				flags[indices[i]] = true;
				i++;
			}
			return flags;
		}
		/// <summary>
		/// Histogram of L draws over R slots; the counts sum to L.
		/// </summary>
		public virtual int[] T(int R, int L)
		{
			int[] counts = new int[R];
			int i = 0;
			while (i < L)
			{
				counts[S(counts.Length)]++;
				i++;
			}
			return counts;
		}
		/// <summary>
		/// Linear map of U(); when U() lies in [0,1), the result lies in [R, L).
		/// </summary>
		public virtual double U(double R, double L)
		{
			return U() * (L - R) + R;
		}
		/// <summary>
		/// Result lies in [R, L); when L &lt;= R, S throws.
		/// </summary>
		public virtual int S(int R, int L)
		{
			return S(L - R) + R;
		}
		/// <summary>
		/// A forward pass and then a backward pass, each swapping every slot with a position drawn
		/// over the whole array.
		/// </summary>
		public virtual void O(object[] R)
		{
			int i = 0;
			int k;
			for (; i < R.Length; i++)
			{
				int j = S(R.Length);
				object swap = R[i];
				R[i] = R[j];
				R[j] = swap;
			}
			for (k = R.Length - 1; k >= 0; k--)
			{
				int m = S(R.Length);
				object other = R[k];
				R[k] = R[m];
				R[m] = other;
			}
		}
	}
}
