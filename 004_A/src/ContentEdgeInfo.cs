/*
 * Holds per-edge data for routing an edge to a group's content: the group node anchoring the edge,
 * the chosen port candidate and a forced flag that stops path search from pinning the port cells
 * to a fixed candidate.
 */
using zaldaNia.Algorithms;
using zaldaNia.Layout;

class ContentEdgeInfo {
  private readonly Node anchorNode;
  private PortCandidate portCandidate;
  private bool forced;

  public ContentEdgeInfo(Node anchorNode) {
    this.anchorNode = anchorNode;
  }

  public virtual Node GetAnchorNode() {
    return this.anchorNode;
  }

  public virtual PortCandidate GetPortCandidate() {
    return this.portCandidate;
  }

  public virtual void SetPortCandidate(PortCandidate portCandidate) {
    this.portCandidate = portCandidate;
  }

  public virtual bool IsForced() {
    return this.forced;
  }

  public virtual void SetForced(bool forced) {
    this.forced = forced;
  }
}
