/*
 * Supplies iterators for a tree ordering. kF walks the edges of one node through the cursor from
 * node.pe(), and IJ walks the nodes through the cursor from S.Rt(). Both iterators read the
 * current item before advancing the cursor, and both refuse removal with NotSupportedException.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;
namespace E
{
	internal class HCo : Hqd
	{
		internal HCo()
		{
		}
		internal HCo(Graph graph) : base(graph)
		{
		}
		protected override void Is()
		{
		}
		internal override SI kF(SN node)
		{
			return new HCo.pKe(node);
		}
		internal override SI IJ()
		{
			return new HCo.pKB(this);
		}
		private sealed class pKe : SI
		{
			internal SH cursor;
			private readonly SN node;
			public pKe(SN node)
			{
				this.node = node;
				this.cursor = node.pe();
			}
			public bool HasNext
			{
				get
				{
					return this.cursor.m;
				}
			}
			public object F()
			{
				// The edge must be read before J moves the cursor, or the first edge would be
				// skipped.
				HZ edge = this.cursor.s;
				this.cursor.J();
				return edge;
			}
			public void e()
			{
				throw new NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
		private sealed class pKB : SI
		{
			internal So cursor;
			private readonly HCo ordering;
			public pKB(HCo ordering)
			{
				this.ordering = ordering;
				this.cursor = this.ordering.S.Rt();
			}
			public bool HasNext
			{
				get
				{
					return this.cursor.m;
				}
			}
			public object F()
			{
				SN node = this.cursor.w;
				this.cursor.J();
				return node;
			}
			public void e()
			{
				throw new NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
	}
}
