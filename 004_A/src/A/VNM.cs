/*
 * Extends EHM with SC, which returns an IComparer.
 */
using System.Collections;
namespace A
{
	public interface VNM : EHM
	{
		IComparer SC();
	}
}
