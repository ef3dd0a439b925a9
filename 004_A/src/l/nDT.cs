/*
 * Guards features added to a layouter: UU first runs the duplicate check in a and then the W hook,
 * and m lets a subclass demand that another feature type was added earlier.
 */
using System;

namespace @l
{
	internal abstract class nDT : nnB
	{
		public virtual void UU(nnw layouter)
		{
			// The check runs before W, so the subclass hook is never reached for a rejected
			// duplicate.
			a(layouter);
			W(layouter);
		}

		protected virtual void W(nnw layouter)
		{
		}

		protected virtual void a(nnw layouter)
		{
			DX features = layouter.ad();
			for (int index = 0; index < features.i; index++)
			{
				nnB feature = (nnB)features.M(index);
				// Throws when any registered feature's nHO.u value matches this object's runtime
				// type.
				if ((object)nHO.u<object>(feature, 638, 535) == (object)GetType())
					throw new InvalidOperationException(npH.m<string, string>("This feature has already been added: ", Vw.Adv.j<Type>(nMp.y<object>(this, 1020, 984), 419, 'ƴ'), 926, 980));
			}
		}

		/// <summary>
		/// Returns at the first match, so only a full pass with no match throws; an empty feature
		/// list always fails.
		/// </summary>
		protected virtual void m(nnw layouter, Type requiredType)
		{
			DX features = layouter.ad();
			for (int index = 0; index < features.i; index++)
			{
				nnB feature = (nnB)features.M(index);
				if ((object)nHO.u<object>(feature, 525, 612) == (object)requiredType)
					return;
			}
			throw new InvalidOperationException(string.Concat("The feature ", Vw.Adv.j<Type>(requiredType, 148, '\u0083'), " must be added to the layouter before adding ", GetType().FullName));
		}
	}
}
