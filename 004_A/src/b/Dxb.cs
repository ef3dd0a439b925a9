/*
 * Builds a node order from a partition. Each node gets a key folded from the keys of the groups
 * whose edges start at it, nodes are bucketed by key, and W is refilled from its end in bucket
 * order. sN then iterates W instead of the base cursor.
 */
using System;

namespace B{
#pragma warning disable
	internal sealed class Dxb : DxH
	{
		private sealed class ArrayNodeIterator:wq
		{
			private readonly Dxb owner;
			
			public ArrayNodeIterator(Dxb owner)
			{
				this.owner = owner; 
				this.n = 0;
			}

			internal int n;

			public bool M
			{
				get
				{
					return n < owner.W.Length;
				}
			}

			public object m()
			{
				this.n++;
				
				return owner.W[n - 1];
			}

			public void C()
			{
			}
		}

		internal wG[] W;

		public Dxb()
		{
			W = null;
		}
		
		public Dxb(DVq partition) : base(partition.k())
		{
			W = null;

			int[] keys = new int[U.y];
			
			DUi groups = ((zx) partition).Y();
			while (groups.C)
			{
				DUK group = groups.hd();
				int key = group.h().u;
				
				wD edges = group.h();
				while (edges.C)
				{
					Dz edge = edges.b;
					keys[edge.M.e] = DK.dT.k(keys[edge.M.e], key, 418, 417);
					edges.T();
				}
				
				groups.T();
			}
			W = U.Ou();
			Dx[] buckets = new Dx[U.b * 2];
			// The node at position i of W is paired with keys[i], and every key must lie below U.b
			// * 2; a node with no edge in any group keeps key 0.
			for (int i = 0; i < keys.Length; i++)
			{
				if (buckets[keys[i]] == null)
				{
					buckets[keys[i]] = new Dx();
				}
				buckets[keys[i]].Add((Object) W[i]);
			}
			
			// For example, buckets 0 = {a, b} and 2 = {c} give W[2] = a, W[1] = b and W[0] = c.
			int last = W.Length - 1;
			for (int k = 0; k < buckets.Length; k++)
			{
				if (buckets[k] == null)
				{
					continue;
				}
				wq iterator = buckets[k].B();
				while (iterator.M)
				{
					W[last--] = (wG) iterator.m();
				}
			}
		}
		
		protected override void sF()
		{
		}
		
		internal override wq sN()
		{
			if (W == null)
			{
				return base.sN();
			}
			else
			{
				return new ArrayNodeIterator(this);
			}
		}
	}
}
