using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	/// Provides static methods to create placers.
	internal static class BVC
	{
		/// <summary>
		/// Creates a placer that keeps the given spacing between the subtrees of a node.
		/// </summary>
		/// <returns> the configured placer
		/// </returns>
		public static YCE S(double spacing)
		{
			DUC placer = new DUC();
			placer.OKE = new EVC(spacing);
			// The transformer's Q does nothing, so nodes pass that step unchanged; NF runs only
			// after both parts are set.
			TTE transformer = new EmptyTransformer();
			placer.WKE = transformer;
			placer.NF();
			
			return placer;
		}
		
		private sealed class EmptyTransformer:TTE
		{
			public EmptyTransformer():base()
			{
			}
			
			public void  Q(FZE graph, KSE node)
			{
			}
		}
	}
}
