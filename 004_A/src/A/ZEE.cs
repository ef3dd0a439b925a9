using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Uses the library's Graph type from the jalsaTro Algorithms namespace.
	/// </summary>
	public interface ZEE
	{
		REE T(Graph S);
	}
}
