using zaldaNia.jalsaTro.Algorithms;
using DLP;
using Kw;
using S;

namespace S
{
	/// <summary>
	/// A small class that is basically a hashtable storing a style for each node.
	/// </summary>
    
    internal sealed class DPC : KO
    {
		/// <summary>
		/// The hash table to store the node->style mapping.
		/// </summary>
		private Ks styles;

		/// <summary>
		/// Construct an empty instance of the provider.
		/// </summary>
		public DPC()
		{
			// Starts empty; u returns whatever Ox yields for a node that has no stored style.
			styles = new Ks();
		}

		/// <summary>
		/// Determines whether the given element is a node.
		/// </summary>
		/// <param name="item">an arbitrary object.</param>
		/// <returns>true if the argument is a node, false otherwise.</returns>
		public override bool Ou(System.Object item)
		{
			// Only eP instances are accepted; any other object, including null, gives false.
			if (item is eP)
			    return true;
			else
			    return false;
		}

		/// <summary>
		/// Returns the style of the <c>item</c>.
		/// </summary>
		/// <param name="item">The node whose style needs to be determined.</param>
		/// <returns>the style stored for the given node.</returns>
		public override object u(object item)
		{
			return styles.Ox(item);
		}

		/// <summary>
		/// Stores a style for the specified node.
		/// </summary>
		/// <param name="node">The node whose style is set.</param>
		/// <param name="style">The desired style</param>
		public void X(eP node, object style)
		{
			// Setting a style for a node that already has one goes through N; the stored style is
			// not validated.
			styles.N(node,style);
		}

	}
}
