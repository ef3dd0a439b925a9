/*
 * Thin wrapper over PlanarEmbedder: each member passes its argument straight to the embedder and
 * returns its answer, and ExtractedEdges returns the embedder's edge list.
 */
using zaldaNia.Algorithms;
internal class PlanarityTester
{
  internal PlanarEmbedder Tester;

  public PlanarityTester() => this.Tester = new PlanarEmbedder();

  public virtual bool IsPlanar(zaldaNia.Algorithms.Graph graph) => this.Tester.AcceptsGraph(graph);

  public virtual bool TestPlanarization(PlanarizedEmbedding embedding) => this.Tester.AcceptsItem(embedding);

  public virtual EdgeList ExtractedEdges => this.Tester.Edges();

  public virtual bool CanExtract(PlanarizedEmbedding embedding) => this.Tester.TryEmbed(embedding);
}
