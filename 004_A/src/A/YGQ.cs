/*
 * Public contract of five methods, each taking an object and returning an object.
 */
namespace A
{
	public interface YGQ
	{
		object I(object I);

		object Q(object I);

		object D(object I);

		object M(object I);

		object T(object I);
	}
}
