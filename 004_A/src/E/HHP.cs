/*
 * Keeps graph nodes in buckets by integer level, held in bsl in ascending order with no gap in
 * levels between neighbours. Map P gives each node its entry inside its bucket, and map g gives
 * the bsl cell of that bucket, so a node can be moved or removed without searching. Every change
 * must update both maps, and j counts the queued nodes.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace E
{
	public partial class HHP : WX
	{
		internal Sa P;
		internal Sa g;
		internal zaldaNia.jalsaTro.Algorithms.Graph V;
		internal int j;
		public HHP(zaldaNia.jalsaTro.Algorithms.Graph a)
		{
			this.V = a;
			this.P = a.RY();
			this.g = a.RY();
			this.bsl = new ai();
			this.j = 0;
		}
		public HHP(zaldaNia.jalsaTro.Algorithms.Graph a, HF b, int c, int d) : this(a, b, c, d, null)
		{
		}
		public HHP(zaldaNia.jalsaTro.Algorithms.Graph a, HF b, int c, int d, HF e) : this(a)
		{
			this.f(b, c, d, e);
		}
		/// <summary>
		/// Fills one bucket per level b..c with each node that d accepts (every node when d is
		/// null), placed by a.y(node). A level outside b..c indexes past the array. The buckets,
		/// empty ones included, are appended to bsl only after filling, so each member's cell can
		/// be recorded.
		/// </summary>
		internal virtual void f(HF a, int b, int c, HF d)
		{
			SS[] levels = new SS[c - b + 1];
			for (int level = b; level <= c; level++)
			{
				levels[level - b] = new HHP.pDK(level);
			}
			So nodes = this.V.Rt();
			while (nodes.m)
			{
				SN node = nodes.w;
				if (d == null || d.V(node))
				{
					this.P.q(node, levels[a.y(node) - b].G(node));
					this.j++;
				}
				nodes.J();
			}
			for (int i = 0; i < levels.Length; i++)
			{
				SS bucket = levels[i];
				Hu cell = this.bsl.X(bucket);
				So members = bucket.D();
				while (members.m)
				{
					this.g.q(members.w, cell);
					members.J();
				}
			}
		}
		public virtual void Hc()
		{
			this.V.oc(this.g);
			this.V.oc(this.P);
		}
		public virtual bool G()
		{
			return this.j == 0;
		}
		public virtual bool eg(SN a)
		{
			return this.g.q(a) != null;
		}
		public virtual int Q()
		{
			return this.j;
		}
		/// <summary>
		/// Inserts at level b. On an empty queue a single bucket is made. Below the lowest level,
		/// buckets are prepended one level at a time, e.g. levels 3..5 with b = 1 add 2 and then 1;
		/// above the highest level, buckets are appended the same way. Otherwise a linear scan
		/// finds the matching bucket.
		/// </summary>
		public virtual void ga(SN a, int b)
		{
			this.j++;
			HHP.pDK bucket;
			if (this.bsl.g)
			{
				bucket = new HHP.pDK(b);
				this.A(this.bsl.G(bucket), bucket.X(a), a);
				return;
			}
			bucket = (HHP.pDK)this.bsl.P;
			if (bucket.D() > b)
			{
				while (bucket.D() > b)
				{
					bucket = new HHP.pDK(bucket.D() - 1);
					this.bsl.G(bucket);
				}
				this.A(this.bsl.q, bucket.X(a), a);
				return;
			}
			bucket = (HHP.pDK)this.bsl.R;
			if (bucket.D() < b)
			{
				while (bucket.D() < b)
				{
					bucket = new HHP.pDK(bucket.D() + 1);
					this.bsl.X(bucket);
				}
				this.A(this.bsl.V, bucket.X(a), a);
				return;
			}
			Hu cell = this.bsl.q;
			while (cell != null)
			{
				bucket = (HHP.pDK)cell.i;
				if (bucket.D() == b)
				{
					break;
				}
				cell = cell.R();
			}
			this.A(cell, bucket.X(a), a);
		}
		private void A(Hu a, Hu b, SN c)
		{
			this.g.q(c, a);
			this.P.q(c, b);
		}
		/// <summary>
		/// Steps the node down one level at a time through G until it reaches b; a b at or above
		/// the current level does nothing.
		/// </summary>
		public virtual void gv(SN a, int b)
		{
			Hu entry = (Hu)this.P.q(a);
			Hu cell = (Hu)this.g.q(a);
			HHP.pDK bucket = (HHP.pDK)cell.i;
			for (int i = bucket.D(); i > b; i--)
			{
				this.G(a);
			}
		}
		public virtual int eH(SN a)
		{
			Hu cell = (Hu)this.g.q(a);
			HHP.pDK bucket = (HHP.pDK)cell.i;
			return bucket.D();
		}
		/// <summary>
		/// Steps the node up one level at a time through B; a b at or below the current level does
		/// nothing.
		/// </summary>
		public virtual void O(SN a, int b)
		{
			Hu entry = (Hu)this.P.q(a);
			Hu cell = (Hu)this.g.q(a);
			HHP.pDK bucket = (HHP.pDK)cell.i;
			for (int i = bucket.D(); i < b; i++)
			{
				this.B(a);
			}
		}
		public virtual SN B()
		{
			while (((SS)this.bsl.P).g)
			{
				this.bsl.u();
			}
			return ((SS)this.bsl.P).L();
		}
		public virtual void HT()
		{
			this.bsl.Clear();
			this.Hc();
			this.P = this.V.RY();
			this.g = this.V.RY();
			this.j = 0;
		}
		/// <summary>
		/// Unlinks the node from its bucket and decrements the count j.
		/// </summary>
		public virtual void L(SN a)
		{
			Hu entry = (Hu)this.P.q(a);
			Hu cell = (Hu)this.g.q(a);
			// Both map entries are cleared, so eg then reports the node as absent.
			this.P.q(a, null);
			this.g.q(a, null);
			SS bucket = (SS)cell.i;
			bucket.HW(entry);
			this.j--;
		}
		public virtual SN HX()
		{
			return this.i();
		}
		/// <summary>
		/// Discards empty buckets from the low end, then takes a node from the lowest non-empty
		/// bucket and clears its map entries.
		/// </summary>
		public virtual SN i()
		{
			while (((SS)this.bsl.P).g)
			{
				this.bsl.u();
			}
			this.j--;
			SN node = ((SS)this.bsl.P).L();
			this.g.q(node, null);
			this.P.q(node, null);
			return node;
		}
		public virtual SN YH()
		{
			while (((SS)this.bsl.R).g)
			{
				this.bsl.B();
			}
			this.j--;
			SN node = ((SS)this.bsl.R).L();
			this.g.q(node, null);
			this.P.q(node, null);
			return node;
		}
		/// <summary>
		/// Moves the node one level up, into the next bucket, which contiguity makes exactly one
		/// level higher, or into a new bucket at level + 1 appended when none exists.
		/// </summary>
		public virtual void B(SN a)
		{
			Hu entry = (Hu)this.P.q(a);
			Hu cell = (Hu)this.g.q(a);
			HHP.pDK bucket = (HHP.pDK)cell.i;
			SS target;
			Hu next;
			if ((next = cell.R()) == null)
			{
				target = new HHP.pDK(bucket.D() + 1);
				this.g.q(a, this.bsl.X(target));
			}
			else
			{
				target = (SS)next.i;
				this.g.q(a, next);
			}
			bucket.HW(entry);
			this.P.q(a, target.G(a));
		}
		public virtual void G(SN a)
		{
			Hu entry = (Hu)this.P.q(a);
			Hu cell = (Hu)this.g.q(a);
			HHP.pDK bucket = (HHP.pDK)cell.i;
			SS target;
			Hu previous;
			if ((previous = cell.h()) == null)
			{
				target = new HHP.pDK(bucket.D() - 1);
				this.g.q(a, this.bsl.G(target));
			}
			else
			{
				target = (SS)previous.i;
				this.g.q(a, previous);
			}
			bucket.HW(entry);
			this.P.q(a, target.G(a));
		}
	}
}
