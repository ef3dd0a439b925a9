/*
 * Declares internal PCA with two void methods, each taking one JCR.
 */
namespace A
{
 internal interface PCA
 {
  void MR(JCR R);
  void IR(JCR R);
 }
}
