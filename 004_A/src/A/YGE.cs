namespace A
{
	public interface YGE
	{
		KSE R(TWE S, MBE P, object L);
		KSE K(TWE S, object P);
		KSE F(TWE S, object P);
		ABE V(TWE S, KSE P, KSE L, object T, bool R);
		ABE I(TWE S, KSE P, KSE L, object T);
		ABE Z(TWE S, KSE P, KSE L, object T, object R);
	}
}
