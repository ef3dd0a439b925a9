/*
 * Holds integer counters for a layout run: timings for nested stages, plus result measures such as
 * crossings, bends, edge length, width and height. p adds another instance into this one field by
 * field, so several runs can be totalled before ToString is called. ToString renders the totals as
 * a multi-line text report.
 */
using System.Text;

namespace K
{
  internal sealed class eCM
  {
    /// <summary>
    /// Fields D to TT are timings, nested as the labels in ToString show: D is the total; T
    /// contains W, v and X; then come S and N; under N sit A, J and TT, and J in turn contains C,
    /// y, z and TD.
    /// </summary>
    public int D;
    public int T;
    public int W;
    public int v;
    public int X;
    public int S;
    public int N;
    public int A;
    public int J;
    public int C;
    public int y;
    public int z;
    public int TD;
    public int TT;
    /// <summary>
    /// Te to TN measure the result: crossings, bends, total edge length, width, height, then counts
    /// of directed and undirected non-subgraph edges.
    /// </summary>
    public int Te;
    public int TW;
    public int Tv;
    public int TX;
    public int To;
    public int TS;
    public int TN;

    /// <summary>
    /// Adds every field of other into this instance, so one object can accumulate several runs.
    /// Sums past int.MaxValue wrap around in an unchecked context.
    /// </summary>
    public void p(eCM other)
    {
      this.D += other.D;
      this.T += other.T;
      this.W += other.W;
      this.v += other.v;
      this.X += other.X;
      this.S += other.S;
      this.N += other.N;
      this.A += other.A;
      this.J += other.J;
      this.C += other.C;
      this.y += other.y;
      this.z += other.z;
      this.TD += other.TD;
      this.TT += other.TT;
      this.TW += other.TW;
      this.Te += other.Te;
      this.Tv += other.Tv;
      this.TX += other.TX;
      this.To += other.To;
      this.TS += other.TS;
      this.TN += other.TN;
    }

    /// <summary>
    /// Writes one line per field, in declaration order: the label, the value and a newline. The
    /// leading spaces in each label show how the timings nest. The first thirteen lines are written
    /// through eFv.b; the others are appended to the builder directly.
    /// </summary>
    public override string ToString()
    {
      StringBuilder stringBuilder = new StringBuilder();
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "Total time: ", (object) this.D, (object) "\n", 'μ', 980), 953, 1008);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "  Embedder time: ", (object) this.T, (object) "\n", '¬', 196), 893, 820);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "    Subgraph time: ", (object) this.W, (object) "\n", 'ʀ', 744), 279, 350);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "    Routing time: ", (object) this.v, (object) "\n", 'ϊ', 930), 994, 939);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "    Rerouting time: ", (object) this.X, (object) "\n", '̽', 853), 915, 986);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "  Layout time: ", (object) this.S, (object) "\n", '\u0094', 252), 219, 146);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "  Compaction time: ", (object) this.N, (object) "\n", '͜', 820), 503, 446);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "    preprocessing: ", (object) this.A, (object) "\n", 'Ɩ', 510), 559, 614);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "    main: ", (object) this.J, (object) "\n", 'ɲ', 538), 52, 125);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "      init: ", (object) this.C, (object) "\n", 'ę', 369), 85, 28);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "      heur: ", (object) this.y, (object) "\n", 'ʹ', 721), 1006, 935);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "      main: ", (object) this.z, (object) "\n", '˝', 693), 340, 285);
      eFv.b<string, StringBuilder>(stringBuilder, eCR.eaO.t<object, object, object>((object) "      post: ", (object) this.TD, (object) "\n", 'ϛ', 947), 284, 341);
      stringBuilder.Append((object) "    postprocessing: ").Append((object) this.TT).Append((object) "\n");
      stringBuilder.Append((object) "Crossings: ").Append((object) this.Te).Append((object) "\n");
      stringBuilder.Append((object) "Bends: ").Append((object) this.TW).Append((object) "\n");
      stringBuilder.Append((object) "Total Edge Length: ").Append((object) this.Tv).Append((object) "\n");
      stringBuilder.Append((object) "Width: ").Append((object) this.TX).Append((object) "\n");
      stringBuilder.Append((object) "Height: ").Append((object) this.To).Append((object) "\n");
      stringBuilder.Append((object) "NonSubgraphDirectedEdges: ").Append((object) this.TS).Append((object) "\n");
      stringBuilder.Append((object) "NonSubgraphUndirectedEdges: ").Append((object) this.TN).Append((object) "\n");
      return stringBuilder.ToString();
    }

    public eCM()
    {
    }
  }
}
