/*
 * Keeps five boolean edge maps in step with an edge and its graphData.x partner while the edge is
 * split into parts or rebuilt from them. im copies the edge's marks to each part and the partner's
 * marks to each part's partner. ir copies them back from parts[0] and its partner, so later parts
 * are ignored. sharedMarks is the exception: the edge's own value is written to both sides.
 */
namespace p
{
  internal sealed class GlX : GdR
  {
    private WV firstMarks;
    private WV secondMarks;
    private WV sharedMarks;
    private WV thirdMarks;
    private WV fourthMarks;
    private Gdb graphData;

    public GlX(Gdb graph, WV first, WV second, WV shared, WV third, WV fourth)
    {
      firstMarks = first;
      secondMarks = second;
      sharedMarks = shared;
      thirdMarks = third;
      fourthMarks = fourth;
      graphData = graph;
    }

    public void im(GZ edge, GZ[] parts)
    {
      bool first = firstMarks.z(edge);
      bool second = secondMarks.z(edge);
      bool shared = sharedMarks.z(edge);
      bool third = thirdMarks.z(edge);
      bool fourth = fourthMarks.z(edge);
      GZ partner = graphData.x(edge);
      // With no partner, every partner mark is taken as false.
      bool partnerFirst = partner != null && firstMarks.z(partner);
      bool partnerSecond = partner != null && secondMarks.z(partner);
      bool partnerThird = partner != null && thirdMarks.z(partner);
      bool partnerFourth = partner != null && fourthMarks.z(partner);
      for (int index = 0; index < parts.Length; index++)
      {
        GZ part = parts[index];
        GZ partPartner = graphData.x(part);
        firstMarks.Y(part, first);
        firstMarks.Y(partPartner, partnerFirst);
        thirdMarks.Y(part, third);
        thirdMarks.Y(partPartner, partnerThird);
        secondMarks.Y(part, second);
        secondMarks.Y(partPartner, partnerSecond);
        fourthMarks.Y(part, fourth);
        fourthMarks.Y(partPartner, partnerFourth);
        // The part's partner gets the edge's shared value, not the partner's own. For example,
        // shared true on the edge makes every part and every part's partner true.
        sharedMarks.Y(part, shared);
        sharedMarks.Y(partPartner, shared);
      }
    }

    public void ir(GZ[] parts, GZ edge)
    {
      // Only parts[0] is read, so parts must hold at least one entry.
      bool first = firstMarks.z(parts[0]);
      bool shared = sharedMarks.z(parts[0]);
      bool third = thirdMarks.z(parts[0]);
      bool second = secondMarks.z(parts[0]);
      bool fourth = fourthMarks.z(parts[0]);
      GZ firstPartner = graphData.x(parts[0]);
      bool partnerFirst = firstMarks.z(firstPartner);
      bool partnerThird = thirdMarks.z(firstPartner);
      bool partnerSecond = secondMarks.z(firstPartner);
      bool partnerFourth = fourthMarks.z(firstPartner);
      GZ partner = graphData.x(edge);
      firstMarks.Y(edge, first);
      firstMarks.Y(partner, partnerFirst);
      secondMarks.Y(edge, second);
      secondMarks.Y(partner, partnerSecond);
      thirdMarks.Y(edge, third);
      thirdMarks.Y(partner, partnerThird);
      sharedMarks.Y(edge, shared);
      sharedMarks.Y(partner, shared);
      fourthMarks.Y(edge, fourth);
      fourthMarks.Y(partner, partnerFourth);
    }

    public void Xq(GZ a, Gki[] b, Gki[] c)
    {
    }

    public void Xm(GZ a, Gki[] b, Gki[] c)
    {
    }
  }
}
