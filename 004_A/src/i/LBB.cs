/*
 * Base for layouter features. uF runs the duplicate check in a first and then the empty hook w. A
 * subclass can call r to require that another feature type is already on the layouter.
 */
using System;

namespace i
{
	internal abstract class LBB : LNe
	{
		protected LBB()
		{
		}

		public virtual void uF (LNw layouter)
		{
			a(layouter);
			w(layouter);
		}

		protected virtual void w (LNw layouter)
		{
		}

		/// <summary>
		/// Throws when any feature already in layouter.ad() yields this instance's runtime type
		/// through Fe.O, so each concrete feature type can be added once.
		/// </summary>
		protected virtual void a (LNw layouter)
		{
			BN features = layouter.ad();
			for (int i = 0; i < features.B; i++)
			{
				LNe feature = (LNe) features.O(i);
				if ((object) Fe.O<object>(feature, 531, 600) == (object) GetType())
				{
					throw new InvalidOperationException(jP.h<string, string>("This feature has already been added: ", jr.d<Type>(vx.a<object>(this, 'ː', '˓'), 'o', 67), 70, 2));
				}
			}
		}

		protected virtual void r (LNw layouter, Type featureType)
		{
			BN features = layouter.ad();
			for (int i = 0; i < features.B; i++)
			{
				LNe feature = (LNe) features.O(i);
				if ((object) Fe.O<object>(feature, 118, 61) == (object) featureType)
				{
					return;
				}
			}
			throw new InvalidOperationException("The feature " + jr.d<Type>(featureType, 'ʵ', 665) + " must be added to the layouter before adding " + GetType().FullName);
		}
	}
}
