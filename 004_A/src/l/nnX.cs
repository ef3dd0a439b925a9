namespace l
{
	internal interface nnX
	{
		bool UH(nne p0);

		double Ue(nne p0);
	}
}
