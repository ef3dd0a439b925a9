/*
 * Mutable pair of integers, W for width and t for height, with value equality and hashing.
 */
using System;
using System.Runtime.CompilerServices;

namespace K
{
	/// <summary>
	/// Helper class.
	/// </summary>
	internal sealed class oBn : System.ICloneable 
	{
		public int t;
		public int W;

		public oBn() : this(0, 0) 
		{
		}

		/// <summary>
		/// Arguments are width then height. Note that a returns t (the height) and b returns W (the
		/// width).
		/// </summary>
		public oBn(int width, int height) 
		{
			this.W = width;
			this.t = height;
		}

		[SpecialName]
		public int a() 
		{
			return this.t;
		}

		[SpecialName]
		public int b() 
		{
			return this.W;
		}

		[SpecialName]
		public oBn c() 
		{
			return new oBn(this.W, this.t);
		}

		[SpecialName]
		public void a(oBn other) 
		{
			this.W = other.b();
			this.t = other.a();
		}

		public void tD(int width, int height) 
		{
			this.W = width;
			this.t = height;
		}

		public void tD(double width, double height) 
		{
			this.W = YR.th(width);
			this.t = YR.th(height);
		}

		/// <summary>
		/// Example: W 2 and t 3 give 37·23 + 2 = 853, then 37·853 + 3 = 31564. Equal pairs hash
		/// alike because Equals compares the same two fields.
		/// </summary>
		public override int GetHashCode() 
		{
			int hash = 23;
			hash = 37 * hash + this.W;
			hash = 37 * hash + this.t;
			return hash;
		}

		public override bool Equals(object obj) 
		{
			if (obj == this)
			{
				return true;
			}
			if (obj is oBn)
			{
				oBn other = (oBn) obj;
				if (other.b() != this.W)
				{
					return false;
				}
				return other.a() == this.t;
			}
			return false;
		}

		public override string ToString() 
		{
			return owt.aet.w(Rf.Np.V(this, 871, 851), 'Ɯ', 454) + "[width=" + this.W + ",height=" + this.t + "]";
		}

		public object Clone() 
		{
			// Same copy as c, returned as object.
			return new oBn(this.b(), this.a());
		}
	}
}
