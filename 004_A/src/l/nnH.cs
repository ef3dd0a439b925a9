namespace l
{
	internal interface nnH
	{
		void sp(nne p0, nnU p1);
	}
}
