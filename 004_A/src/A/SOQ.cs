/*
 * Public contract extending DTQ with a read-write property XG that holds another DTQ.
 */
namespace A
{
	public interface SOQ : DTQ
	{
		DTQ XG
		{
			get;
			set;
		}
	}
}
