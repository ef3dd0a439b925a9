/*
 * Declares read-only access to an object, a cWS value and an Hd edge; cWQ.rb returns this type for
 * each edge.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace k
{
	public interface cWM
	{
		object h
		{
			get;
		}

		
		cWS D
		{
			get;
		}

		
		Hd k
		{
			get;
		}

	}
}
