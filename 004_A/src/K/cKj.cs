/*
 * Extends rj with cq, which supplies an IComparer; ctW implements this through W.
 */
using System.Collections;

namespace k
{

	public interface cKj : rj
	{
		System.Collections.IComparer cq();
	}
}
