/*
 * Node order for a tree built from a CCU, keyed by data collected from the CCU's edge lists. Each
 * node receives a key from the edges whose J end it is, nodes are bucket-sorted by that key into
 * the array r, and sI walks r instead of the graph. With r null it falls back to the CVB cursor.
 */
namespace H
{
	internal sealed class CVt:CVB
	{
		internal Ya[] r;
		public CVt()
		{
			r = null;
		}
		public CVt(CCU hcl):base(hcl.k())
		{
			r = null;
			// Indexed by node U; each edge folds its list's k value into the key of its J node.
			int[] keys = new int[J.R];
			CMV hlnl = hcl.G();
			while (hlnl.g)
			{
				CMK lnl = hlnl.f5();
				int choice = lnl.H().k;
				YU yes = lnl.H();
				while (yes.g)
				{
					YC edge = yes.v;
					keys[edge.J.U] = xU.At.r(keys[edge.J.U], choice, 25, 126);
					yes.e();
				}
				hlnl.e();
			}
			r = J.G();
			// Each key must lie below twice L, or the bucket index falls outside the array.
			Rq[] buckets = new Rq[J.L * 2];
			// Distribute nodes into buckets
			for (int i = 0; i < keys.Length; i++)
			{
				if (buckets[keys[i]] == null)
				{
					buckets[keys[i]] = new Rq();
				}
				// Pairs keys[i] with r[i], which requires that position i in J.G() holds the node
				// whose U is i.
				buckets[keys[i]].Add(r[i]);
			}
			// Filled from the back while ascending through buckets, so nodes with larger keys end
			// up first in r.
			int position = r.Length - 1;
			for (int i = 0; i < buckets.Length; i++)
			{
				if (buckets[i] != null)
				{
					for(CU it = buckets[i].k(); it.t; )
					{
						r[position--] = (Ya) it.v();
					}
				}
			}
		}
		protected override void sg()
		{
		}
		internal override CU sI()
		{
			if (r == null)
			{
				return base.sI();
			}
			else
			{
				return new CVt.NodeArrayCursor(this);
			}
		}
		private sealed class NodeArrayCursor:CU
		{
			internal int index;
			private readonly CVt owner;
			public NodeArrayCursor(CVt _enclosing)
			{
				owner = _enclosing;
				index = 0;
			}
			public bool HasNext
			{
				get
				{
					return index < owner.r.Length;
				}
			}
			public bool t
			{
				get
				{
					return HasNext;
				}
			}
			public object v()
			{
				index++;
				return owner.r[index - 1];
			}
			/// <summary>
			/// Left empty, so removal is silently ignored.
			/// </summary>
			public void O()
			{
			}
		}
	}
}
