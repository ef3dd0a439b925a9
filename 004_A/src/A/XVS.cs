/*
 * Base for layouter features: K runs the duplicate check S and then the F hook, which is empty
 * here. Both checks scan layouter.ZE() and compare runtime types exactly, so subclasses of a
 * feature do not count as that feature.
 */
using System;

namespace A
{
	internal abstract class XVS : WVS
	{
		protected XVS()
		{
		}

		public virtual void K(ZIS layouter)
		{
			S(layouter);
			F(layouter);
		}

		protected virtual void F(ZIS layouter)
		{
		}

		protected virtual void S(ZIS layouter)
		{
			DBE features = layouter.ZE();
			for (int i = 0; i < features.Count; i++)
			{
				WVS feature = (WVS)features.NS(i);
				if (feature.GetType() == GetType())
				{
					throw new InvalidOperationException("This feature has already been added: " + GetType().FullName);
				}
			}
		}

		protected virtual void S(ZIS layouter, Type requiredType)
		{
			DBE features = layouter.ZE();
			for (int i = 0; i < features.Count; i++)
			{
				WVS feature = (WVS)features.NS(i);
				if (feature.GetType() == requiredType)
				{
					return;
				}
			}
			throw new InvalidOperationException("The feature " + requiredType.FullName + " must be added to the layouter before adding " + GetType().FullName);
		}
	}
}
