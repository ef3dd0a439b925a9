/*
 * Builds the placement result for a single leaf node. It wraps the node's stored shape, sets a
 * connector from the port constraint of the node's incoming edge and the given direction, and
 * returns the finished shape.
 */
namespace A
{
	/// <summary>
	/// A node placer for leaf nodes.
	/// </summary>
	/// <remarks>
	/// It sets the connector of the leaf according to the port constraint of its incoming edge.
	/// </remarks>
	public class LeafNodePlacer : WFC
	{
		/// <summary>
		/// Returns null, so no processor runs before a leaf is placed.
		/// </summary>
		public virtual FHC LE(DUC layouter, FZE graph, KSE node)
		{
			return null;
		}

		public virtual void KE(KSE node, WBE connectors)
		{
		}

		public virtual DUC.MUC PE(OBE nodeShapes, OBE provider, FZE graph, KSE node, KUC direction)
		{
			DUC.MUC m = (DUC.MUC)nodeShapes.Q(node);
			FYC r = new FYC(NHC.SHC.S, m);
			HFC.JFC sver = new HFC.JFC(r, r);
			r.W();
			ABE preds = node.IE;
			// A node with no incoming edge, or one for which RHE.NE yields null, falls back to a
			// constraint built from the default value, so the switches below always have a
			// constraint to read.
			RHE lot = preds == null ? null : RHE.NE(graph, preds);
			if (lot == null)
			{
				lot = RHE.PE(default(DME));
			}
			// Each direction case first applies the settings for the matching constraint value,
			// then makes one closing call with argument 1. An unmatched constraint value goes
			// straight to that closing call, and a direction outside 0 to 3 sets nothing.
			sbyte loc = (sbyte)direction;
			switch (loc)
			{
				case 0:
					{
						sbyte lec = (sbyte)lot.J;
						switch (lec)
						{
							case 2:
								{
									sver.P(0, true);
									sver.R(0, true);
									break;
								}
							case 4:
								{
									sver.R(0, true);
									break;
								}
							case 8:
								{
									sver.T(0, true);
									break;
								}
						}
						sver.T(1);
						break;
					}
				case 1:
					{
						sbyte loa = (sbyte)lot.J;
						switch (loa)
						{
							case 1:
								{
									sver.L(0, true);
									break;
								}
							case 2:
								{
									sver.P(0, true);
									break;
								}
							case 8:
								{
									sver.T(0, true);
									sver.L(0, true);
									break;
								}
						}
						sver.F(1);
						break;
					}
				case 2:
					{
						sbyte las = (sbyte)lot.J;
						switch (las)
						{
							case 1:
								{
									sver.L(0, true);
									sver.T(0, true);
									break;
								}
							case 4:
								{
									sver.R(0, true);
									break;
								}
							case 8:
								{
									sver.T(0, true);
									break;
								}
						}
						sver.P(1);
						break;
					}
				case 3:
					{
						sbyte lot2 = (sbyte)lot.J;
						switch (lot2)
						{
							case 1:
								{
									sver.L(0, true);
									break;
								}
							case 2:
								{
									sver.P(0, true);
									break;
								}
							case 4:
								{
									sver.R(0, true);
									sver.L(0, true);
									break;
								}
						}
						sver.R(1);
						break;
					}
			}
			r.W();
			r.KE();
			return r.RE();
		}
	}
}
