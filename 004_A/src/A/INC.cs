/*
 * An ANC fixed at position 0 and layer 0, which FNC places alone in a prepended layer.
 */
namespace A
{
	internal class INC : ANC
	{
		public INC() : base(0, 0)
		{
		}
	}
}
