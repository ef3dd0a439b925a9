/*
 * Node of a binary tree holding a data object U and an sbyte W, with zo pointing back to the
 * parent.
 */
namespace A
{
	internal class WSA
	{
		internal WSA zo;
		internal WSA zp;
		internal WSA S;
		internal object U;
		internal sbyte W;
		public WSA(object data)
		{
			this.U = data;
		}
		/// <summary>
		/// R(WSA) fills the child read by L(), and L(WSA) fills the one read by R(). Each also sets
		/// the child's zo.
		/// </summary>
		internal virtual void R(WSA child)
		{
			this.zp = child;
			if (child != null)
			{
				child.zo = this;
			}
		}
		internal virtual void L(WSA child)
		{
			this.S = child;
			if (child != null)
			{
				child.zo = this;
			}
		}
		public virtual WSA L()
		{
			return this.zp;
		}
		public virtual WSA R()
		{
			return this.S;
		}
		public override string ToString()
		{
			return this.U.ToString() + " / " + this.W;
		}
	}
}
