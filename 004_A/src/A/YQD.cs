/*
 * Public collection contract extending both ICollection and ICollection<object>; redeclaring Count
 * resolves the ambiguity between the two inherited Count members, and JQ comes in object-array and
 * Array overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace A
{
	public interface YQD : ICollection, ICollection<object>
	{
		IH WQ();

		bool Remove(object o);

		bool OQ(YQD I);

		bool LQ(YQD I);

		int Count
		{
			get;
		}

		bool L(object I);

		bool Z(YQD I);

		void Clear();

		bool Contains(object o);

		bool RQ(YQD I);

		bool J
		{
			get;
		}

		object[] JQ();

		Array JQ(Array I);
	}
}
