/*
 * Public contract of forty-one method declarations over NEQ, ADQ and WIQ values. OQ, EQ, ZQ and JQ
 * each come as two overloads, the second adding a trailing APQ argument. Every method returning
 * QEQ takes a WIQ first, and every method returning IEQ takes an ADQ first; WD alone takes the
 * nested type HR of YR.
 */
namespace A
{
	public interface DEQ
	{
		NEQ UQ(bool I, int Q);

		NEQ WQ(bool I, int Q);

		void CQ(NEQ I, bool Q);

		QQQ AQ(WIQ I);

		void ED(WIQ I);

		void XQ(ADQ I);

		void GQ(ADQ I);

		ADQ OQ(WIQ I, bool Q);

		ADQ OQ(WIQ I, bool Q, APQ D);

		WIQ LQ(ADQ I);

		ADQ EQ(NEQ I, ADQ Q, WIQ D);

		ADQ EQ(NEQ I, ADQ Q, WIQ D, APQ M);

		void PQ(ADQ I);

		ADQ TD(NEQ I, object Q);

		ADQ ZQ(NEQ I, WIQ Q);

		ADQ ZQ(NEQ I, WIQ Q, APQ D);

		ADQ WD(NEQ I, YR.HR Q, WIQ[] D);

		void CD(ADQ I);

		WIQ SD(ADQ I, ADQ Q, WIQ D, bool M, bool T);

		WIQ KD(ADQ I, ADQ Q, WIQ D, bool M, bool T);

		WIQ XD(ADQ I, ADQ Q, WIQ D);

		WIQ GD(ADQ I, ADQ Q, WIQ D);

		WIQ PD(NEQ I, WIQ Q, ADQ D);

		WIQ OD(WIQ I);

		ADQ LD(NEQ I, WIQ Q);

		WIQ AD(ADQ I);

		IEQ YQ(ADQ I);

		IEQ QD(ADQ I, ADQ Q, WIQ D);

		IEQ JQ(ADQ I, WIQ Q);

		IEQ JQ(ADQ I, WIQ Q, APQ D);

		IEQ BD(ADQ I, object Q, bool D);

		ADQ DD(ADQ I, NEQ Q, sbyte D);

		ADQ MD();

		QEQ HQ(WIQ I);

		QEQ VQ(WIQ I);

		QEQ RQ(WIQ I);

		void RD(WIQ I);

		QEQ ZD(WIQ I, bool Q, LWQ D);

		QEQ UD(WIQ I, object Q, object D);

		WIQ ND(ADQ I, ADQ Q);

		ADQ FD(ADQ I, object Q, NEQ D, WIQ M);
	}
}
