/*
 * Abstract base that keeps a list v and two references, U and I, for subclasses, which must
 * implement UT. e() returns vm.G(v) rather than the field, UA replaces the list's contents with
 * those of a, and Jq does nothing unless overridden.
 */
namespace T
{
	internal abstract class Yvp : YvY
	{
		public abstract void UT(YYD p0);
		protected vk v;
		protected Yvf U;
		protected Yvv I;
		[System.Runtime.CompilerServices.SpecialName]
		public virtual vk e()
		{
			return vm.G(this.v);
		}
		public virtual void UA(vk a)
		{
			this.v.Clear();
			this.v.p(a);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Yvf c()
		{
			return this.U;
		}
		public virtual void UD(Yvf a)
		{
			this.U = a;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Yvv d()
		{
			return this.I;
		}
		public virtual void UZ(Yvv a)
		{
			this.I = a;
		}
		public virtual void Jq()
		{
		}
		public Yvp()
		{
			this.v = new vv();
		}
	}
}
