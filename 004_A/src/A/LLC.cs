/*
 * Binary heap with 1-based slots, ordered by the comparer on each entry's Key, with the entry the
 * comparer ranks first in slot 1. Each PLC records its slot in Index, so it can be removed or
 * given a new key in place. P sifts up and S(int, PLC) sifts down, and rekeying picks the
 * direction by comparing the new key with the old one.
 */
using System;
using System.Collections;
namespace A
{
	internal class LLC
	{
		private PLC[] _entries;
		private int _count;
		private int _capacity;
		private System.Collections.IComparer _comparer;
		public LLC(int capacity, System.Collections.IComparer comparer)
{
// Two extra slots: slot 0 acts as a sentinel when sifting up, and slot _count+1 receives a copy of
// the last entry when sifting down.
_entries=new PLC[capacity+2];
_count=0;
_capacity=capacity;
_comparer=comparer;
}
		[System.Runtime.CompilerServices.SpecialName]
public virtual DBE L()
{
IES list=new IES();
for(int i=1;i<=_count;i++)
{
list.M(this._entries[i].Data);
}
return list;
}
		public virtual LLC.PLC S(object key, object data)
{
// A full heap grows by 1024 slots and copies every existing entry.
if(_count==_capacity)
{
_capacity+=1024;
LLC.PLC[] grown=new LLC.PLC[_capacity+2];
System.Array.Copy(this._entries,0,grown,0,this._entries.Length);
this._entries=grown;
}
_count++;
LLC.PLC entry=new LLC.PLC(key,data,_count);
this.P(_count,entry);
return entry;
}
		public virtual void R()
{
for(int i=this._entries.Length-1;i>=0;i--)
{
this._entries[i]=null;
}
_count=0;
}
		internal virtual void P(int index, LLC.PLC entry)
{
// The entry placed in slot 0 compares equal to itself, so the loop stops at the root without an
// index check.
this._entries[0]=entry;
int parentIndex=index/2;
LLC.PLC parent=this._entries[parentIndex];
while(_comparer.Compare(parent.Key,entry.Key)>0)
{
this._entries[index]=parent;
parent.Index=index;
index=parentIndex;
parentIndex=parentIndex >>1;
parent=this._entries[parentIndex];
}
this._entries[index]=entry;
entry.Index=index;
}
		internal virtual void S(int index, LLC.PLC entry)
{
int childIndex=index << 1;
this._entries[_count+1]=this._entries[_count];
while(childIndex<=_count)
{
if(childIndex<_count&&_comparer.Compare(this._entries[childIndex+1].Key,this._entries[childIndex].Key)<0)
{
childIndex++;
}
LLC.PLC child=this._entries[childIndex];
if(_comparer.Compare(entry.Key,child.Key)<=0)
{
break;
}
this._entries[index]=child;
child.Index=index;
index=childIndex;
childIndex=childIndex << 1;
}
this._entries[index]=entry;
entry.Index=index;
}
		public virtual void S(LLC.PLC entry)
{
// Removal moves the last entry into the freed slot and sifts it up or down; an entry that is
// already last needs no move.
LLC.PLC last=this._entries[_count];
this._entries[_count]=null;
_count--;
if(entry!=last)
{
if(_comparer.Compare(last.Key,entry.Key)<=0)
{
P(entry.Index,last);
}
else
{
this.S(entry.Index,last);
}
}
}
		public virtual void L(LLC.PLC entry, object key)
{
entry.Key=key;
P(entry.Index,entry);
}
		public virtual void S(LLC.PLC entry, object key)
{
if(_comparer.Compare(key,entry.Key)<0)
{
L(entry,key);
}
else 
{
this.P(entry,key);
}
}
		public virtual void P(LLC.PLC entry, object key)
{
entry.Key=key;
this.S(entry.Index,entry);
}
		public virtual LLC.PLC P()
{
// Returns null once the heap is empty, because removal and R clear the vacated slots.
return _entries[1];
}
		[System.Runtime.CompilerServices.SpecialName]
public virtual bool S()
{
return _count==0;
}
		public virtual int T()
{
return _count;
}
		public class PLC
{
			internal object Data;
			internal object Key;
			internal int Index;
			internal PLC(object key, object data, int index)
{
Key=key;
Data=data;
this.Index=index;
}
			[System.Runtime.CompilerServices.SpecialName]
public virtual object S()
{
return Data;
}
			[System.Runtime.CompilerServices.SpecialName]
public virtual object P()
{
return Key;
}
		}
		}
}
