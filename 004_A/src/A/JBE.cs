/*
 * Extends HG with void methods that take an object, int and object results, and one bool property.
 */
namespace A
{
	public interface JBE : HG
	{
		void D(object S);
		bool O
		{
			get;
		}
		int U();
		object H();
		int J();
		void M(object S);
	}
}
