/*
 * Writes into force the result of gR between the layout center dj() and the node position h0(),
 * then returns force.
 */
namespace E
{
	sealed class Ajo : AAk
	{
		public AAo bb(AAI info, AAh context, AAM force)
		{
			AAo center = context.d().dj();
			center.gR(info.h0(), force);
			return force;
		}
	}
}
