/*
 * Holds one interval record: a coordinate, a from..to span, a kind flag, a long id and an attached
 * data object. It also keeps two Ft lists, Q and M, which BV fills with FvK or Ab items, choosing
 * the list by a flag. Equality and hashing use only the id, so two records with the same id count
 * as one in hashed collections.
 */
using System;

namespace l
{
	
	internal sealed partial class FvK
	{
		private double coordinate;
		private double from;
		private double to;
		private SByte kind;
		private long id;
		private object data;
		
		public FvK(double coordinate, double from, double to, SByte kind, long id)
		{
			this.coordinate = coordinate;
			this.from = from;
			this.to = to;
			this.kind = kind;
			this.id = id;
			// Both lists start empty, so BV can add to them without null checks.
			Q = new Ft();
			M = new Ft();
		}
		
		override public bool Equals(object other)
		{
			return (other is FvK) && ((FvK) other).id == id;
		}
		
		override public int GetHashCode()
		{
			// Folds the 64-bit id into 32 bits by XOR of its high and low halves; for id
			// 0x100000002 this gives 1 ^ 2 = 3.
			return (int) (id ^ (long) ((ulong) id >> 32));
		}
		
		public void BV(bool first, FvK interval)
		{
			if (first)
			{
				Q.Add(interval);
			}
			else
			{
				
				M.Add(interval);
			}
		}
		
		public void BV(bool first, Ab segment)
		{
			if (first)
			{
				Q.Add(segment);
			}
			else
			{
				
				M.Add(segment);
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public object c()
		{
			return data;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void a(object value)
		{
			data = value;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double d()
		{
			return coordinate;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double b()
		{
			return from;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			return to;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public SByte a()
		{
			return kind;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public long e()
		{
			return id;
		}
		
		public override string ToString()
		{
			Object[] parts = new Object[8];
			// Only kind 8 prints as OPEN; every other value prints as CLOSE.
			parts[0] = ((kind == 8)?"OPEN;":"CLOSE;");
			parts[1] = coordinate;
			parts[2] = ";[";
			parts[3] = from;
			parts[4] = "..";
			parts[5] = to;
			parts[6] = "];#";
			parts[7] = id;
			
			return Fcu.t(parts, 'ʼ', 754);
		}
	}
}
