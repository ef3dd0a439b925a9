/*
 * Declares four object-argument lookups that return FQE, NQE, RQE arrays and UQE arrays, plus a
 * parameterless member that returns an HY.
 */
namespace A
{
	public interface KZE
	{
		FQE IC(object S);
		NQE ZC(object S);
		RQE[] QC(object S);
		UQE[] MC(object S);
		HY DC();
	}
}
