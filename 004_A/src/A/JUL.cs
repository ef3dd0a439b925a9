using System;

namespace A
{
	
	internal class JUL:UB
	{
		
		public JUL():base()
		{
			values = new OOL();
		}
		
		/// <summary> Accepts nodes only.
		/// 
		/// </summary>
		
		public override bool H(object item)
		{
			// Only VAR nodes are accepted.
			return (item is VAR);
		}
		
		/// <summary> Returns the value stored for the given key.
		/// 
		/// </summary>
		
		public override object O(object key)
		{
			return values.K(key);
		}
		
		/// <summary> Stores a value for a node.
		/// 
		/// </summary>
		public virtual void  W(VAR node, System.Object value)
		{
			values.G(node, value);
		}
		private OOL values;
	}
}
