/*
 * Declares graph element contracts, a set of methods that return new nodes and edges, and two
 * small enums.
 */
using System;
namespace A
{
	public interface FAC
	{
		KZ U {
			get;
		}
		HZ R {
			get;
		}
		object L {
			get; 
			set;
		}
	}
	public interface BXC
	{
		DBC U(FXC G, TGC M, object I);
		DBC R(FXC G, object M);
		DBC L(FXC G, object M);
		KGC H(FXC G, DBC M, DBC I, object P, bool U);
		KGC S(FXC G, DBC M, DBC I, object P);
		KGC D(FXC G, DBC M, DBC I, object P, object U);
	}

	public interface CKC:FAC
	{
		TAC H {
			get;
		}
		WWC D {
			get;
		}
	}
	/// <summary>
	/// Flag values 1 and 2 can be combined, giving 3 when both are set.
	/// </summary>
	[System.Flags]
	public enum BOC:sbyte
	{
		G = 1,
		M = 2,
	}
	public enum CRC:sbyte
	{
		G = 0,
		M = 1,
		I = 2,
		P = 3,
		U = 4,
		R = 5,
		L = 6,
		H = 7,
		S = 8,
		D = 9,
		F = 10,
		K = 11,
		O = 12,
		W = 13,
		T = 14,
		Z = 15,
	}
}
