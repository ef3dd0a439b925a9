/*
 * Adds a write-only Aop Configuration property on top of the xF contract.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace E
{
	internal interface IConfigurationTarget : xF 
	{
		Aop Configuration { set; }
	}
}
