namespace A
{
	internal interface YPB
	{
		void G(OFC G, OCC M, OCC I);
		DBC M(OFC G, KGC M, OCC I, OCC P);
		void I(OFC G, OCC M, OCC I);
	}
}
