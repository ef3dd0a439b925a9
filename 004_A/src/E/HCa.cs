/*
 * A tree ordering that walks the array r in array order once r is set. While r is null, it uses
 * the node iteration inherited from HCo.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace E
{
	internal sealed class HCa : HCo
	{
		internal SN[] r;
		public HCa()
		{
			this.r = null;
		}
		protected override void Is()
		{
		}
		internal override SI IJ()
		{
			if (this.r == null)
			{
				return base.IJ();
			}
			return new HCa.pKh(this);
		}
		private sealed class pKh : SI
		{
			internal int index;
			private readonly HCa ordering;
			public pKh(HCa ordering)
			{
				this.ordering = ordering;
				this.index = 0;
			}
			public bool HasNext
			{
				get
				{
					return this.index < this.ordering.r.Length;
				}
			}
			public object F()
			{
				// Advancing first and then reading r[index - 1] returns the element the cursor was
				// on. Removal through e is ignored here rather than refused.
				this.index++;
				return this.ordering.r[this.index - 1];
			}
			public void e()
			{
			}
		}
	}
}
