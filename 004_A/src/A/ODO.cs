namespace A
{
	/// <summary>
	/// The ODO class applies a core layout algorithm and then arranges the self-loops.
	/// </summary>

	public class ODO:HX
	{
		/// <summary>
		/// Creates a ODO.
		/// </summary>
		public ODO():this(new NGO())
		{
		}

		/// <summary>
		/// Creates a ODO for the given core layouter.
		/// </summary>
		public ODO(MEM M)
		{
			// L has to be created before NJM is assigned, because NJM reads and writes L.JF;
			// swapping these lines would dereference a null L.
			this.L = new AIO();
			this.NJM = M;
		}

		/// <summary>
		/// the assistant layout algorithm
		/// </summary>
		private MEM M;

		/// <summary>
		/// the self-loop layout algorithm
		/// </summary>
		private AIO L;

		/// <summary> Checks whether the preconditions are valid or not. The following conditions 
		/// have to be true:
		/// <list type="bullet">
		/// <item><description>g is not null</description></item>
		/// <item><description>the core layouter, if any, fulfills its preconditions</description></item>
		/// <item><description>the self-loop layout has a core layouter</description></item>
		/// </list>
		/// </summary>
		public override bool OQ(GIM M)
		{
			if (M != null)
			{
				// A null JF is allowed and skips this check; otherwise JF must accept the graph,
				// and the result then depends only on whether L has a JF.
				if (JF == null || JF.OQ(M))
					return NJM != null;
			}
			return false;
		}

		/// <summary>
		/// Perform self loop layout. The core layouter is applied to the graph first.
		/// </summary>
		public override void MQ(GIM M)
		{
			// apply core layout

			MEM coreLayout = JF;
			// With no JF, the self-loop step runs on the graph unchanged.
			if (coreLayout != null)
			{
				// This runs before L, so L works on the graph after JF has changed it.
				coreLayout.MQ(M);
			}

			// apply self-loop layout
			L.MQ(M);
		}

		/// <summary>
		/// Gets or sets the style used by the self-loop layout.
		/// </summary>
		public virtual UIO LG
		{
			get
			{
				return L.LG;
			}
			set
			{
				L.LG = value;
			}
		}

		/// <summary>
		/// Gets or sets the core layout algorithm of the self-loop layout.
		/// </summary>
		public virtual MEM NJM
		{
			get
			{
				return L.JF;
			}
			// This stores the value only in L, so NJM always reflects L's current JF.
			set
			{
				L.JF = value;
			}
		}
	}
}
