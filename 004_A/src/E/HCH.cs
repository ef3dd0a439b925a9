/*
 * An edge made without original edges. It carries a settable weight that IT reports in place of
 * the base value 1, with IU fixed to true and IX to false.
 */
namespace E
{
	internal sealed class HCH : HqM
	{
		internal int Y;
		public HCH(HqX source, HqX target, int weight) : base(source, target)
		{
			this.Y = weight;
		}
		internal override int IT()
		{
			return this.Y;
		}
		internal void kR(int weight)
		{
			this.Y = weight;
		}
		internal override bool IU()
		{
			return true;
		}
		internal override bool IX()
		{
			return false;
		}
	}
}
