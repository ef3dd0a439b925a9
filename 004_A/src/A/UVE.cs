/*
 * Declares properties of URE, KSE, ABE, RHE, DES, object, bool and JRE types; of these, only CE
 * can also be set.
 */
namespace A
{
	public interface UVE
	{
		URE BE
		{
			get;
		}
		KSE M
		{
			get;
		}
		ABE Q
		{
			get;
		}
		/// <summary>
		/// J and O are both RHE, H and G are both DES, and U, W and D are all object.
		/// </summary>
		RHE J
		{
			get;
		}
		DES H
		{
			get;
		}
		RHE O
		{
			get;
		}
		DES G
		{
			get;
		}
		object U
		{
			get;
		}
		object W
		{
			get;
		}
		object D
		{
			get;
		}
		bool EE
		{
			get;
		}
		bool SE
		{
			get;
		}
		JRE Z
		{
			get;
		}
		bool CE
		{
			get;
			set;
		}
	}
}
