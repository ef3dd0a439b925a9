/*
 * Four fixed direction values, R, L, S and U, hold the codes 0 to 3. The constructor is private,
 * so these are the only instances and the throw branches cannot be reached.
 */
using System;
namespace A
{
	public sealed class OGR
	{
		public OGR M
		{
			get
			{
				if (direction == 2)
					return U;
				if (direction == 1)
					return S;
				if (direction == 3)
					return R;
				if (direction == 0)
					return L;
				throw new System.ArgumentException("Invalid direction: " + direction);
			}
			
		}
		public OGR I
		{
			get
			{
				if (direction == 2)
					return L;
				if (direction == 1)
					return R;
				if (direction == 3)
					return S;
				if (direction == 0)
					return U;
				throw new System.ArgumentException("Invalid direction: " + direction);
			}
			
		}
		public OGR V
		{
			get
			{
				if (direction == 2)
					return R;
				if (direction == 1)
					return U;
				if (direction == 3)
					return L;
				if (direction == 0)
					return S;
				throw new System.ArgumentException("Invalid direction: " + direction);
			}
			
		}
		/// <summary>
		/// J is true for codes 1 and 3 and T for 0 and 2, so exactly one of them holds.
		/// </summary>
		public bool J
		{
			get
			{
				return (direction == 1 || direction == 3);
			}
			
		}
		public bool T
		{
			get
			{
				return (direction == 0 || direction == 2);
			}
			
		}
		public static readonly OGR R = new OGR(0);
		public static readonly OGR L = new OGR(1);
		public static readonly OGR S = new OGR(2);
		public static readonly OGR U = new OGR(3);
		private readonly int direction;
		private OGR(int R)
		{
			direction = R;
		}
		public int O()
		{
			return direction;
		}
		public override string ToString()
		{
			if (direction == 2)
				return "A.RQA";
			if (direction == 1)
				return ">";
			if (direction == 3)
				return "<";
			if (direction == 0)
				return "^";
			throw new System.ArgumentException("Invalid direction: " + direction);
		}
	}
}
