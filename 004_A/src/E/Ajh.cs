/*
 * Returns a random force whose three parts each come from context.j().X(-1, 1), ignoring the
 * node's position.
 */
namespace E
{
	sealed class Ajh : AAk
	{
		public AAo bb(AAI info, AAh context, AAM force)
		{
			force.bN(context.j().X(-1D, 1D), context.j().X(-1D, 1D), context.j().X(-1D, 1D));
			return force;
		}
	}
}
