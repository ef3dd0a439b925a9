/*
 * Holds shared state for Fru implementations: a list V of items, a canceller bwe and port
 * allocations bwf, each with a getter and a setter. It also has an empty st hook, and fI is left
 * for subclasses to implement.
 */
namespace t
{
	/// <summary>
	/// Convenience implementation of <see cref="Fru"/>.
	/// </summary>
	internal abstract class Frd : Fru
	{
		protected rK V;
		protected Frh bwe;
		protected Fra bwf;
		public abstract void fI(FFr layouter);
		[System.Runtime.CompilerServices.SpecialName]
		public virtual rK e()
		{
			return lG.b(V);
		}
		public virtual void fO(rK graph)
		{
			V.Clear();
			V.y((rG)graph);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Frh c()
		{
			return bwe;
		}
		public virtual void fd(Frh masterCanceller)
		{
			bwe = masterCanceller;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Fra d()
		{
			return bwf;
		}
		public virtual void fc(Fra portAllocations)
		{
			bwf = portAllocations;
		}
		public virtual void st()
		{
		}
		public Frd()
		{
			V = new rM();
		}
	}
}
