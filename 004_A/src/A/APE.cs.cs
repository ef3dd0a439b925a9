/*
 * Contract with an object-returning method, a read-write object property and two TPE-taking
 * methods.
 */
namespace A
{

	public interface APE 
	{
		object WQ();
		object XQ
		{
			get;
			set;
		}
		void EM(TPE S, bool P);
		bool BM(TPE S);
	}

}
