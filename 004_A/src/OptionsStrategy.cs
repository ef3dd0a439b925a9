/*
 * Chooses where the edge set comes from by first testing whether the embedding is already planar.
 * Attach records the outcome in state, with 0 before Attach, 1 for planar and 2 for the fallback;
 * GetEdges then returns the tester's extracted edges or asks the fallback. The fallback is
 * attached only in the non-planar case, and GetEdges throws if Attach was never called.
 */
using System;
using zaldaNia.Algorithms;
internal class OptionsStrategy : IEdgeSource
{
  internal IEdgeSource fallback;
  private int state;
  private PlanarityTester tester;

  public OptionsStrategy(IEdgeSource fallback)
  {
    this.fallback = null;
    // A null fallback is rejected at once, so GetEdges can later call it without a null check.
    if (fallback == null)
      throw new ArgumentException("You must specify a handler for non-planar graphs!");
    this.fallback = fallback;
    this.tester = new PlanarityTester();
  }

  public virtual void Attach(PlanarizedEmbedding embedding)
  {
    if (this.tester.TestPlanarization(embedding))
    {
      this.state = 1;
    }
    else
    {
      this.fallback.Attach(embedding);
      this.state = 2;
    }
  }

  public virtual EdgeList GetEdges()
  {
    if (this.state == 0)
      throw new Exception("Invalid Execution Order: call 'createPlanarization' first!");
    if (this.state == 1)
      return this.tester.ExtractedEdges;
    return this.fallback.GetEdges();
  }
}
