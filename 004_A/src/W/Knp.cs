/*
 * Wraps one KMd instance, forwarding TD, S and a to its Tm or TO, v and h.
 */
namespace W
{
	internal sealed class Knp
	{
		internal KMd G;
		public Knp() 
		{
			G = new KMd();
		}
		public bool TD(zaldaNia.jalsaTro.Algorithms.Graph graph) 
		{
			return G.Tm(graph);
		}
		public bool TD(KYu graph) 
		{
			return G.TO(graph);
		}
		public se a()
		{
			return G.h();
		}
		public bool S(KYu graph)
		{
			return G.v(graph);
		}
		/// <summary>
		/// Returns the index of value in text, searching from startIndex, with both cast to string.
		/// </summary>
		internal static int c<T0, T1>(T0 text, T1 value, int startIndex, char code, char seed) where T0 : class where T1 : class
		{
			return ((string)(object)text).IndexOf((string)(object)value, startIndex);
		}
	}
}
