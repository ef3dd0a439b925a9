/*
 * When root.H.KV is set, DG walks root.W's edges, skips those dy.PV rejects, and for each label
 * not flagged in the CKG.M map adds a padded box to target, tagged with a SUT holding the label
 * and its weight. PG then reads the layer's GR items back and stores the SUT labels and weights as
 * two parallel lists under SR.I and SR.W. Field G carries the flag from DG to PG.
 */
namespace A
{
  internal class GUT : UY
  {
    internal bool G;
    private const double LabelMargin = 3.0;

    public override void DG(JR root, XY target)
    {
      base.DG(root, target);
      DY dy = root.H;
      this.G = dy.KV;
      if (!this.G)
        return;
      YSG weights = root.W.HG(DY.HG);
      JBG jbg = root.W;
      YSG ignoredLabels = jbg.HG(CKG.M);
      for (NSG nsg = jbg.BM(); nsg.Z; nsg.R())
      {
        OSG edge = nsg.WG;
        if (!dy.PV(edge, jbg))
        {
          WPG mb = jbg.OT(edge);
          JPG jpg1 = jbg.QT(edge.Z);
          JPG jpg2 = jbg.QT(edge.R);
          XPG[] xpgArray = jbg.PT(edge);
          for (int index1 = 0; index1 < xpgArray.Length; ++index1)
          {
            XPG xpg = xpgArray[index1];
            if (ignoredLabels == null || !ignoredLabels.Q(xpg))
            {
              double num = 1.0;
              if (weights != null)
                num = weights.O(xpg);
              JX box = GUT.GetLabelBox(xpg, mb, jpg1, jpg2);
              target.YG(box, new GUT.SUT(xpg, num));
            }
          }
        }
      }
    }

    private static JX GetLabelBox(XPG label, WPG layout, JPG sourceLayout, JPG targetLayout)
    {
      WX model = label.W.KG;
      JX box = label.H.K(model, layout, sourceLayout, targetLayout, label.U).K;
      // Grows the box by 3 on every side: a box at (10, 20) sized 40 by 12 becomes (7, 17) sized
      // 46 by 18.
      return new JX(box.FM - 3.0, box.VM - 3.0, box.CG + 6.0, box.ZG + 6.0);
    }

    public override void PG(IR layer)
    {
      if (!this.G)
        return;
      ASG asg1 = new BGM();
      ASG asg2 = new BGM();
      AY ay = AG.L(layer).CG();
      while (ay.F)
      {
        GR gr = (GR) ay.V();
        if (gr.T is GUT.SUT)
        {
          GUT.SUT sut = (GUT.SUT) gr.T;
          asg1.Q(sut.Label);
          asg2.Q(sut.Weight);
        }
      }
      // With no SUT found, SR.I and SR.W stay unset.
      if (asg1.Count <= 0)
        return;
      layer.H(SR.I, asg1);
      layer.H(SR.W, asg2);
    }

    private class SUT
    {
      internal readonly XPG Label;
      internal readonly double Weight;

      internal SUT(XPG label, double weight)
      {
        this.Label = label;
        this.Weight = weight;
      }
    }
  }
}
