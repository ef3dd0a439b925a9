/*
 * Ie hands b a new Dwb and a DwH built on b. It also hands over a CleanupStage around that same
 * DwH, whose WW calls the DwH's l to release what DwH.WW left behind.
 */
namespace B{
	internal sealed class DwF : DDU{
		public override void Ie(DML b){
			base.Ie(b);
			i(b, typeof(DDR));
			b.U((UN)new Dwb());
			DwH e = new DwH(b);
			b.b((zz)e);
			b.X(new DwF.CleanupStage(e));
		}

		private sealed class CleanupStage : zz{
			private readonly DwH stage;

			public CleanupStage(DwH stage){
				this.stage = stage;
			}
			
			public void WW(DMM core, DMD layoutGraph){
				stage.l(layoutGraph);
			}
		}
		public DwF(){}
		
		/// <summary> Data provider key which is used to tag fixed groups.</summary>
		public static readonly object d = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
	}
}
