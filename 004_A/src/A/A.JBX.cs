/*
 * Declares internal PAL, a BXR with four CAL methods taking an object, a bool, a double or an int.
 */
namespace A
{
 internal interface PAL : BXR {
	void RR(CAL R, object L);
	void AR(CAL R, bool L);
	void LR(CAL R, double L);
	void SR(CAL R, int L);
 }
}
