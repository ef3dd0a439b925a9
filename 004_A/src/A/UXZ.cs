namespace A
{
	/// <summary>
	/// Public contract of fourteen members; M and Q return an FXZ, G returns an ORK, and Equals and
	/// GetHashCode are re-declared with new.
	/// </summary>
	public interface UXZ
	{
		int T() ;
		bool L
		{
			get;
		}
		bool D(object K) ;
		bool H(object K) ;
		object P(object K) ;
		object W(object K, object Z) ;
		object V(object K) ;
		void R(UXZ K) ;
		void J() ;
		FXZ M() ;
		ORK G() ;
		FXZ Q() ;
		new bool Equals(object o) ;
		new int GetHashCode();
	}
}
