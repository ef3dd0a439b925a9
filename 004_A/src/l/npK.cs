namespace l
{
	internal interface npK
	{
		void d(npz.ArN p0);
	}
}
