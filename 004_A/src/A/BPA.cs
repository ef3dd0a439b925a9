/*
 * Keeps an NPA in bas and returns it from I(). W() and R(filter) create SBA objects over this
 * instance, and L and R(SBA) just call L() and R() on their argument.
 */
namespace A
{
	internal class BPA : EQA
	{
		protected NPA bas;
		public BPA()
		{
		}
		public BPA(NPA root):base()
		{
			bas = root;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual KQA I()
		{
			return bas;
		}
		public virtual void R(NPA root)
		{
			bas = root;
		}
		public virtual void L(NPA node)
		{
			node.L();
		}
		public virtual SBA W()
		{
			return new SBA(this);
		}
		public virtual SBA R(BQA filter)
		{
			SBA iterator = new SBA(this);
			iterator.R(filter);
			return iterator;
		}
		public virtual void R(SBA iterator)
		{
			iterator.R();
		}
	}
}
