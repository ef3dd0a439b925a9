/*
 * Base for layouter add-ons that must not be registered twice. dS runs the check in a and then the
 * hook r, which is empty here. a walks the list from layouter.ad() and throws
 * InvalidOperationException when an entry's oC.g result is this instance's runtime type. t instead
 * throws unless some entry matches the required type.
 */
using System;
using y.geom;
using y.layout;
namespace r
{
	internal abstract class YEC : Yth
	{
		protected YEC()
		{
		}
		public virtual void dS(YtG layouter)
		{
			this.a(layouter);
			this.r(layouter);
		}
		protected virtual void r(YtG layouter)
		{
		}
		protected virtual void a(YtG layouter)
		{
			tV features = layouter.ad();
			int index = 0;
			while (index < features.y)
			{
				Yth feature = (Yth)features.A(index);
				if (object.ReferenceEquals(oC.g<object>(feature, 550, 'Ȕ'), this.GetType()))
				{
					throw new InvalidOperationException(YEE.I<string, string>("This feature has already been added: ", tK.bK.bU.m<Type>(Vf.A<object>(this, 399, 505), 967, 956), 304, 349));
				}
				index++;
			}
		}
		protected virtual void t(YtG layouter, Type required)
		{
			tV features = layouter.ad();
			int index = 0;
			while (index < features.y)
			{
				Yth feature = (Yth)features.A(index);
				if (object.ReferenceEquals(oC.g<object>(feature, 239, 'Ý'), required))
				{
					return;
				}
				index++;
			}
			throw new InvalidOperationException("The feature " + tK.bK.bU.m<Type>(required, 783, 884) + " must be added to the layouter before adding " + this.GetType().FullName);
		}
	}
}
