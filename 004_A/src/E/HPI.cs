/*
 * Gives data maps default setters for objects, ints, doubles and bools that each throw
 * NotSupportedException, so subclasses override only the setters they support.
 */
namespace E
{
	/// 
	/// Base class for data maps whose setters are not supported.
	/// 
	public abstract class HPI : oH
	{
		public virtual void q(object key, object value)
		{
			throw new System.NotSupportedException();
		}

		public virtual void y(object key, int value)
		{
			throw new System.NotSupportedException();
		}

		public virtual void r(object key, double value)
		{
			throw new System.NotSupportedException();
		}

		public virtual void V(object key, bool value)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Returns false for any key unless a subclass overrides it.
		/// </summary>
		public virtual bool D(object key)
		{
			return false;
		}
	}
}
