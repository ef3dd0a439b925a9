/*
 * Exposes a JU cursor, taken from an MBE of faces, and forwards movement and reads to it. FE casts
 * the current element to ZSC. S and P step with W or G and, when that leaves O false, call EE or
 * BE so the cursor is repositioned.
 */
using System.Runtime.CompilerServices;

using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	internal class MSC : QSC
	{
		internal JU cursor;

		[SpecialName]
		public virtual ZSC FE()
		{
			return (ZSC)cursor.SE;
		}

		public virtual void S()
		{
			W();
			if (!O)
			{
				EE();
			}
		}

		public virtual void P()
		{
			G();
			if (!O)
			{
				BE();
			}
		}

		public virtual bool O => cursor.O;

		public virtual void G()
		{
			cursor.G();
		}

		public virtual void W()
		{
			cursor.W();
		}

		public virtual void BE()
		{
			cursor.BE();
		}

		public virtual void EE()
		{
			cursor.EE();
		}

		public virtual object SE => cursor.SE;

		public virtual int CE => cursor.CE;

		internal MSC(MBE faces)
		{
			cursor = faces.JE();
		}
	}
}
