namespace T
{
	/// <summary>
	/// Point node model.
	/// </summary>
	internal sealed class Yix:YNZ
	{
		private Yps layoutGraph;

		public bool a9()
		{
			return true;
		}

		/// <summary>
		/// Initializes the local node model.
		/// </summary>
		/// <param name="graph"> the graph to be laid out </param>
		public void a8(Yps graph)
		{
			fO.Y(this, (object)"Point Node Model !");
			this.layoutGraph= graph;
		}

		public bool yg(fU a)
		{
			return layoutGraph.Nv(a);
		}

		/// <summary>
		/// Point nodes occupy no grid cells in either direction.
		/// </summary>
		public int yK(fU node)
		{
			return 0;
		}

		public int yW(fU node)
		{
			return 0;
		}

		public bool yH(fU a)
		{
			return layoutGraph.Nv(a);
		}

		/// <summary>
		/// Returns value for minimal diameter.
		/// </summary>
		public double bg()
		{
			return 1d;
		}

		/// <summary>
		/// Returns value for one.
		/// </summary>
		public int bh()
		{
			return 1;
		}

		/// <summary>
		/// Returns true.
		/// </summary>
		public bool gb()
		{
			return true;
		}

		/// <summary>
		/// Returns costs 0 to do no routing.
		/// </summary>
		public int yv(fU a)
		{
			return 0;
		}

		/// <summary>
		///  Returns costs 0 to do no routing.
		/// </summary>
		public int yU(fU a)
		{
			return 0;
		}

		public void gL()
		{
		}
	}
}
