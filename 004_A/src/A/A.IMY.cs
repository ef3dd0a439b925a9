/*
 * Declares internal JQA, whose single method U accepts a KQA.
 */
namespace A
{
 internal interface JQA { void U(KQA R); }
}
