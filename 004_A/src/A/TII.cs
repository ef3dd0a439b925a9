namespace A {
/// <summary>
/// Cell of a doubly linked list holding one element; V() returns the predecessor and Q() the
/// successor.
/// </summary>
public class TII
{
	public virtual TII V()
	{
		return R;
	}
	
	
	public virtual TII Q()
	{
		return I;
	}
	
	
	public virtual object S
	{
		get
		{
			return P;
		}
		
		set
		{
			P = value;
		}
		
	}

	/// <summary>
	/// predecessor of this element. </summary>
	///
	internal TII R;
	
	/// <summary>
	/// successor of this element </summary>
	///
	internal TII I;
	
	/// <summary>
	/// contained element </summary>
	///
	internal object P;
	
	internal TII(object R)
	{
		P = R;
	}
}
}
