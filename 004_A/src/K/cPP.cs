/*
 * Base implementation of ME in which every setter does nothing and every getter returns the type's
 * default: null, false, 0.0 or 0.
 */
using System.Runtime.CompilerServices;
using System.Resources;
using System.Xml.Serialization;
using y;

namespace k
{
	public abstract class cPP : ME
	{
		public virtual void k(object key, object value)
		{
		}

		public virtual object k(object key)
		{
			return null;
		}

		public virtual void l(object key, bool value)
		{
		}

		public virtual bool l(object key)
		{
			return false;
		}

		public virtual void A(object key, double value)
		{
		}

		public virtual double A(object key)
		{
			return 0.0;
		}

		public virtual void T(object key, int value)
		{
		}

		public virtual int T(object key)
		{
			return 0;
		}

		/// <summary>
		/// Protected, so only derived classes can be created.
		/// </summary>
		protected cPP()
		{
		}
	}
}
