/*
 * Base for layouter features that check the layouter's current feature list before they attach. vT
 * runs the duplicate check a and then the hook w, which subclasses override to do the attaching.
 * Both checks compare exact runtime types, so an instance of a subclass does not count as a match.
 */
namespace E
{
	#region L1 E.HHT.cs
	internal abstract class HHT: HHo
	{
		protected HHT() {}
		#region L2 E.HHT
		#region L3 E.HHT.vT
		public virtual void vT( HBZ layouter )
		{
			a( layouter );
			w( layouter );
		}
		#endregion
		#region L3 E.HHT.w
		protected virtual void w( HBZ layouter )
		{
		}
		#endregion

		#region L3 E.HHT.a
		protected virtual void a( HBZ layouter )
		{
			Sr features = layouter.ad();
			for( int index = 0; index < features.i; index++ )
			{
				HHo feature = ( HHo ) features.J( index );
				if( feature.GetType() == GetType() )
				{
					// Also throws when this very instance already appears in the list.
					throw new System.InvalidOperationException( "This feature has already been added: " + HHP.q( this.GetType(), 446, 475 ) );
				}
			}
		}
		#endregion

		#region L3 E.HHT.O
		protected virtual void O( HBZ layouter, System.Type requiredType )
		{
			Sr features = layouter.ad();
			for( int index = 0; index < features.i; index++ )
			{
				HHo feature = ( HHo ) features.J( index );
				if( feature.GetType() == requiredType )
				{
					return;
				}
			}
			// Subclasses call this to state a feature they depend on, and the required feature
			// must be added first.
			throw new System.InvalidOperationException( "The feature " + HHP.q( requiredType, 352, 261 ) + " must be added to the layouter before adding " + this.GetType().FullName );
		}
		#endregion
		#endregion
	}
	#endregion
}
