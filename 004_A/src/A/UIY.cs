namespace A
{
	#region Class UIY

	/// <summary>
	/// Edge label selection that compares label candidates with a
	/// configurable comparer and delegates to an internal selection instance.
	/// </summary>
	public class UIY : AT
	{
		/// <summary>
		/// Creates a new instance of <c>UIY</c> with a default
		/// label candidate comparer.
		/// </summary>
		public UIY() : this(new GHY())
		{
		}

	 
		/// <summary>
		/// Creates a new instance of <c>UIY</c> with a specific
		/// label candidate comparer.
		/// </summary>
		/// <param name="comparer">The label candidate comparer to use.</param>
		public UIY(YV comparer) : base()
		{
			// The internal instance must exist before ZIE is assigned, because the ZIE setter
			// writes straight to impl.IJ and would throw on a null impl.
			impl = new ROY();
			this.ZIE = comparer;
		}

	  
		/// <summary>
		/// Returns false if no context is given or if the inherited comparer
		/// is set and rejects the context. Otherwise returns whether a
		/// label candidate comparer is set.
		/// </summary>
		/// <param name="context">the context to check</param>
		/// <returns>whether this instance can select a label candidate for the context</returns>
		public override bool XS(KOE context)
		{
			// A null context returns false before IJ.XS is reached. A null ZIE also gives false,
			// even when IJ accepts the context.
			return (context == null) 
				? false 
				: (IJ == null || IJ.XS(context)) && (ZIE != null);
		}


		/// <summary>
		/// This implementation delegates to the inherited comparer (if set)
		/// and to the internal selection instance.
		/// </summary>
		/// <param name="context"></param>
		public override void GS(KOE context)
		{
			// IJ is read once, so the null check and the GS call use the same instance.
			YV comparer = IJ;
			if (comparer != null) 
			{
				comparer.GS(context);
			}

			// The internal instance runs after the inherited comparer has seen the context.
			impl.GS(context);
		}

		/// <summary>
		/// The candidate provider of the internal selection instance.
		/// </summary>
		public virtual HOY ZT
		{
			get { return impl.ZT; }
			set {  impl.ZT = value; }
		}

	
		/// <summary>
		/// The used <see cref="A.YV">A.YV</see>
		/// instance for comparing two edge label candidates
		/// during the edge label selection.
		/// </summary>
		public virtual YV ZIE
		{
			// The value is stored only on impl, so ZIE and the inherited IJ stay separate
			// comparers.
			get { return impl.IJ; }
			set { impl.IJ = value; }
		}

		private ROY impl;
		private YV candidateComparer;
	}
	#endregion
}
