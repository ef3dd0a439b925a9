/*
 * Extends pM with three parameterless methods; @if lets the keyword if serve as a name.
 */
namespace l
{
	internal interface nCl : pM
	{
		System.Collections.IComparer sK();
		object sz();
		object @if();
	}
}
