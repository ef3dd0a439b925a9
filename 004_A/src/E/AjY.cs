/*
 * Picks an AjA's sub-handlers from the per-node map that qb returns, keyed by the node of info.
 * Returns FA.b when the map or the entry is missing, never null.
 */
namespace E
{
	abstract class AjY : AjA
	{
		protected abstract Ax qb(hY p0);
		protected override jI gN(AAI info, AAh context)
		{
			hY graph = context.d().@do();
			Ax map = this.qb(graph);
			if (map == null)
			{
				return FA.b;
			}
			jI handlers = (jI)map.E(info.h8());
			if (handlers == null)
			{
				return FA.b;
			}
			return handlers;
		}
		protected AjY()
		{
		}
	}
}
