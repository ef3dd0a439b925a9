/*
 * Keeps two boolean edge marks and an integer cost in step with an edge and its graphData.x
 * partner. im handles an edge replaced by parts, and ir handles parts joined back into one edge.
 * Both marks and the cost go to every part and every part's partner. The split mark goes to one
 * part and one partner only, and ir gathers it back with a logical or.
 */
namespace p
{
  internal sealed class GlA : GdR
  {
    private WV firstMarks;
    private WV splitMarks;
    private WV secondMarks;
    private WV edgeCosts;
    private Gdb graphData;

    public GlA(Gdb graph, WV first, WV second, WV split, WV costs)
    {
      firstMarks = first;
      secondMarks = second;
      splitMarks = split;
      edgeCosts = costs;
      graphData = graph;
    }

    public void im(GZ edge, GZ[] parts)
    {
      bool first = firstMarks.z(edge);
      bool second = secondMarks.z(edge);
      bool split = splitMarks.z(edge);
      int cost = edgeCosts.U(edge);
      GZ partner = graphData.x(edge);
      // A null partner counts as unmarked on both sides, so it is never looked up.
      bool partnerFirst = partner != null && firstMarks.z(partner);
      bool partnerSecond = partner != null && secondMarks.z(partner);
      bool partnerSplit = partner != null && splitMarks.z(graphData.x(edge));
      GZ partPartner = null;
      for (int index = 0; index < parts.Length; index++)
      {
        GZ part = parts[index];
        partPartner = graphData.x(part);
        firstMarks.Y(part, first);
        firstMarks.Y(partPartner, partnerFirst);
        secondMarks.Y(part, second);
        secondMarks.Y(partPartner, partnerSecond);
        edgeCosts.J(part, cost);
        edgeCosts.J(partPartner, cost);
      }

      // partPartner still holds the last part's partner here. With parts p0, p1 and p2, the
      // partner's split mark lands on p2's partner, and the edge's own split mark lands on p0.
      if (partnerSplit)
        splitMarks.Y(partPartner, true);
      if (split)
        splitMarks.Y(parts[0], true);
    }

    public void ir(GZ[] parts, GZ edge)
    {
      // Each split flag becomes true if any part, or any part's partner, carries the mark. Marks
      // and cost come from parts[0] alone, so parts must have at least one entry.
      bool split = false;
      bool partnerSplit = false;
      for (int index = 0; index < parts.Length; index++)
      {
        GZ part = parts[index];
        GZ partPartner = graphData.x(part);
        if (splitMarks.z(part))
          split = true;
        if (splitMarks.z(partPartner))
          partnerSplit = true;
      }

      if (split)
        splitMarks.Y(edge, true);
      if (partnerSplit)
        splitMarks.Y(graphData.x(edge), true);

      bool first = firstMarks.z(parts[0]);
      bool second = secondMarks.z(parts[0]);
      int cost = edgeCosts.U(parts[0]);
      GZ firstPartner = graphData.x(parts[0]);
      bool partnerFirst = firstMarks.z(firstPartner);
      bool partnerSecond = secondMarks.z(firstPartner);
      GZ partner = graphData.x(edge);
      firstMarks.Y(edge, first);
      firstMarks.Y(partner, partnerFirst);
      secondMarks.Y(edge, second);
      secondMarks.Y(partner, partnerSecond);
      edgeCosts.J(edge, cost);
      edgeCosts.J(partner, cost);
    }

    public void Xq(GZ a, Gki[] b, Gki[] c)
    {
    }

    public void Xm(GZ a, Gki[] b, Gki[] c)
    {
    }

    /// <summary>
    /// Returns true only when key XOR check equals 100 and value is not a non-empty string. A
    /// non-string value casts to null, so it also counts as empty.
    /// </summary>
    internal static bool k<T0>(T0 value, int key, short check) where T0 : class
    {
      if ((key ^ check) != 100)
        return false;
      return string.IsNullOrEmpty(value as string);
    }
  }
}
