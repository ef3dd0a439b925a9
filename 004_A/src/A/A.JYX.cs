/*
 * Declares internal VGA with a single parameterless method W.
 */
namespace A
{
 internal interface VGA { void W(); }
}
