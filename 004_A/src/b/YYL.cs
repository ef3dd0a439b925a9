/*
 * Splits the orthogonal polygons of a style object into rectangles by rewriting each polygon's
 * boundary as a list of YCO segments. bM stores the style and the two coordinate maps, then l
 * walks every polygon from bnh.A(), turns its corners into segments and hands that list to H. H
 * keeps cycling the list and calling Q, which rewrites a matching run of four segments and ties
 * coordinates in bni or F together through YCf.J. The maps must be set by bM before l runs.
 */
using System;
using System.IO;
using zaldaNia.jalsaTro;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Styles;
using zaldaNia.jalsaTro.Algorithms.Util;
using zaldaNia.jalsaTro.Layout;
namespace b
{
  /// <summary>
  /// Provides functionality to split an orthogonal polygon into a set of rectangles.
  /// </summary>
  internal sealed class YYL : YYU
  {
    /// <summary>
    /// Style that supplies the polygons, a per-node angle value from TE and a per-node direction
    /// from yu.
    /// </summary>
    private Yin bnh;
    /// <summary>
    /// bni is the xcoord map and F the ycoord map given to bM; l(YfR) reads segment ends from them
    /// and Q links entries in them through YCf.J.
    /// </summary>
    private YCq bni;
    private YCq F;

    public void bM(Yin orthostyle, YCq xcoord, YCq ycoord)
    {
      bnh = orthostyle;
      bni = xcoord;
      F = ycoord;
      // Decomposition starts at once, so all three fields must be assigned before this call.
      l();
    }

    public void l()
    {
      YfY nodesIt = bnh.A();
      while (nodesIt.h)
      {
        H(l(nodesIt.hd()));
        nodesIt.G();
      }
    }

    private void H(Yf nodearray)
    {
      // i counts rotations without a match; when Q succeeds the list has changed, so the count
      // restarts and the bound is re-read. The loop ends only after curr failures in a row, a full
      // cycle with no match.
      int curr = nodearray.C;
      int i = 0;
      while (i < curr)
      {
        if (Q(nodearray))
        {
          i = 0;
          curr = nodearray.C;
        }
        else
        {
          // Moves the entry from n() to the end, so the next Q call sees the list starting one
          // segment later.
          nodearray.Add(nodearray.n());
          i = i+1;
        }
      }
    }

    private Yf l(YfR gonn)
    {
      Yf es = new Yf();
      Rq cs = gonn.Q();
      while (cs.h)
      {
        Yh n = cs.S;
        // Nodes with angle value 2 add no segment; only values 4, 3 and 1 produce segments below.
        if (bnh.TE(n) != 2)
        {
          YCq targetCoord;
          YCq sourceCoord;
          // For directions w and G the start is read from the x map at n and the end from the y
          // map at the next node n.R; for other directions the maps swap roles.
          if (bnh.yu(n) == Yia.w || bnh.yu(n) == Yia.G)
          {
            targetCoord = F;
            sourceCoord = bni;
          }
          else
          {
            targetCoord = bni;
            sourceCoord = F;
          }
          YCf wayPos1 = new YCf(sourceCoord.jD(n));
          YCf wayPos2 = new YCf(targetCoord.jD(n.R));
          switch (bnh.TE(n))
          {
            case 4:
              // Value 4 yields two kind-1 segments: one from wayPos1 to wayPos2 with the reversed
              // direction from h(), and one back with the node's own direction.
              YCO candSL = new YCO(wayPos1, wayPos2, 1, bnh.yu(n).h(), 2);
              es.Add(candSL);
              candSL = new YCO(wayPos2, wayPos1, 1, bnh.yu(n), 2);
              es.Add(candSL);
              break;
            case 3:
              es.Add(new YCO(wayPos2, wayPos1, 1, bnh.yu(n), 2));
              break;
            // Value 1 differs from 3 only in kind 0 instead of 1, which Q checks when matching.
            case 1:
              es.Add(new YCO(wayPos2, wayPos1, 0, bnh.yu(n), 2));
              break;
            default:
              // Any other angle value is reported and contributes no segment.
              YRp.FSI.T<string, TextWriter>(Ef.kU.l('-', 118), "Impossible Angle !", 'ɠ', 624);
              break;
          }
        }
        cs.G();
      }
      return es;
    }

    public bool Q(Yf ls)
    {
      // Fewer than four segments cannot hold the pattern.
      if (ls.C < 4)
      {
        return false;
      }
      Yi curr = ls.V;
      YCO first = (YCO) curr.C;
      curr = curr.t();
      YCO second = (YCO) curr.C;
      curr = curr.t();
      YCO third = (YCO) curr.C;
      curr = curr.t();
      YCO fourth = (YCO) curr.C;
      // The pattern needs the fourth segment of kind 1 and the second and third of kind 0; the
      // first may be of any kind.
      if (fourth.e() != 1)
      {
        return false;
      }
      if (third.e() != 0)
      {
        return false;
      }
      if (second.e() != 0)
      {
        return false;
      }
      // The four G calls drop the examined segments from the front, then a kind-0 segment from
      // fourth's g() to second's b() with second's direction is appended, followed by first again.
      ls.G();
      ls.G();
      ls.G();
      ls.G();
      ls.Add(new YCO(fourth.g(), second.b(), 0, second.d(), 2));
      ls.Add(first);
      YCf start = fourth.g();
      YCf end = first.b();
      // The fourth segment's direction decides whether start and end are linked in the x or the y
      // map, and in which order.
      if (fourth.d().Wx(Yia.bxv))
      {
        YCf.J(bni, start, end, 1);
      }
      else if (fourth.d().Wx(Yia.X))
      {
        YCf.J(bni, end, start, 1);
      }
      else if (fourth.d().Wx(Yia.G))
      {
        YCf.J(F, end, start, 1);
      }
      else if (fourth.d().Wx(Yia.w))
      {
        YCf.J(F, start, end, 1);
      }
      else
      {
        // A direction outside the four known ones is reported, yet the method still returns true.
        Rf.l((Object) ("Consistency Error in rect decomp."));
      }
      return true;
    }

    internal static byte[] a(float value, char key, int seed)
    {
      Object result = null;
      int high = 0, low = 0;
      int counter = 0;
      int[] table = Yn.pX;
      byte[] bytes1 = Mp.Fll.lW;
      char[] chars = RL.pF;
      byte[] bytes2 = YOL.F;
      int state = 11;
      while (true)
      {
        switch (state)
        {
          case 1:
            state = (3712 > high - low * 8) ? 7 : 9;
            break;
          case 2:
            state = (((key ^ seed) - 117 ^ counter) == 0) ? bytes1[44] : 6;
            break;
          case 3:
            counter++;
            low = 194;
            high = 464;
            state = (3712 > high - low * 8) ? 7 : 9;
            break;
          case 4:
          case 5:
            // BitConverter.GetBytes gives the four bytes of the float in the machine's byte order.
            result = BitConverter.GetBytes(value);
            state = chars[123] - 39985;
            break;
          case 6:
            result = null;
            state = 3;
            break;
          case 7:
            return (byte[]) result;
          case 8:
          case 9:
            state = bytes1[45] / 6;
            break;
          case 10:
            state = bytes2[138] - 173;
            break;
          case 11:
            counter = 0;
            state = table[173] - 32862;
            break;
          default:
            state = 11;
            break;
        }
      }
    }
  }
}
