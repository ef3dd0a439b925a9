/*
 * Sorted set backed by a WAC map: elements are the map's keys and every value is the shared Marker
 * object. Iteration uses the map's key view in ascending order, and Clone gives the copy its own
 * cloned map.
 */
using System;
using System.Collections;
namespace A
{
	internal class XAC : ZVC, QAC, ICloneable
	{
		private WAC map;
		public XAC()
		{
			map = new WAC();
		}
		public XAC(DES S) : this()
		{
			D(S);
		}
		public XAC(System.Collections.IComparer S)
		{
			map = new WAC(S);
		}
		public XAC(QAC S) : this(S.SC())
		{
			D(S);
		}
		public override bool M(object o)
		{
			// D returns null only for a new key, since a present key's old value is Marker.
			return (map.D(o, XAC.Marker) == null);
		}
		public override void Clear()
		{
			map.U();
		}
		public virtual object Clone()
		{
			XAC copy = null;
			copy = (XAC) MemberwiseClone();
			copy.map = (WAC) map.Clone();
			return copy;
		}
		public override bool Contains(object o)
		{
			return map.Q(o);
		}
		public virtual System.Collections.IComparer SC()
		{
			return map.BE();
		}
		public virtual object NC()
		{
			return map.EE();
		}
		public virtual object PC()
		{
			return map.SE();
		}
		public override bool G
		{
			get
			{
				return map.I;
			}
		}
		public override HG HE()
		{
			return map.O().HE();
		}
		public override bool Remove(object o)
		{
			// J returns Marker only when the element was present.
			return (map.J(o) == XAC.Marker);
		}
		public override int Count
		{
			get
			{
				return map.V();
			}
		}
		private static readonly object Marker = new object();
	}
}
