/*
 * Path transform whose W ignores its path and lists and returns WOL.cdw.
 */
namespace A
{
	internal class DSL:SSL
	{
		public DSL():base()
		{
		}
		
		public virtual DXR W(DXR path, MSL[] lists)
		{
			return WOL.cdw;
		}
	}
}
