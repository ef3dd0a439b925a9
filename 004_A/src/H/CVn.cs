namespace H
{
	/// <summary>A Node Data provider.</summary>
	internal sealed class CVn:VW
	{
		/// <summary>The accessor for node data.</summary>
		private VE accessor;
		/// <summary>Constructor.</summary>
		public CVn()
		{
			accessor = new VE();
		}
		/// <summary>Returns if the key is valid.</summary>
		/// <returns>
		/// Is the key of type <code>Cx</code>?
		/// </returns>
		public override bool tg(object key)
		{
			// Only Cx instances are accepted as keys.
			return key is Cx ? true : false;
		}
		/// <summary>Returns the data mapped to key.</summary>
		public override object D(object key)
		{
			// The lookup is handed to the shared accessor, which also stores the entries that X
			// adds.
			return accessor.tA(key);
		}
		/// <summary>
		/// Adds or replaces the entry (key, object) to the registry.
		/// </summary>
		public void X(Cx key, object obj)
		{
			accessor.Px(key, obj);
		}
	}
}
