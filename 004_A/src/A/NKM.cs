/*
 * Fills result with three components, each drawn from the context's random source by T(-1, 1).
 */
namespace A
{
	internal class NKM : LIM
	{
		public NKM()
		{
		}

		public virtual RBM IG(NOM node, OQM context, LBM result)
		{
			result.TG(context.Z().T(- 1, 1), context.Z().T(- 1, 1), context.Z().T(- 1, 1));
			return result;
		}
	}
}
