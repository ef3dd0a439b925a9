/*
 * Runs an optional PX step on a graph, then an internal LCW stage whose PX comes from the LCZ
 * property.
 */
namespace A
{
	public class KCW : VT
	{
		public KCW() : this((PJ)new YYW())
		{
		}

		public KCW(PJ layout)
		{
			// Must come before the next line, since the LCZ setter writes into stage.
			this.stage = new LCW();
			this.LCZ = layout;
		}

		public override bool VP(LCZ graph)
		{
			if (graph != null)
			{
				// False when PX rejects the graph or LCZ is null.
				return (PX == null || PX.VP(graph)) && this.LCZ != null;
			}
			return false;
		}

		public override void IP(LCZ graph)
		{
			PJ pj = PX;
			if (pj != null)
			{
				pj.IP(graph);
			}
			stage.IP(graph);
		}

		public virtual BGW WB
		{
			get
			{
				return stage.WB;
			}
			set
			{
				stage.WB = value;
			}
		}

		public virtual PJ LCZ
		{
			get
			{
				return stage.PX;
			}
			set
			{
				stage.PX = value;
			}
		}

		private PJ coreLayout;

		private LCW stage;
	}
}
