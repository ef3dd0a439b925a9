using System;
namespace A
{
	/// <summary>
	/// This class provides convenient methods to access
	/// the values of the <seealso cref="KSE"/> and <seealso cref="ABE"/>
	/// Objects of a <seealso cref="JIS"/>.
	/// </summary>
	/// <seealso cref="JIS"/>
	internal class GAS : EAS
	{

		/// <summary>
		/// Stateless: values are looked up directly, and the casts throw if given a node or edge of
		/// the wrong type.
		/// </summary>
		public GAS()
		{
		}

		/// <summary>
		/// Convenience method, which retrieves the corresponding node value
		/// for the given node.</summary>
		/// <param name="rt">The result to search in.</param>
		/// <param name="o">The Node to search for
		/// </param>
		/// <returns>  The NodeValue corresponding to the given node.
		/// </returns>
		public override JIS.DIS KE(JIS rt, Object o)
		{
			return rt.P((KSE) o);
		}


		/// <summary>
		/// Convenience method, which retrieves the corresponding edge value
		/// for the given edge.
		/// </summary>
		/// <param name="rt">The result to search in.</param>
		/// <param name="o">The Edge to search for.
		/// </param>
		/// <returns>  The EdgeValue corresponding to the given edge.
		/// </returns>
		public override JIS.MIS RE(JIS rt,Object o)
		{
			return rt.P((ABE) o);
		}
	}
}
