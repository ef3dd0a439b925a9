/*
 * Node ordering that, when built from an niK, lists nodes by a rank taken from its items' edges,
 * highest rank first. Without that array it falls back to the inherited node order.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	internal sealed class nHl : nHB
	{
		internal DH[] L;
		public nHl()
		{
			this.L = null;
		}
		public nHl(niK source) : base(source.k())
		{
			this.L = null;
			// One slot per node index k; each edge combines its item's edge count V into the slot
			// of its d node through HQ.u.
			int[] ranks = new int[m.R];
			nsz itemCursor = source.t();
			while (itemCursor.r)
			{
				nif item = itemCursor.hd();
				int size = item.r().V;
				for (Di edgeCursor = item.r(); edgeCursor.r; edgeCursor.e())
				{
					Dp edge = edgeCursor.T;
					ranks[edge.d.k] = HQ.u(ranks[edge.d.k], size, 155, 136);
				}
				itemCursor.e();
			}
			// L starts in m.EE() order, so bucketing index i with ranks[i] keeps each node paired
			// with its own rank.
			this.L = m.EE();
			nH[] buckets = new nH[m.C * 2];
			for (int i = 0; i < ranks.Length; i++)
			{
				if (buckets[ranks[i]] == null)
				{
					buckets[ranks[i]] = new nH();
				}
				buckets[ranks[i]].Add(this.L[i]);
			}
			// Buckets drain in rising rank while L fills from its end, so ranks 0, 2, 1 for nodes
			// 0, 1, 2 give L as node 1, node 2, node 0. Every rank must be below m.C*2.
			int position = this.L.Length - 1;
			for (int j = 0; j < buckets.Length; j++)
			{
				if (buckets[j] != null)
				{
					DV bucketCursor = buckets[j].n();
					while (bucketCursor.J)
					{
						this.L[position] = (DH)bucketCursor.i();
						position--;
					}
				}
			}
		}
		protected override void OH()
		{
		}
		internal override DV Oe()
		{
			// L stays null after the parameterless constructor, so the inherited order is used.
			if (this.L == null)
			{
				return base.Oe();
			}
			return new nHl.SortedNodeEnumerator(this);
		}
		private sealed class SortedNodeEnumerator : DV
		{
			internal int position;
			private readonly nHl owner;
			public bool HasNext
			{
				get
				{
					return this.position < this.owner.L.Length;
				}
			}
			public SortedNodeEnumerator(nHl owner)
			{
				this.owner = owner;
				this.position = 0;
			}
			public object i()
			{
				this.position++;
				return this.owner.L[this.position - 1];
			}
			public void s()
			{
			}
		}
	}
}
