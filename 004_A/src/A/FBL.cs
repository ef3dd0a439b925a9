/*
 * Read-only public contract that exposes two YF values, an int, a CBL and an object.
 */
namespace A
{
	public interface FBL
	{
		YF I
		{
			get;
		}

		int H
		{
			get;
		}

		CBL V
		{
			get;
		}

		System.Object S
		{
			get;
		}

		YF D
		{
			get;
		}
	}
}
