namespace l
{
	internal interface nsR
	{
		int f(zaldaNia.jalsaTro.Algorithms.Graph p0, DH p1, DH p2, Ds p3, Ds p4, int p5, DB p6, DB p7, Ds p8, Ds p9);
	}
}
