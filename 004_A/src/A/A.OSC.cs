/*
 * Keeps bool, double and int values in one VAC keyed by ZSC objects. Each getter returns false,
 * 0.0 or 0 when the lookup gives null; otherwise it unboxes to its exact type. Reading a value
 * through the wrong getter therefore throws InvalidCastException, e.g. an int stored with NE and
 * read with D.
 */
using System;
using zaldaNia.jalsaTro.Algorithms;

namespace A
{
	// A helper class, which encapsulates a VAC dictionary
	internal class OSC : YSC
	{
		private VAC store;

		public OSC(): base()
		{
			store = new VAC();
		}

		public virtual void EE(ZSC key, object value)
		{
			store.D(key, value);
	  }

		public virtual object Q(object key)
		{
			return store.M(key);
	  }

		public virtual void SE(ZSC key, bool value)
		{
			store.D(key, value ? (object)true : (object)false);
	  }


		public virtual bool M(object key)
		{
			object b = store.M(key);
			if (b == null)
			{
				return false;
			}
			return MAC.R((IConvertible)(bool)b);
	  }

		public virtual void CE(ZSC key, double value)
		{
			store.D(key, value);
	  }

		public virtual double D(object key)
		{
			object b = store.M(key);
			if (b == null)
			{
				return 0.0;
			}
			return MAC.V((IConvertible)(double)b);
	  }

		public virtual void NE(ZSC key, int value)
		{
			store.D(key, value);
	  }

		public virtual int J(object key)
		{
			object b = store.M(key);
			if (b == null)
			{
				return 0;
			}
			return MAC.P((IConvertible)(int)b);
	  }

		public virtual void R()
		{
			store.U();
	  }
	}
}
