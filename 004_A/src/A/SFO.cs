/*
 * Declares a public contract of three methods; TM returns the nested XBO.RBO type.
 */
namespace A
{
	public interface SFO
	{
		void ZM(DLM M, EMM L);

		XBO.RBO TM(LMM M, LMM L, GIM O, DLM T, DBO S);

		GVO SM(XBO M, GIM L, DLM O);
	}
}
