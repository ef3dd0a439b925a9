using System.Collections;
using System.Collections.Generic;

namespace A
{
	public interface XNM : HML, IList, IList<object>
	{
		/// <summary>
		/// Like Remove, Clear and Contains below, this is redeclared with new so that calls on an
		/// XNM bind to one member instead of several inherited ones.
		/// </summary>
		new int Count
		{
			get;
		}

		bool I(object M);

		bool D(HML M);

		void I(int M, object L);

		bool D(int M, HML L);

		object EL(int M);

		int IndexOf(object o);

		int ML(object M);

		HNM BM();

		HNM BM(int M);

		bool Remove(object o);

		bool IM(HML M);

		object OL(int M);

		object LL(int M, object L);

		XNM TL(int M, int L);

		void Clear();

		bool Contains(object o);
	}
}
