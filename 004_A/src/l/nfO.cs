namespace l
{
	internal interface nfO
	{
		DH sV();

		bool sy();

		void sB();

		void sg(DH p0, int p1);

		void sw(DH p0, int p1);
	}
}
