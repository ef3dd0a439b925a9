namespace A
{
	public class FWZ : UP
	{
		private SWZ stage;
		public FWZ() : this(new NNZ())
		{
		}

		public FWZ(KL layouter)
		{
			// stage must exist before the TWT setter below, which writes into stage.HK.
			this.stage = new SWZ();
			this.TWT = layouter;
		}

		public override bool ZO(TWT graph)
		{
			if (graph != null)
			{
				KL coreLayouter = this.HK;
				// A null HK counts as accepting the graph; TWT, held in stage, must also be set.
				if (coreLayouter == null || coreLayouter.ZO(graph))
				{
					if (this.TWT != null)
					{
						return true;
					}
				}
			}
			return false;
		}

		public override void TO(TWT graph)
		{
			KL coreLayouter = this.HK;
			if (coreLayouter != null)
			{
				coreLayouter.TO(graph);
			}
			// stage runs after HK, so it gets the graph as HK left it.
			this.stage.TO(graph);
		}

		public virtual YHZ ZY
		{
		    get
		    {
		        return this.stage.ZY;
		    }
		    set
		    {
		        this.stage.ZY = value;
		    }
		}

		/// <summary>
		/// Kept in stage, not a field of its own.
		/// </summary>
		public virtual KL TWT
		{
		    get
		    {
		        return this.stage.HK;
		    }
		    set
		    {
		        this.stage.HK = value;
		    }
		}
	}
}
