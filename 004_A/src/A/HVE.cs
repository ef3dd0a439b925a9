/*
 * Declares a public contract of read-only properties alongside methods that return QU values and
 * an int.
 */
namespace A
{
	public interface HVE
	{
		KSE O
		{
			get;
		}
		/// <summary>
		/// BE and EE both take an int and return a QU, and EE also takes an FQE.
		/// </summary>
		QU BE(int S);
		QU EE(int S, FQE P);
		QEE G
		{
			get;
		}
		int W();
		GRE SE
		{
			get;
		}
		object U
		{
			get;
		}
		KSE Q
		{
			get;
		}
		ABE Z
		{
			get;
		}
		int M
		{
			get;
		}
		int J
		{
			get;
		}
		KSE D
		{
			get;
		}
		WVE H
		{
			get;
		}
        DVE.UKE F { get; }
		RAE I
		{
			get;
		}
		KIE V
		{
			get;
		}
	}
}
