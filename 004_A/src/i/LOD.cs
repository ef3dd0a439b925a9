namespace i {
	/// <summary>
	/// Force model that assigns preferred edge lengths from a data provider. Edges without a specific
	/// length fall back to the default length of the layout.
	/// </summary>
	internal sealed class LOD : LLz {
		private LNw layout;

		internal LOD(LNw layout) {
			this.layout = layout;
		}

		public void MP(LNg data, LNL context)  {
			Lh a = context.@do().PW(LNw.W);
			NL nc = context.@do().xn();
			while(nc.D) {
				Lz edge = nc.Y;
				LNL.Ykj lgp = (LNL.Ykj)(object) context.uh(edge);
				// Only lengths that are 0 or exactly 50 are replaced; any other value is treated
				// as set explicitly and kept.
				if (lgp.al() == 0 || lgp.al() == 50.0) {
					double mass = layout.q();
					if (a != null) {
						int order = a.k(edge);
						// Provider values of 0 or less fall back to the layout's default length
						// q().
						if(order > 0) {
							mass = order;
						}
					}
					lgp.a(mass);
				}
				nc.Ph();
			}
		}
	}
}
