namespace A
{
	/// <summary>
	/// Registers the boxes of edge labels so that overlaps with ports can be penalized.
	/// </summary>
	internal class XLC : RG
	{
		/// <summary>
		/// The margin enlarges each label box on every side, so a port close to a label also counts
		/// as overlapping.
		/// </summary>
		private const double Margin = 3.0;

		internal bool P;

		public XLC()
		{
		}

		/// <summary>
		/// Adds the enlarged box of each edge label of the graph to the given tree.
		/// </summary>
		public override void ME(AW context, OG tree)
		{
			base.ME(context, tree);
			DG lgm = context.V;
			P = lgm.YF;
			if (!P)
			{
				return;
			}
			OBE thicknessProvider = context.K.RE(DG.RE);
			FZE graph = context.K;
			OBE ignoredLabels = graph.RE(JDE.L);
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// Edges that the mapping excludes from the graph keep their labels out of the
				// tree.
				if (lgm.HF(edge, graph))
				{
					edges.G();
					continue;
				}
				NQE pathPoints = graph.ZC(edge);
				FQE nodePolyPoints = graph.IC(edge.O);
				FQE lastPolyPoints = graph.IC(edge.G);
				UQE[] edgeLabels = graph.MC(edge);
				int i = 0;
				while (i < edgeLabels.Length)
				{
					UQE label = edgeLabels[i];
					if (ignoredLabels != null && ignoredLabels.M(label))
					{
						i++;
						continue;
					}
					AY box = XLC.GetLabelBox(label, pathPoints
					                         , nodePolyPoints, lastPolyPoints);
					double thicknessValue;
					if (thicknessProvider == null)
					{
						// Without a thickness provider every label weighs 1.0 in the port cost.
						thicknessValue = 1.0;
					}
					else
					{
						thicknessValue = thicknessProvider.D(label);
					}
					double thickness = thicknessValue;
					tree.GE(box, new XLC.EdgeLabelInfo(label, thickness));
					i++;
				}
				edges.G();
			}
		}

		/// <summary>
		/// Returns the box of the given edge label enlarged by the margin.
		/// </summary>
		private static AY GetLabelBox(UQE label, NQE path, FQE sourcePoints, FQE targetPoints)
		{
			LY labelSize = label.K.DE;
			AY bounds = label.V.U(labelSize, path, sourcePoints, targetPoints, label.F).U;
			// Moving the corner by the margin and widening by twice the margin grows the box
			// evenly; for example a 10 by 4 box becomes 16 by 10.
			return new AY(bounds.KS - XLC.Margin,
			              bounds.FS - XLC.Margin, bounds.HE + XLC.Margin * 2
			              , bounds.UE + XLC.Margin * 2);
		}

		/// <summary>
		/// Stores the edge labels overlapping the given port and their thicknesses at the port.
		/// </summary>
		public override void QE(PW port)
		{
			DBE usedLabels;
			DBE usedThicknesses;
			if (!P)
			{
				return;
			}
			usedLabels = new IES();
			usedThicknesses = new IES();
			HG it = JE.W(port).HE();
			while (it.I)
			{
				SW obj = (SW)it.Z();
				if (obj.T is XLC.EdgeLabelInfo)
				{
					XLC.EdgeLabelInfo edgeInformation = (XLC.EdgeLabelInfo
					                                     )obj.T;
					usedLabels.M((object)edgeInformation.Label);
					usedThicknesses.M((object)edgeInformation.Thickness);
				}
			}
			// Lists are stored only if a label overlaps, so a port without them keeps null and
			// costs nothing.
			if (usedLabels.Count > 0)
			{
				// Labels and thicknesses are added in the same order, so the two lists stay
				// index-aligned.
				port.V(EW.R, usedLabels);
				port.V(EW.K, usedThicknesses);
			}
		}

		private class EdgeLabelInfo
		{
			internal readonly UQE Label;
			internal readonly double Thickness;

			internal EdgeLabelInfo(UQE label, double thickness)
			{
				this.Label = label;
				this.Thickness = thickness;
			}
		}
	}
}
