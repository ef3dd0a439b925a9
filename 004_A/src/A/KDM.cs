/*
 * Declares a public contract with getters S and U and a read-write object property J.
 */
namespace A
{
	public interface KDM
	{
		DC S
		{
			get;
		}

		QC U
		{
			get;
		}

		object J
		{
			get;
			set;
		}
	}
}
