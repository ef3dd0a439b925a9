/*
 * Base for GBE maps whose four setters throw NotSupportedException and whose W returns false, so
 * subclasses override only the operations they support.
 */
using System;
namespace A
{
	public abstract class WMC : GBE
	{
		protected WMC()
		{
		}
		
		public virtual void H(object nc, object s)
		{
			throw new System.NotSupportedException();
		}
		
		public virtual void G(object nc, int v)
		{
			throw new System.NotSupportedException();
		}
		
		public virtual void O(object nc, double v)
		{
			throw new System.NotSupportedException();
		}
		
		public virtual void U(object nc, bool b)
		{
			throw new System.NotSupportedException();
		}
		
		public virtual bool W(object nc)
		{
			return false;
		}
	}
}
