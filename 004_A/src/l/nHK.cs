/*
 * Associates values with graph nodes. x stores into a private table, l reads back by key, and nl
 * accepts only DH keys.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace l
{
	internal sealed class nHK : pO
	{
		private ps values;
		public nHK()
		{
			this.values = new ps();
		}
		public override bool nl(object key)
		{
			return key is DH;
		}
		public override object l(object key)
		{
			return this.values.nX(key);
		}
		public void x(DH node, object value)
		{
			this.values.B(node, value);
		}
	}
}
