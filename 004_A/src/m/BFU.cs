/*
 * Keeps one object per key in a Ga map. The typed setters box bool, double and int values. The
 * typed getters return false, 0.0 or 0 for a missing (null) entry, and otherwise pass the stored
 * value to re as IConvertible, so a value that is not IConvertible throws InvalidCastException.
 */
namespace M
{
	sealed class BFU : BGy
	{
		private Ga values;

		public void or(BGx a, object b)
		{
			values.u(a, b);
		}

		public object I(object a)
		{
			return values.gn(a);
		}

		public void ov(BGx a, bool b)
		{
			values.u(a, (object)b);
		}

		public bool z(object a)
		{
			object value = values.gn(a);
			if (value == null)
			{
				return false;
			}
			return re.h((System.IConvertible)value);
		}

		public void oz(BGx a, double b)
		{
			values.u(a, (object)b);
		}

		public double v(object a)
		{
			object value = values.gn(a);
			if (value == null)
			{
				return 0.0;
			}
			return re.U((System.IConvertible)value);
		}

		public void Js(BGx a, int b)
		{
			values.u(a, (object)b);
		}

		public int r(object a)
		{
			object value = values.gn(a);
			if (value == null)
			{
				return 0;
			}
			return re.W((System.IConvertible)value);
		}

		public void C()
		{
			values.gw();
		}

		public BFU()
		{
			values = new Ga();
		}
	}
}
