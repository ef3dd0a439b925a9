/*
 * Pairs two nHe entries with a mutable integer that OX reports; Og always answers true and Ow
 * false.
 */
namespace l
{
	internal sealed class nHV : nHQ
	{
		internal int H;
		public nHV(nHe first, nHe second, int value) : base(first, second)
		{
			this.H = value;
		}
		internal override int OX()
		{
			return this.H;
		}
		internal void gM(int value)
		{
			this.H = value;
		}
		internal override bool Og()
		{
			return true;
		}
		internal override bool Ow()
		{
			return false;
		}
	}
}
