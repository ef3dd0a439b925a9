namespace l
{
	internal interface nsQ
	{
		void DB(nsC p0, nOK p1, nOK p2);
	}
}
