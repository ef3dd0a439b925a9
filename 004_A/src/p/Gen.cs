/*
 * Pairs a lower and a greater Gei with the Geb they belong to; Unify applies the pair by calling R
 * on that Geb, and GeX builds these as separation candidates.
 */
namespace p
{
	internal sealed class Gen
	{
		private Gei lower;

		private Gei greater;

		private Geb graph;

		public Gen(Gei lower, Gei greater, Geb b)
		{
			this.lower = lower;
			this.greater = greater;
			this.graph = b;
		}

		public void Unify()
		{
			this.graph.R(this.lower, this.greater);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsReflexive()
		{
			return this.lower.b();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Gei GetLower()
		{
			return this.lower;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Gei GetGreater()
		{
			return this.greater;
		}

		public override string ToString()
		{
			return this.lower + " -> " + this.greater;
		}
	}
}
