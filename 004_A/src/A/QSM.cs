/*
 * Extends JHM: BC returns an IComparer, and MC and YC return objects.
 */
using System.Collections;
namespace A
{
	internal interface QSM : JHM
	{
		IComparer BC();
		object MC();
		object YC();
	}
}
