/*
 * Bundles two GeM sets with a corner type, a Gkf direction and a thickness set at construction,
 * plus separate and marked flags that start false. After construction only type, separate and
 * marked change, through their setters. Also holds a static Synchronize routine run by a state
 * loop.
 */
using System.Threading;

namespace p
{
	internal sealed class Geh
	{
		private GeM hm;

		private GeM vm;

		private int type;

		private Gkf direction;

		private int thickness;

		private bool separate;

		private bool marked;

		public Geh(GeM hm, GeM vm, int type, Gkf direction, int thickness)
		{
			this.hm = hm;
			this.vm = vm;
			this.type = type;
			this.direction = direction;
			this.thickness = thickness;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetCornerType()
		{
			return this.type;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCornerType(int type)
		{
			this.type = type;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetThickness()
		{
			return this.thickness;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Gkf GetDirection()
		{
			return this.direction;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public GeM HM()
		{
			return this.hm;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public GeM VM()
		{
			return this.vm;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetISeparate()
		{
			return this.separate;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetISeparate(bool separate)
		{
			this.separate = separate;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsMarked()
		{
			return this.marked;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetMarked(bool value)
		{
			this.marked = value;
		}

		public override string ToString()
		{
			string text;
			// Type 1 prints as KONKAVE; any other value, including 0, prints as KONVEX.
			if (this.type == 1)
			{
				text = "KONKAVE";
			}
			else
			{
				text = "KONVEX";
			}
			return "type=" + text + " dir=" + this.direction;
		}

		/// <summary>
		/// State 6 enters target's monitor, state 5 calls PulseAll on it and state 9 returns. The
		/// other states count, square first or choose the next state from first, second, counter
		/// and table entries. PulseAll throws SynchronizationLockException unless the calling
		/// thread holds target's lock, so state 5 needs state 6 to have run first.
		/// </summary>
		internal static void Synchronize<T>(T target, char first, char second)
		{
			int counter = 0;
			int square = 0;
			int[] table1 = Gub.gF;
			byte[] table2 = GiQ.qU;
			int[] table3 = Rn.Qo.qX;
			char[] table4 = QR.qH;
			int[] table5 = GWl.gC;
			int state = 2;
			while (true)
			{
				switch (state)
				{
				case 0:
					state = table1[534] - 13101;
					break;
				case 1:
				case 10:
					counter++;
					square = first * first;
					square = first + square;
					state = table4[84] - 31263;
					break;
				case 3:
					switch ((first ^ second) - 7 ^ counter)
					{
					case 0:
						state = 6;
						break;
					case 1:
						state = table3[362] - 11623;
						break;
					default:
						state = table2[6] - 160;
						break;
					}
					break;
				case 5:
					Monitor.PulseAll(target);
					state = 1;
					break;
				case 6:
					Monitor.Enter(target);
					state = 10;
					break;
				case 7:
					state = square % 2 != 0 ? table5[171] - 59193 : 9;
					break;
				case 8:
					state = 10;
					break;
				case 9:
					return;
				default:
					counter = 0;
					state = table1[445] - 14916;
					break;
				}
			}
		}
	}
}
