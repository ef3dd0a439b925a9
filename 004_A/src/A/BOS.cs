using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// <summary> Implementor of XYS</summary>
	internal class BOS : XYS
	{
		public BOS():this(null, null, null)
		{
		}
		
		/// <summary>
		/// L is the graph node; it may be null, as for the root.
		/// </summary>
		public BOS(BOS S, MBE P, KSE L):base(S, P)
		{
			bax = L;
		}
		
		protected KSE bax;
		
		/*************************************
		* Here start the Access Methods      *
		***************************************/
		/// <summary> Returns the associated node.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual KSE S()
		{
			return bax;
		}
		
		/// <summary> Associate a node with this element of the tree.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  S(KSE S)
		{
			bax = S;
		}
		
		/*************************************
		* Here start the Other Methods       *
		***************************************/
		/// <summary> Returns a string representation for debugging purposes.</summary>
		public override string ToString()
		{
			// Lists the node and its depth, read from L.
			return "\n\nNode: " + bax + "\nDepth: " + L;
		}
	}
}
