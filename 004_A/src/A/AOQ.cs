/*
 * Public contract with four methods taking an object and one parameterless ZM.
 */
namespace A
{
	public interface AOQ
	{
		ZLQ PM(object I);

		GLQ OM(object I);

		LLQ[] LM(object I);

		QAQ[] AM(object I);

		IV ZM();
	}
}
