using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary> base-class for cluster Tree traversal using a callback-object.</summary>
	internal class OYS : GHS
	{
		public OYS()
		{
		}
		
		public OYS(XYS S)
		{
			// The node passed here becomes the current node returned by F.
			bas = S;
		}
		
		protected XYS bas;
		
		/// <summary> Returns the current node</summary>
		/// <returns> the current node
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual IHS F()
		{
			return bas;
		}
		
		/// <summary> Sets the current node</summary>
		public virtual void S(XYS S)
		{
			bas = S;
		}
		
		public virtual void P(XYS S)
		{
			S.P();
		}
		
		public virtual NOS R()
		{
			// Each call creates a fresh walker over this tree.
			NOS ret = new NOS(this);
			return ret;
		}
		
		public virtual NOS S(OHS S)
		{
			NOS ret = new NOS(this);
			ret.S(S);
			return ret;
		}
		
		public virtual void S(NOS S)
		{
			S.S();
		}
	}
}
