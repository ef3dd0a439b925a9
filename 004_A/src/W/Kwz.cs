using zaldaNia.jalsaTro.Algorithms;

namespace W
{
	internal sealed class Kwz : KYH
	{
		protected sH node;

		public Kwz() : this((Kwz)null, (KY)null, (sH)null)
		{
		}

		public Kwz(Kwz parent, KY data, sH node) : base(parent, data)
		{
			this.node = node;
		}

		/// <summary>
		/// Returns the corresponding node.
		/// </summary>
		public sH a()
		{
			return node;
		}

		/// <summary>
		/// Sets the corresponding node.
		/// </summary>
		public void a(sH value)
		{
			node = value;
		}

		/// <summary>
		/// Multi-line text with node and depth for debugging.
		/// </summary>
		public override string ToString()
		{
			return "\n\nNode: " + node + "\nDepth: " + y;
		}
	}
}
