using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	/// <summary>
	/// Extends PIZ and adds one comparer.
	/// </summary>
	public interface SLZ : PIZ
	{
		System.Collections.IComparer BK();
	}
}
