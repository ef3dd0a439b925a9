/*
 * Contract with a read-write int property and a parameterless boolean method.
 */
namespace A
{ 
	public interface BAE
	{
		int L
		{
			set;
			get;
		}
		bool T();
	}
}
