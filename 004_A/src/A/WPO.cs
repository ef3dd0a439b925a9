/*
 * Extends SFO with QM, which returns an IComparer.
 */
using System.Collections;

namespace A
{
	public interface WPO : SFO
	{
		IComparer QM();
	}
}
