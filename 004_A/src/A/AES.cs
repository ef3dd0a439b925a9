/*
 * Stores intervals in a static centered tree over a fixed set of split values, and reports each
 * stored interval that overlaps a query interval. A constructor builds the node skeleton once from
 * endpoint values. Z and Q then add or remove an interval at the highest node whose center it
 * spans, keeping it in two lists ordered by RES. M walks the tree with an explicit stack of right
 * children; the stack is held in a field and is empty again when M returns. Sentinel intervals at
 * the end of each non-empty list end the scans in M, and maxListSize records the longest list
 * seen.
 */
using BY;
using System;
using System.Collections;
using System.Text;
namespace A
{
	internal class AES : WU
	{
		/// <summary>
		/// With positive infinity in both ends, this sorts after every finite interval in a list
		/// ordered by ascending S, so once appended it stays last and stops M's scan of vc.
		/// </summary>
		private static readonly GU UpperSentinel = new GU(double.PositiveInfinity, double.PositiveInfinity, null, -1);
		/// <summary>
		/// With negative infinity, this sorts last in a list ordered by descending P, so it ends
		/// M's scan of vd.
		/// </summary>
		private static readonly GU LowerSentinel = new GU(double.NegativeInfinity, double.NegativeInfinity, null, -1);
		private static readonly RES LowComparer = new RES(true);
		private static readonly RES HighComparer = new RES(false);
		private TES root;
		private int nodeCount;
		private int lastId;
		/// <summary>
		/// Largest vc count seen, sentinel included; Q never lowers it.
		/// </summary>
		private int maxListSize;
		/// <summary>
		/// Shared by every M call; M's loop only ends once the stack is empty.
		/// </summary>
		private KES stack;
		public AES()
		{
			this.root = null;
			this.stack = null;
			this.nodeCount = 0;
			this.lastId = -1;
			this.maxListSize = 0;
		}
		public AES(MBE S)
		{
			// Gathers both endpoints of every interval in S, then copies them out through the
			// iterator into the array that Build splits.
			XAC values = new XAC();
			JU cursor = S.JE();
			while (cursor.O)
			{
				GU interval = ((YU)cursor.SE).L();
				values.M(interval.S);
				values.M(interval.P);
				cursor.G();
			}
			double[] sorted = new double[values.get_Count()];
			HG iterator = values.HE();
			for (int i = 0; i < sorted.Length; i++)
			{
				sorted[i] = MAC.V((IConvertible)iterator.Z());
			}
			MAC.S();
			this.nodeCount = 0;
			this.lastId = 0;
			this.maxListSize = 0;
			this.stack = new KES();
			if (sorted.Length != 0)
			{
				this.root = new TES();
				this.Build(sorted, 0, sorted.Length, this.root);
			}
			else
			{
				this.root = null;
			}
			MAC.S();
		}
		public AES(double[] S)
		{
			this.nodeCount = 0;
			this.lastId = 0;
			this.maxListSize = 0;
			this.stack = new KES();
			if (S.Length == 0)
			{
				this.root = null;
				return;
			}
			this.root = new TES();
			this.Build(S, 0, S.Length, this.root);
		}
		/// <summary>
		/// Builds the subtree for count values starting at start, counting each node. A single
		/// value makes a leaf that sets only vb and keeps null lists and children; M tests for this
		/// to stop descending. Otherwise the center is the mean of the two middle values. For count
		/// 5 from 0, middle is 2 and vb is (v2+v3)/2; the left child takes v0..v2 and the right
		/// takes v3..v4. For count 4, middle is 1 and each side gets two values.
		/// </summary>
		private void Build(double[] values, int start, int count, TES node)
		{
			this.nodeCount++;
			if (count == 1)
			{
				node.vb = values[start];
				return;
			}
			int middle = start + (count - 1) / 2;
			node.vb = (values[middle] + values[middle + 1]) * 0.5;
			node.vc = new VES(LowComparer);
			node.vd = new VES(HighComparer);
			node.ve = new TES();
			node.vf = new TES();
			this.Build(values, start, (count + 1) / 2, node.ve);
			this.Build(values, middle + 1, count / 2, node.vf);
		}
		/// <summary>
		/// Supplies ids for WriteGml; under the default constructor lastId stays -1, so every id
		/// returned is -1.
		/// </summary>
		private int NextId()
		{
			if (this.lastId != -1)
			{
				this.lastId++;
			}
			return this.lastId;
		}
		/// <summary>
		/// maxListSize counts the sentinel, so this is the most intervals ever held by one node, or
		/// -1 if none was added.
		/// </summary>
		public virtual int P()
		{
			return this.maxListSize - 1;
		}
		/// <summary>
		/// Descends while the interval lies wholly on one side of a center: left when its P is
		/// below the center, right when its S is above it. It stops at the first node whose center
		/// it spans. Adding the first interval to a node also appends both sentinels, which sort
		/// last in their lists.
		/// </summary>
		public virtual void Z(GU S)
		{
			TES node = this.root;
			while (true)
			{
				double center = node.vb;
				if (S.P < center)
				{
					node = node.ve;
				}
				else if (S.S > center)
				{
					node = node.vf;
				}
				else
				{
					break;
				}
			}
			node.P(S);
			if (node.vc.get_Count() == 1)
			{
				node.vc.P(UpperSentinel);
				node.vd.P(LowerSentinel);
			}
			if (node.vc.get_Count() > this.maxListSize)
			{
				this.maxListSize = node.vc.get_Count();
			}
		}
		/// <summary>
		/// Finds the node the same way as Z. When one entry is left in vc after removal, that entry
		/// is the sentinel, so both sentinels are located and passed to CS.
		/// </summary>
		public virtual void Q(GU S)
		{
			TES node = this.root;
			while (true)
			{
				double center = node.vb;
				if (S.P < center)
				{
					node = node.ve;
				}
				else if (S.S > center)
				{
					node = node.vf;
				}
				else
				{
					break;
				}
			}
			node.S(S);
			if (node.vc.get_Count() != 1)
			{
				return;
			}
			int index = node.vc.IndexOf(UpperSentinel);
			if (index >= 0)
			{
				node.vc.CS(index);
			}
			index = node.vd.IndexOf(LowerSentinel);
			if (index >= 0)
			{
				node.vd.CS(index);
			}
		}
		/// <summary>
		/// Reports, through P.V with the query's T and each hit's T, every stored interval
		/// overlapping the query's S..P range. Left of a center, vc is scanned in ascending S while
		/// S &lt;= high. Right of it, vd is scanned in descending P while P &gt;= low. The sentinel
		/// ends each scan. When the query spans the center, every entry but the sentinel matches;
		/// the right child is pushed and the walk goes left.
		/// </summary>
		public virtual void M(GU S, HU P)
		{
			double low = S.S;
			double high = S.P;
			object data = S.T;
			TES node = this.root;
			while (node != null || !this.stack.P())
			{
				if (node == null)
				{
					node = this.stack.S();
				}
				double center = node.vb;
				if (high < center)
				{
					VES list = node.vc;
					if (list.get_Count() > 0)
					{
						int index = 0;
						GU interval = (GU)list.NS(index);
						while (high >= interval.S)
						{
							P.V(data, interval.T);
							interval = (GU)list.NS(++index);
						}
					}
					// A leaf holds no intervals, so null ends this branch and the next pass pops
					// the stack.
					node = node.ve.vc == null ? null : node.ve;
				}
				else if (low > center)
				{
					VES list = node.vd;
					if (list.get_Count() > 0)
					{
						int index = 0;
						GU interval = (GU)list.NS(index);
						while (low <= interval.P)
						{
							P.V(data, interval.T);
							interval = (GU)list.NS(++index);
						}
					}
					node = node.vf.vc == null ? null : node.vf;
				}
				else
				{
					VES list = node.vc;
					// Subtracting 1 leaves out the trailing sentinel; an empty list gives a bound
					// of -1 and no iterations.
					for (int i = 0; i < list.get_Count() - 1; i++)
					{
						GU interval = (GU)list.NS(i);
						P.V(data, interval.T);
					}
					if (node.vf.vc != null)
					{
						this.stack.S(node.vf);
					}
					node = node.ve.vc == null ? null : node.ve;
				}
			}
		}
		/// <summary>
		/// Appends one GML node block for this node and, unless parentId is 0, an edge from the
		/// parent, then recurses into the left and right children with ids from NextId.
		/// </summary>
		private void WriteGml(TES node, int id, int parentId, StringBuilder nodes, StringBuilder edges)
		{
			nodes.Append("\tnode\n\t[\n\t\tid\t" + id + "\n\t\tlabel\t\"" + node.ToString() + "\"\n\t]\n");
			if (parentId != 0)
			{
				edges.Append("\tedge\n\t[\n\t\tsource\t" + parentId + "\n\t\ttarget\t" + id + "\n\t\tlabel\t\"\"\n\t]\n");
			}
			TES child = node.ve;
			if (child != null)
			{
				this.WriteGml(child, this.NextId(), id, nodes, edges);
			}
			child = node.vf;
			if (child != null)
			{
				this.WriteGml(child, this.NextId(), id, nodes, edges);
			}
		}
		/// <summary>
		/// Tree node. Build fills vb with a split value. Internal nodes also get vc and vd lists
		/// under LowComparer and HighComparer, plus children ve and vf; leaves keep all four null.
		/// </summary>
		internal class TES
		{
			protected internal double vb;
			protected internal VES vc;
			protected internal VES vd;
			protected internal TES ve;
			protected internal TES vf;
			public TES()
			{
				this.vb = 0.0;
				this.vc = null;
				this.vd = null;
				this.ve = null;
				this.vf = null;
			}
			/// <summary>
			/// When P is false the node gets its own comparers and lists; when it is true they stay
			/// null, as in a leaf built by Build.
			/// </summary>
			public TES(double S, bool P) : this()
			{
				this.vb = S;
				if (!P)
				{
					this.vc = new VES(new RES(true));
					this.vd = new VES(new RES(false));
				}
			}
			public virtual double P()
			{
				return this.vb;
			}
			public virtual void S(double S)
			{
				this.vb = S;
			}
			public virtual A.AES.TES S()
			{
				return this.ve;
			}
			public virtual void P(A.AES.TES S)
			{
				this.ve = S;
			}
			public virtual A.AES.TES R()
			{
				return this.vf;
			}
			public virtual void S(A.AES.TES S)
			{
				this.vf = S;
			}
			public virtual VES L()
			{
				return this.vc;
			}
			public virtual void P(VES S)
			{
				this.vc = S;
			}
			public virtual VES T()
			{
				return this.vd;
			}
			public virtual void S(VES S)
			{
				this.vd = S;
			}
			/// <summary>
			/// Inserts into both lists; false means at least one list already held an entry
			/// comparing equal, while the other insert still happened.
			/// </summary>
			public virtual bool P(GU S)
			{
				bool result = true;
				bool addedLow = this.vc.P(S);
				bool addedHigh = this.vd.P(S);
				if (!addedLow || !addedHigh)
				{
					result = false;
				}
				return result;
			}
			/// <summary>
			/// Looks the interval up in each list independently; false if it was missing from
			/// either one.
			/// </summary>
			public virtual bool S(GU S)
			{
				bool result = true;
				int index = this.vc.IndexOf(S);
				bool removedLow = index >= 0;
				if (removedLow)
				{
					this.vc.CS(index);
				}
				index = this.vd.IndexOf(S);
				bool removedHigh = index >= 0;
				if (removedHigh)
				{
					this.vd.CS(index);
				}
				if (!removedLow || !removedHigh)
				{
					result = false;
				}
				return result;
			}
			/// <summary>
			/// Shows the center and both lists, writing "empty" for a null list.
			/// </summary>
			public override string ToString()
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("SV:  ").Append(this.P()).Append("\n");
				stringBuilder.Append("IL:  ");
				VES list = this.L();
				if (list != null)
				{
					for (int i = 0; i < list.get_Count(); i++)
					{
						GU interval = (GU)list.NS(i);
						stringBuilder.Append("[").Append(interval.S).Append(",").Append(interval.P).Append("], ");
					}
					stringBuilder.Length -= 2;
				}
				else
				{
					stringBuilder.Append("empty");
				}
				stringBuilder.Append("\n");
				stringBuilder.Append("IR:  ");
				list = this.T();
				if (list != null)
				{
					for (int i = 0; i < list.get_Count(); i++)
					{
						GU interval = (GU)list.NS(i);
						stringBuilder.Append("[").Append(interval.S).Append(",").Append(interval.P).Append("], ");
					}
					stringBuilder.Length -= 2;
				}
				else
				{
					stringBuilder.Append("empty");
				}
				return stringBuilder.ToString();
			}
		}
		/// <summary>
		/// Orders intervals by ascending S, or by descending P when byLow is false, breaking ties
		/// by L in the same direction. Only equal keys with equal L give 0, which VES treats as
		/// already present.
		/// </summary>
		internal class RES : IComparer
		{
			public const bool S = true;
			public const bool P = false;
			private bool byLow;
			public RES(bool S)
			{
				this.byLow = S;
			}
			public virtual int Compare(object o1, object o2)
			{
				double high1 = ((GU)o1).P;
				double high2 = ((GU)o2).P;
				double low1 = ((GU)o1).S;
				double low2 = ((GU)o2).S;
				int id1 = ((GU)o1).L;
				int id2 = ((GU)o2).L;
				if (this.byLow)
				{
					if (low1 < low2)
					{
						return -1;
					}
					if (low1 > low2)
					{
						return 1;
					}
					if (id1 < id2)
					{
						return -1;
					}
					if (id1 > id2)
					{
						return 1;
					}
				}
				else
				{
					if (high1 < high2)
					{
						return 1;
					}
					if (high1 > high2)
					{
						return -1;
					}
					if (id1 < id2)
					{
						return 1;
					}
					if (id1 > id2)
					{
						return -1;
					}
				}
				return 0;
			}
		}
		/// <summary>
		/// Linked stack of nodes used by M; popping takes the node from the top FES entry and moves
		/// top to that entry's S.
		/// </summary>
		internal class KES
		{
			private int count;
			private FES top;
			public KES()
			{
				this.count = 0;
				this.top = null;
			}
			public virtual void S(A.AES.TES S)
			{
				FES previous = this.top;
				this.top = new FES(S);
				this.top.S = previous;
				this.count++;
			}
			public virtual A.AES.TES S()
			{
				FES entry = this.top;
				this.top = entry.S;
				this.count--;
				return entry.P;
			}
			/// <summary>
			/// True when nothing is left to pop.
			/// </summary>
			public virtual bool P()
			{
				return this.count <= 0;
			}
		}
		internal class FES
		{
			protected internal FES S;
			protected internal A.AES.TES P;
			public FES()
			{
				this.S = null;
				this.P = null;
			}
			public FES(A.AES.TES S)
			{
				this.S = null;
				this.P = S;
			}
		}
		/// <summary>
		/// List kept in the order of its comparer, or of the elements' own CompareTo when none is
		/// given.
		/// </summary>
		internal class VES : IES
		{
			private const int InitialCapacity = 1;
			private IComparer comparer;
			public VES() : base(InitialCapacity)
			{
				this.comparer = null;
			}
			public VES(IComparer S) : base(InitialCapacity)
			{
				this.comparer = S;
			}
			/// <summary>
			/// Inserts at the position the search reports, which keeps the order; an element
			/// comparing equal to one present is not added and false is returned.
			/// </summary>
			public virtual bool P(object S)
			{
				int index = this.S(S);
				if (index < 0)
				{
					// Turns the encoded miss back into the insertion point: -4 becomes 3.
					index = -(index + 1);
					this.M(index, S);
					return true;
				}
				return false;
			}
			public override bool Remove(object o)
			{
				int index = this.S(o);
				if (index > -1)
				{
					this.CS(index);
					return true;
				}
				return false;
			}
			/// <summary>
			/// Binary search returning the index of an equal element, or -(insertion point + 1) on
			/// a miss, so the result is negative only when the element is absent. Searching past
			/// three elements ends with low 3 and returns -4.
			/// </summary>
			public virtual int S(object S)
			{
				int low = 0;
				int high = this.get_Count() - 1;
				while (low <= high)
				{
					int middle = (low + high) / 2;
					object element = this.NS(middle);
					int order;
					if (this.comparer != null)
					{
						order = this.comparer.Compare(element, S);
					}
					else
					{
						order = ((IComparable)element).CompareTo(S);
					}
					if (order < 0)
					{
						low = middle + 1;
					}
					else
					{
						if (order <= 0)
						{
							return middle;
						}
						high = middle - 1;
					}
				}
				return -(low + 1);
			}
		}
	}
}
