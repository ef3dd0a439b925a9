/*
 * An ANC entry that also keeps the graph node it stands for.
 */
namespace A
{
	internal class QNC : ANC
	{
		private readonly KSE node;
		internal QNC(int layer, int position, KSE node) : base(position, layer)
		{
			this.node = node;
		}
		internal virtual KSE S()
		{
			return this.node;
		}
	}
}
