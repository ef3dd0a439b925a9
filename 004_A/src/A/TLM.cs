namespace A
{
	/// <summary> Layout stage that runs its core layout and then applies a
	/// second layout stage to the whole graph.
	/// </summary>
	/// <seealso cref="A.YJ">
	/// </seealso>
	public class TLM : YJ
	{
		/// <summary>
		/// Passed through to the fixing stage, which is the only object that holds this setting.
		/// </summary>
		virtual public SOM DA
		{
			set
			{
				fixingStage.DA = value;
			}
			
			get
			{
				return fixingStage.DA;
			}
			
		}
		virtual public DTQ ISQ
		{
			set
			{
				fixingStage.XG = value;
			}
			
			get
			{
				return fixingStage.XG;
			}
			
		}
		
		private UOM fixingStage;
		public TLM() : this(new QAM())
		{
			;
		}
		
		public TLM(DTQ layouter)
		{
			fixingStage = new UOM();
			ISQ = layouter;
		}
		
		/// <summary> Determines whether the specified graph can be handled by this layout stage.</summary>
		public override bool NX(ZOQ graph)
		{
			// ISQ is the layout run by the fixing stage, so it must be set before this stage can
			// run.
			return graph != null && (XG == null || XG.NX(graph)) && ISQ != null;
		}
		
		/// <summary> Applies this layout stage to the specified graph.</summary>
		public override void TX(ZOQ graph)
		{
			DTQ core = this.XG;
			if (core != null)
				core.TX(graph);
			// Always runs after the core layout, even when no core layout is set.
			fixingStage.TX(graph);
		}
	}
}
