/*
 * Node model in which each node occupies zero cells with zero offsets; a9 is true, and bg and bh
 * are 1. Whether a node is covered and whether Dy holds both come from layoutData, so a8 must run
 * before them.
 */
using System.Runtime.CompilerServices;

namespace K
{
	/// <summary>
	/// A node model that lays out nodes as points.
	/// </summary>
	internal sealed class oBh : oBM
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
			Yl.n(this, "Point Node Model !");
			this.layoutData = a;
		}

		public bool DK(YM a) 
		{
			return this.layoutData.QG(a);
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
			return this.layoutData.QG(a);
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
			return true;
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
