using zaldaNia.jalsaTro.Algorithms;

namespace K
{
	/// <summary>
	/// Runs its own core layouter first and an inner stage with a separate core layouter afterwards.
	/// </summary>
	public class eaI : Cy
	{
		private WC v;
		public eaI() : this((hW)new QR())
		{
		}

		/// <summary>
		/// Creates a new instance that uses the given layouter as core of the inner stage.
		/// </summary>
		/// <param name="delegatee">the core layouter of the inner stage</param>
		public eaI(hW delegatee)
		{
			v = new WC();
			this.r = delegatee;
		}

		public override bool rX(CQ graph)
		{
			// Fails if the graph is null or the own core rejects it; otherwise succeeds only when
			// an inner core is set.
			if (graph != null && (this.F == null || this.F.rX(graph)))
			{
				return this.r != null;
			}

			return false;
		}

		public override void rc(CQ graph)
		{
			hW delegatee = this.F;
			if (delegatee != null)
			{
				// The own core always runs before the inner stage.
				delegatee.rc(graph);
			}

			v.rc(graph);
		}

		public virtual LC I
		{
			get
			{
				return v.I;
			}

			set
			{
				v.I = value;
			}
		}

		public virtual hW r
		{
			get
			{
				return v.F;
			}

			set
			{
				v.F = value;
			}
		}
	}
}
