/*
 * Declares internal HYA, whose single method maps one OXR to another.
 */
namespace A
{
 internal interface HYA { OXR L(OXR R); }
}
