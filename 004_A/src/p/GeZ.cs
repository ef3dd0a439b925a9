/*
 * Keeps GlV elements in a 1-based binary min-heap on Key and writes each element's slot into
 * Index, so Remove and DecreaseKey can start there. The array never grows. Beyond initialSize
 * elements it holds slot 0, which SiftUp uses as a sentinel that stops the climb at the root, and
 * one spare slot past the end, which SiftDown writes.
 */
using System;

namespace p
{
	internal sealed class GeZ
	{
		private GlV[] dataArray;

		private int elementsCount;

		public GeZ(int initialSize)
		{
			this.dataArray = new GlV[initialSize + 2];
			this.elementsCount = 0;
		}

		public void Insert(int key, GlV elem)
		{
			this.elementsCount++;
			elem.Key = key;
			elem.Index = this.elementsCount;
			this.SiftUp(this.elementsCount, elem);
		}

		public void Clear()
		{
			int num = 1;
			while (num <= this.elementsCount)
			{
				this.dataArray[num] = null;
				num++;
			}
			this.elementsCount = 0;
		}

		/// <summary>
		/// Moves larger parents down until elem fits: key 3 at slot 5, under key 7 at slot 2 and
		/// key 1 at the root, moves the 7 to slot 5 and settles at slot 2.
		/// </summary>
		public void SiftUp(int hole, GlV elem)
		{
			this.dataArray[0] = elem;
			int num = hole / 2;
			GlV glV = this.dataArray[num];
			while (elem.Key < glV.Key)
			{
				this.dataArray[hole] = glV;
				glV.Index = hole;
				hole = num;
				num >>= 1;
				glV = this.dataArray[num];
			}
			this.dataArray[hole] = elem;
			elem.Index = hole;
		}

		public void SiftDown(int hole, GlV elem)
		{
			int num = hole << 1;
			this.dataArray[this.elementsCount + 1] = this.dataArray[this.elementsCount];
			while (num <= this.elementsCount)
			{
				GlV glV = this.dataArray[num];
				if (num < this.elementsCount && this.dataArray[num + 1].Key < glV.Key)
				{
					num++;
					glV = this.dataArray[num];
				}
				if (elem.Key <= glV.Key)
				{
					break;
				}
				this.dataArray[hole] = glV;
				glV.Index = hole;
				hole = num;
				num <<= 1;
			}
			this.dataArray[hole] = elem;
			elem.Index = hole;
		}

		/// <summary>
		/// Fills u's slot with the last element, sifting it up when its key is no larger than u's
		/// and down otherwise.
		/// </summary>
		public void Remove(GlV u)
		{
			GlV glV = this.dataArray[this.elementsCount];
			this.dataArray[this.elementsCount] = null;
			this.elementsCount--;
			if (u != glV)
			{
				if (glV.Key <= u.Key)
				{
					this.SiftUp(u.Index, glV);
				}
				else
				{
					this.SiftDown(u.Index, glV);
				}
			}
		}

		public void DecreaseKey(GlV elem, int key)
		{
			elem.Key = key;
			this.SiftUp(elem.Index, elem);
		}

		public GlV GetMin()
		{
			return this.dataArray[1];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool IsEmpty()
		{
			return this.elementsCount == 0;
		}

		public int GetNumItems()
		{
			return this.elementsCount;
		}
	}
}
