/*
 * List contract over objects that joins DES, the non-generic IList and IList<object>, adding
 * index-based variants of DES operations.
 */
using System.Collections;

namespace A
{
	public interface DBE : DES, System.Collections.IList, System.Collections.Generic.IList<System.Object>
	{
		bool M(System.Object S);
		bool D(DES S);
		void M(int S, System.Object P);
		bool D(int S, A.DES P);
		System.Object NS(int S);
		int IndexOf(System.Object o);
		int ES(System.Object S);
		A.JBE UE();
		A.JBE UE(int S);
		/// <summary>
		/// Remove, Clear, Contains, IndexOf and Count are redeclared so that calls through DBE bind
		/// to one member instead of clashing between inherited interfaces.
		/// </summary>
		bool Remove(System.Object o);
		bool ZE(DES S);
		System.Object CS(int S);
		System.Object SS(int S, System.Object P);
		A.DBE PS(int S, int P);
		void Clear();
		bool Contains(System.Object o);
		int Count { get; }
	}
}
