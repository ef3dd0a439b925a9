namespace p { 
/// <summary>
/// This layout stage handles group nodes that are assigned fixed bounds.
/// </summary>
internal sealed class LyT : LnW {
	
	///<summary>
	/// Key of the data provider that marks the group nodes with fixed bounds.
	///</summary>
	public static readonly object R = "y.layout.organic.generic.FixedGroupingFeature.FIXED_GROUP_NODE_DP_KEY";
	
	///<summary>
	/// Additionally registers the stage for fixed group nodes, the finishing touch
	/// that creates their templates and a finishing touch that releases them again.
	///</summary>
	public override void jv(LLh graph) {
		// The base stages are registered first and the fixed-group stages are added after them.
		base.jv(graph);
		S(graph , typeof(Lgy));
		graph.Gu(new Lyn());
		// The same template touch is passed to the cleanup touch so that its maps and stage can be
		// released after the layout.
		LyL templateTouch = new LyL(graph);
		graph.b((p.LLx)templateTouch);
		graph.F((p.LLx)new p.LyT.CleanupTouch(templateTouch));
	}
	/// <summary>
	/// This touch only forwards to the template touch, which drops the template map and removes the
	/// template stage.
	/// </summary>
	private sealed class CleanupTouch : p.LLx {
		private readonly p.LyL touch;
		public CleanupTouch(p.LyL b) {
			touch = b;
		}
		public void cB(LLM b , LLF c) {
			touch.l(c);
		}
	}
}
}
