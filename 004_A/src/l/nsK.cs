namespace l
{
	internal interface nsK : DD
	{
		void ij(nif p0, object p1);

		void iK(nif p0, bool p1);

		void iz(nif p0, double p1);

		void Of(nif p0, int p1);
	}
}
