/*
 * Declares a public contract of four object-taking accessors and a parameterless GO that returns
 * HC.
 */
namespace A
{
	public interface DIM
	{
		GDM YO(object M);

		QDM KO(object M);

		IDM[] IO(object M);

		NGM[] DO(object M);

		HC GO();
	}
}
