/*
 * Extends WFC with one member that supplies a non-generic IComparer.
 */
using System.Collections;

namespace A
{
	public interface HJC : WFC
	{
		IComparer FE();
	}
}
