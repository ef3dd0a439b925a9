/*
 * Holds two nodes, two integers and a DUF set once by the constructor, each exposed through its
 * own getter; no code here changes them afterwards.
 */
using System.Runtime.CompilerServices;
namespace B
{
	internal sealed class DUb
	{
		private wG firstNode;
		private wG secondNode;
		private int firstValue;
		private int secondValue;
		private DUF data;

		public DUb(wG firstNode, wG secondNode, int firstValue, int secondValue, DUF data)
		{
			this.firstNode = firstNode;
			this.secondNode = secondNode;
			this.firstValue = firstValue;
			this.secondValue = secondValue;
			this.data = data;
		}

		[SpecialName]
		public wG e()
		{
			return this.firstNode;
		}

		[SpecialName]
		public wG b()
		{
			return this.secondNode;
		}

		[SpecialName]
		public int d()
		{
			return this.firstValue;
		}

		[SpecialName]
		public int a()
		{
			return this.secondValue;
		}

		[SpecialName]
		public DUF c()
		{
			return this.data;
		}
	}
}
