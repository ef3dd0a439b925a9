namespace l
{
	public interface nUO : VH
	{
		System.Collections.IComparer Oy();
	}
}
