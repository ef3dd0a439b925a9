/*
 * Stores values per key in a TO map. Typed getters return false, 0 or 0.0 when nothing is stored
 * for a key; otherwise they unbox the value and pass it through Wi.
 */
using System;
using m;

namespace zaldaNia.Layout.Hierarchic
{
	internal sealed class HashDataMap : exe
	{
		private TO map;

		public HashDataMap()
		{
			map = new TO();
		}

		public void Rc(exT key, object value)
		{
			map.V(key, value);
		}

		public object U(object key)
		{
			return map.Pz(key);
		}

		public void Rx(exT key, bool value)
		{
			map.V(key, (object)value);
		}

		public bool O(object key)
		{
			object value = map.Pz(key);
			if (value == null)
			{
				return false;
			}
			// The unboxing throws if the key holds another type, for example an int stored by Rz;
			// i and L behave the same way.
			return Wi.p((IConvertible)(bool)value);
		}

		public void RS(exT key, double value)
		{
			map.V(key, (object)value);
		}

		public double i(object key)
		{
			object value = map.Pz(key);
			if (value == null)
			{
				return 0d;
			}
			return Wi.w((IConvertible)(double)value);
		}

		public void Rz(exT key, int value)
		{
			map.V(key, (object)value);
		}

		public int L(object key)
		{
			object value = map.Pz(key);
			if (value == null)
			{
				return 0;
			}
			return Wi.s((IConvertible)(int)value);
		}

		public void m()
		{
			map.gg();
		}
	}
}
