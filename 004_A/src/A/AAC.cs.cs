/*
 * Contract redeclaring Equals and GetHashCode, beside two read-only object properties and an
 * object-taking, object-returning method.
 */
namespace A
{
	public interface AAC 
	{
		bool Equals(object o);
		object F
		{
			get;
		}
		object V
		{
			get;
		}
		int GetHashCode();
		object I(object S);
	}
}
