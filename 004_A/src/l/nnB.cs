namespace l
{
	internal interface nnB
	{
		void UU(nnw p0);
	}
}
