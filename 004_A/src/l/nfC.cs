namespace l
{
	internal interface nfC
	{
		nfC Ha(nfC p0);

		nfC Hg(nfC p0);

		nfC Hw(nfC p0);

		int sl();

		nfC sR();

		int HX(object p0);

		double sj();
	}
}
