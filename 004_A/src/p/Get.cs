/*
 * Stores a GfR and a zoom value through setters; zoom stays -1.0 until SetZoom is called.
 */
namespace p
{
	internal sealed class Get
	{
		private GfR graph;

		private ui component;

		private double zoom = -1.0;

		public Get()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetZoom(double zoom)
		{
			this.zoom = zoom;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetGraph(GfR g)
		{
			this.graph = g;
		}
	}
}
