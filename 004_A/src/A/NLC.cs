using System;
using System.Collections;
namespace A
{
	internal class NLC
	{
		private const double Epsilon=1.0E-06;
		private const int InitialCapacity=4096;
		private LLC _heap;
		private int _sequence;
		public NLC()
{
_heap=new LLC(InitialCapacity,new PriorityComparer());
}
		public virtual void S(KO cell, double priority)
{
int sequence;
LLC heap=this._heap;
double key=priority;
sequence=_sequence;
_sequence=sequence+1;
LLC.PLC entry=heap.S(new PriorityKey(key,sequence),cell);
cell.I=entry;
}
		[System.Runtime.CompilerServices.SpecialName]
public virtual bool R()
{
return _heap.S();
}
		public virtual bool P(KO cell)
{
return cell.I!=null;
}
		public virtual void S(KO cell)
{
_heap.S(cell.I);
cell.I=null;
}
		public virtual KO T()
{
LLC.PLC entry=_heap.P();
_heap.S(entry);
KO cell=(KO)entry.S();
cell.I=null;
return cell;
}
		[System.Runtime.CompilerServices.SpecialName]
public virtual KO K()
{
LLC.PLC entry=_heap.P();
return (KO)entry.S();
}
		public virtual void P(KO cell, double priority)
{
LLC heap=this._heap;
LLC.PLC entry=cell.I;
double key=priority;
int sequence;
// Rekeying also takes a new sequence, so among tied priorities the cell counts as the newest.
_sequence=(sequence=_sequence)+1;
heap.S(entry,new PriorityKey(key,sequence));
}
		public virtual void P()
{
HG cursor=L().HE();
while(cursor.I)
{
KO cell=(KO)cursor.Z();
cell.I=null;
cell.SE(false);
}
_heap.R();
}
		public virtual double L(KO cell)
{
return ((PriorityKey)cell.I.P()).Priority;
}
		public virtual void S()
{
P();
}
		[System.Runtime.CompilerServices.SpecialName]
public virtual DBE L()
{
return _heap.L();
}
		private sealed class PriorityComparer:System.Collections.IComparer
{
			public int Compare(object first, object second)
{
PriorityKey firstKey=(PriorityKey)first;
PriorityKey secondKey=(PriorityKey)second;
// Priorities closer than 1E-06 are ties, decided by sequence with the arguments swapped; for
// example, 3.0 and 3.0000005 compare by sequence only.
if(System.Math.Abs(firstKey.Priority-secondKey.Priority)<Epsilon)
{
return TLE.I(secondKey.Sequence,firstKey.Sequence);
}
else 
{
return TLE.I(firstKey.Priority,secondKey.Priority);
}
}
		}
		private class PriorityKey
{
			internal double Priority;
			internal int Sequence;
			internal PriorityKey(double priority, int sequence)
{
this.Priority=priority;
this.Sequence=sequence;
}
		}
		}
}
