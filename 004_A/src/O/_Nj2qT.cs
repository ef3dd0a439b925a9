/*
 * Base for layouter features. Install first rejects a feature whose type is already present and
 * then calls the Configure hook. CheckRequired lets a subclass demand that another feature type
 * was added earlier.
 */
using System;

namespace O
{
	internal abstract class AbstractLayouterFeature : hQ
	{
		protected AbstractLayouterFeature()
		{
		}

		public virtual void Install(hA layouter)
		{
			CheckNotInstalled(layouter);
			Configure(layouter);
		}

		protected virtual void Configure(hA layouter)
		{
		}

		protected virtual void CheckNotInstalled(hA layouter)
		{
			DZ features = layouter.ab();
			for (int index = 0; index < features.S; index++)
			{
				hQ feature = (hQ)features.W(index);
				// Compares by reference the value AQF.X yields for each installed feature with
				// this instance's runtime type.
				if ((object)AQF.X<object>(feature, 764, 734) == (object)GetType())
				{
					throw new InvalidOperationException(EF.ro.h<string, string>("This feature has already been added: ", ZI.muG.w<Type>(AAA.F<object>(this, 889, 806), 820, 807), 677, 665));
				}
			}
		}

		protected virtual void CheckRequired(hA layouter, Type requiredType)
		{
			DZ features = layouter.ab();
			for (int index = 0; index < features.S; index++)
			{
				hQ feature = (hQ)features.W(index);
				if ((object)AQF.X<object>(feature, 743, 709) == (object)requiredType)
				{
					// The first match ends the search; with no match, the exception below names
					// both types.
					return;
				}
			}
			throw new InvalidOperationException("The feature " + ZI.muG.w<Type>(requiredType, 507, 488) + " must be added to the layouter before adding " + GetType().FullName);
		}
	}
}
