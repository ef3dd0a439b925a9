/*
 * NPA subclass that also stores a VAR in bax, read and set through the two R members; ToString
 * prints that VAR together with the inherited S.
 */
namespace A
{
	internal class XBA : NPA
	{
		protected VAR bax;
		public XBA():this((XBA) null, (FXR) null, (VAR) null)
		{
		}
		public XBA(XBA parent, FXR children, VAR node):base((NPA) parent, children)
		{
			bax = node;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual VAR R()
		{
			return bax;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void R(VAR node)
		{
			bax = node;
		}
		public override string ToString()
		{
			return "\n\nNode: " + bax + "\nDepth: " + S;
		}
	}
}
