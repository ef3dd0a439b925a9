/*
 * Node model that, unlike oBh, returns false from tD and Dy. Nodes take zero cells and zero
 * offsets, a9 is true, and bg and bh are 1. a8 only stores the layout data that DK reads.
 */
using System.Runtime.CompilerServices;

namespace K
{
	/// <summary>
	/// A node model that gives every node a size of zero grid cells.
	/// </summary>
	internal sealed class oBl : oBM
	{
		private ofk layoutData;

		[SpecialName]
		public bool a9() 
		{
			return true;
		}

		[SpecialName]
		public void a8(ofk a) 
		{
			this.layoutData = a;
		}

		public bool DK(YM a) 
		{
			return layoutData.QG(a);
		}

		public int DI(YM a) 
		{
			return 0;
		}

		public int Dh(YM a) 
		{
			return 0;
		}

		public bool Dy(YM a) 
		{
			return false;
		}

		[SpecialName]
		public double bg() 
		{
			return 1.0;
		}

		[SpecialName]
		public int bh() 
		{
			return 1;
		}

		public bool tD() 
		{
			return false;
		}

		public int DN(YM a) 
		{
			return 0;
		}

		public int DG(YM a) 
		{
			return 0;
		}

		public void tK() 
		{
		}
	}
}
