/*
 * Declares an int-backed enumeration with two members, valued 0 and 1.
 */
namespace E
{
    public enum AEs
    {
	    O = 1, 
	    W = 0
    }
}
