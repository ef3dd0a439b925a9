namespace p
{
	/// <summary>
	/// Places the nodes of a graph at random positions within the layout area.
	/// </summary>
	public class GGj : Xh
	{
		/// <summary>
		/// Returns <code>true</code> as every graph can be handled.
		/// </summary>
		public override bool qW(WO graph)
		{
			return true;
		}

		/// <summary>
		/// Assigns each node a random center inside the layout area, inset by the node extents.
		/// </summary>
		public override void qV(WO graph)
		{
			// Must run before positions are assigned; its effect is not visible here.
			Qk.G(graph);

			double horizontalSpace = 0;
			double verticalSpace = 0;

			Wu nodeCursor = graph.Ug();
			while (nodeCursor.e)
			{
				// Finds the largest node width and height, used to inset the area so that every
				// node box stays inside it.
				horizontalSpace = Gfs.jWK.w(horizontalSpace, graph.h(nodeCursor.h), 208, 208);
				verticalSpace = Gfs.jWK.w(verticalSpace, graph.u(nodeCursor.h), 847, 847);
				nodeCursor.V();
			}

			Gb area = new Gb.jH();
			// The area is shrunk by half the largest extent on each side. For example, width 100
			// with a widest node of 20 gives a center range from X + 10 with a width of 80. A node
			// larger than the area gives a negative size.
			area.C(k.X + horizontalSpace / 2.0, k.R + verticalSpace / 2.0, k.q - horizontalSpace, k.fb - verticalSpace);
			// With the same seed and node order the positions are repeated.
			AR random = new AR(bws);
			nodeCursor = graph.Ug();
			while (nodeCursor.e)
			{
				GQ center = new GQ(random.u() * area.J + area.G, random.u() * area.u + area.j);
				graph.x(nodeCursor.h, center);
				nodeCursor.V();
			}
		}

		public virtual Wj e
		{
			get { return k; }
			set { k = value; }
		}

		public virtual long Seed
		{
			get { return bws; }
			set { bws = value; }
		}

		private long bws;
	}
}
