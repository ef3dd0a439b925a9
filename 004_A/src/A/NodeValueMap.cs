namespace A
{
	/// <summary>
	/// A read-only view to the outside that accepts only nodes as keys; values are set through Set.
	/// </summary>
	internal class NodeValueMap : PO
	{
		private VAC values;

		public NodeValueMap()
		{
			values = new VAC();
		}

		public override bool W(object key)
		{
			return key is KSE;
		}

		public override object Q(object key)
		{
			return values.M(key);
		}

		public virtual void Set(KSE node, object value)
		{
			values.D(node, value);
		}
	}

}
