using l;

namespace l
{
	/// <summary>
	/// Postprocessing step that assigns each edge its value from a data provider, falling back to the layouter's default.
	/// </summary>
	internal sealed class FAe : FYu
	{
		private FYi layouter;

		/// <summary>
		/// Initializes this postprocessing step.
		/// </summary>
		internal FAe(FYi layouter)
		{
			this.layouter = layouter;
		}

		public void eA(FYY context, FYc layout)
		{
			Fs values = layout.@do().xB(FYi.v);
			uF edges = layout.@do().Oi();
			while (edges.l)
			{
				Fz edge = edges.W;
				FYc.TVL info = (FYc.TVL)layout.DU(edge);
				// Only edges whose al value is 0 or 50 receive a length; all other edges keep
				// theirs.
				if (info.al() == 0 || info.al() == 50)
				{
					double length = layouter.q();
					if (values != null)
					{
						int value = values.V(edge);
						// Non-positive provider values are ignored and the layouter default q() is
						// kept.
						if (value > 0)
						{
							length = value;
						}
					}
					info.a(length);
				}
				edges.D();
			}
		}
	}
}
