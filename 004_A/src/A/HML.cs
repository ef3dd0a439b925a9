/*
 * Joins ICollection with ICollection<object> and adds methods that take other HML instances, plus
 * XM for array output.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
	public interface HML : ICollection, ICollection<object>
	{
		bool H
		{
			get;
		}

		/// <summary>
		/// Redeclaring Count with new resolves the ambiguity between the two inherited Count
		/// properties.
		/// </summary>
		new int Count
		{
			get;
		}

		bool I(object M);

		bool D(HML M);

		void Clear();

		bool Contains(object o);

		bool CM(HML M);

		WX VM();

		bool Remove(object o);

		bool IM(HML M);

		bool DM(HML M);

		object[] XM();

		Array XM(Array M);
	}
}
