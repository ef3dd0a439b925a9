/*
 * Public contract extending qz with one member, Bk, returning an IComparer.
 */
using System.Collections;

namespace l
{
	public interface Fxz : qz
	{
		IComparer Bk();
	}
}
