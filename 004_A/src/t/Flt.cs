namespace t
{
	/// <summary>
	/// Implementation of <see cref="rY"/> that ignores all values set and returns default values.
	/// </summary>
	abstract public class Flt:rY
	{
		/// <summary>
		/// Setters throw the value away, so a read right after a write still returns the default.
		/// </summary>
		virtual public void t(System.Object a, System.Object b)
		{
		}

		virtual public System.Object t(System.Object a)
		{
			return null;
		}

		virtual public void p(System.Object a, bool b)
		{
		}

		virtual public bool p(System.Object a)
		{
			return false;
		}

		virtual public void h(System.Object a, double b)
		{
		}

		virtual public double h(System.Object a)
		{
			return 0;
		}

		virtual public void w(System.Object a, int b)
		{
		}

		virtual public int w(System.Object a)
		{
			return 0;
		}
	}
}
