/*
 * Dxw link from source to target carrying an int value, read by sR and changed by qo, with sT
 * returning true and sp returning false.
 */
namespace B{
#pragma warning disable
	internal sealed class Dxx : Dxw
	{
		internal int w;
		
		public Dxx(DxM source, DxM target, int value) : base(source, target)
		{
			w = value;
		}
		
		internal override int sR()
		{
			return w;
		}
		
		internal void qo(int value)
		{
			w = value;
		}
		
		internal override bool sT()
		{
			return true;
		}
		
		internal override bool sp()
		{
			return false;
		}
	}
}
