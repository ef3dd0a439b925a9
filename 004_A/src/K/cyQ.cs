/*
 * Stores one value per key in a single Xj map and reads it back as object, bool, double or int,
 * giving false, 0.0 or 0 when the key has no entry.
 */
using System;

using zaldaNia.jalsaTro.Algorithms;

namespace k {
  /// <summary>
  /// answers and temporary values storage using hashtable
  /// </summary>
  internal sealed class cyQ : clX {
	private Xj map;
	public cyQ()
	{
	  map = new Xj();
	}
    public void Xw(cli key, object value)
    {
	  map.P(key, value);
    }

    public object F(object key)
    {
	  return map.NA(key);
	}

    public void XJ(cli key, bool value)
    {
	  // The flag is stored boxed, and J unboxes it with a cast to bool, so a key written through
	  // the int or double setter and read through J fails that cast.
	  map.P(key, (value==true) ? (object)true : (object)false);
    }
	public bool J(object key)
    {
	  object r = map.NA(key);
	  if (r == null) {
		return false;
      }
	  return Hr.W((System.IConvertible)(bool)r);
	}
	public void Xz(cli key, double value)
    {
	  map.P(key, value);
    }
	public double w(object key)
    {
	  object r = map.NA(key);
	  if (r == null) {
		return 0.0;
      }
	  return Hr.s((System.IConvertible)(double)r);
    }
	public void cU(cli key, int value)
	{
	  map.P(key, value);
	}
	public int M(object key)
	{
	  object r = map.NA(key);
	  if (r == null) {
		return 0;
      }
	  return Hr.v((System.IConvertible)(int)r);
	}

	/// <summary>
	/// removes all informations
	/// </summary>
    public void cN()
	{
	  map.NE();
	}
  }
}
