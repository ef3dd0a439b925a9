/*
 * Extends OBE with ZSC-keyed writes for object, bool, double and int values.
 */
namespace A
{
	internal interface YSC : OBE
	{
		void EE(ZSC S, object P);
		void SE(ZSC S, bool P);
		void CE(ZSC S, double P);
		void NE(ZSC S, int P);
	}
}
