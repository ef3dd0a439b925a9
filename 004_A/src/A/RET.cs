/*
 * When a source or target group map exists, edges that share an end node and group id are gathered
 * into NET groups. Target-grouped edges are flipped so that the shared node becomes their source.
 * Provider objects then answer port, candidate and group lookups from the opposite end's saved map
 * for flipped edges. MG prepares all of this and DG undoes it. In between, TG sizes each group and
 * picks its nodes, IG decides whether dummy nodes carry over from the previous group, OG records
 * the current group's nodes and adds dummies, and BG puts the originals back and merges the cells
 * of edges whose graphs start alike.
 */
using System;

namespace A
{
  internal class RET : UN
  {
    /// <summary>
    /// Maps each dummy HN made in AddToCurrentGroup to the original node it stands in for.
    /// ClearDummies empties it whenever the current group changes.
    /// </summary>
    private readonly OQT dummyOriginals = new OQT();
    /// <summary>
    /// Maps a WR to the dummy nodes CollectGroupNodes found in it, so RestoreOriginalNodes can swap
    /// the originals back in.
    /// </summary>
    private readonly OQT graphDummies = new OQT();
    /// <summary>
    /// Edges flipped by PrepareGraph. The providers and descriptors consult it, and RestoreGraph
    /// flips these edges back before nulling it.
    /// </summary>
    private SGG reversedEdges;
    /// <summary>
    /// Group of the edge in the current IG call; previousGroup holds the one from the call before,
    /// so repeated calls for one group keep their dummies.
    /// </summary>
    private RET.NET currentGroup;
    private RET.NET previousGroup;
    /// <summary>
    /// Set in MG when either group map exists; most hooks return at once when it is false.
    /// </summary>
    private bool active;
    /// <summary>
    /// Saved maps that PrepareGraph replaced; a null one makes RestoreGraph remove the key with ET
    /// instead of restoring it.
    /// </summary>
    private YSG originalSourceGroups;
    private YSG originalTargetGroups;
    private YSG originalSourcePorts;
    private YSG originalTargetPorts;
    private YSG originalSourceCandidates;
    private YSG originalTargetCandidates;
    private YSG originalDescriptors;

    protected internal override void MG(JR root)
    {
      base.MG(root);
      JBG w = root.W;
      // Either map alone is enough to turn on grouping.
      this.active = w.HG(QCG.M) != null || w.HG(QCG.T) != null;
      if (this.active)
        this.PrepareGraph();
    }

    protected internal override void DG()
    {
      // The providers installed by PrepareGraph read fields that RestoreGraph nulls, so they are
      // swapped out before the state is cleared.
      if (this.active)
      {
        this.RestoreGraph();
        this.ClearDummies();
        this.previousGroup = (RET.NET) null;
        this.currentGroup = (RET.NET) null;
      }
      base.DG();
    }

    private void PrepareGraph()
    {
      JBG w = this.SG.W;
      YSG sourceGroups = w.HG(QCG.M);
      YSG targetGroups = w.HG(QCG.T);
      SGG edgeGroups = EAT.I();
      OQT groups = new OQT();
      w.WT(DY.Q, edgeGroups);
      this.reversedEdges = EAT.I();
      for (NSG nsg = w.BM(); nsg.Z; nsg.R())
      {
        OSG edge = nsg.WG;
        // An edge with both a source and a target group id is grouped by its source only.
        RET.NET group = null;
        if (sourceGroups != null && sourceGroups.J(edge) != null)
        {
          group = new RET.NET(edge.Z, sourceGroups.J(edge), false);
        }
        else if (targetGroups != null && targetGroups.J(edge) != null)
        {
          // Target groups are keyed on the target node with isTarget true, so a source group and a
          // target group with the same node and id stay distinct.
          group = new RET.NET(edge.R, targetGroups.J(edge), true);
          // Flips the edge and records it; RestoreGraph later repeats the same ZG and MAG.K pair
          // for each recorded edge.
          w.ZG(edge);
          MAG.K(w.OT(edge));
          this.reversedEdges.K(edge, true);
        }
        if (group != null)
        {
          // NET compares by value, so the first instance for a key is kept and later equal ones
          // are swapped for it: two edges leaving node n with source id g end up in one NET whose
          // T holds both edges.
          if (!groups.J(group))
            groups.O(group, group);
          else
            group = (RET.NET) groups.Q(group);
          group.T.Q(edge);
          edgeGroups.D(edge, group);
        }
      }
      // The old maps are saved before the providers are installed, because the providers answer
      // from these saved fields.
      this.originalSourcePorts = w.HG(QCG.S);
      this.originalTargetPorts = w.HG(QCG.G);
      this.originalSourceCandidates = w.HG(MCG.H);
      this.originalTargetCandidates = w.HG(MCG.F);
      this.originalSourceGroups = sourceGroups;
      this.originalTargetGroups = targetGroups;
      w.WT(QCG.S, new RET.SourcePortProvider(this));
      w.WT(QCG.G, new RET.TargetPortProvider(this));
      w.WT(MCG.H, new RET.SourceCandidateProvider(this));
      w.WT(MCG.F, new RET.TargetCandidateProvider(this));
      w.WT(QCG.M, new RET.SourceGroupProvider(this));
      w.WT(QCG.T, new RET.TargetGroupProvider(this));
      this.originalDescriptors = w.HG(DY.UG);
      if (this.originalDescriptors == null)
        return;
      // Only edges that belong to a group get a wrapping descriptor; all other edges keep their
      // descriptor from SG.H.UV.
      SGG descriptors = EAT.I();
      for (NSG n = w.BM(); n.Z; n.R())
      {
        OSG edge = n.WG;
        MY descriptor = this.SG.H.UV(edge);
        if (edgeGroups.J(edge) == null)
          descriptors.D(edge, descriptor);
        else
          descriptors.D(edge, new RET.GroupedEdgeDescriptor(this, descriptor, edge, this.reversedEdges.Q(edge)));
      }
      // GroupedEdgeDescriptor resolves its group from DY.Q in its constructor, which works because
      // edgeGroups was registered under that key earlier.
      w.WT(DY.UG, descriptors);
    }

    private void RestoreGraph()
    {
      JBG f = this.SG.W;
      if (this.originalSourcePorts != null)
      {
        f.WT(QCG.S, this.originalSourcePorts);
        this.originalSourcePorts = (YSG) null;
      }
      else
        f.ET(QCG.S);
      if (this.originalTargetPorts != null)
      {
        f.WT(QCG.G, this.originalTargetPorts);
        this.originalTargetPorts = (YSG) null;
      }
      else
        f.ET(QCG.G);
      if (this.originalSourceCandidates != null)
      {
        f.WT(MCG.H, this.originalSourceCandidates);
        this.originalSourceCandidates = (YSG) null;
      }
      else
        f.ET(MCG.H);
      if (this.originalTargetCandidates != null)
      {
        f.WT(MCG.F, this.originalTargetCandidates);
        this.originalTargetCandidates = (YSG) null;
      }
      else
        f.ET(MCG.F);
      if (this.originalSourceGroups != null)
      {
        f.WT(QCG.M, this.originalSourceGroups);
        this.originalSourceGroups = (YSG) null;
      }
      else
        f.ET(QCG.M);
      if (this.originalTargetGroups != null)
      {
        f.WT(QCG.T, this.originalTargetGroups);
        this.originalTargetGroups = (YSG) null;
      }
      else
        f.ET(QCG.T);
      if (this.originalDescriptors != null)
      {
        f.WT(DY.UG, this.originalDescriptors);
        this.originalDescriptors = (YSG) null;
      }
      else
        f.ET(DY.UG);
      // Runs after the maps are restored and before reversedEdges is nulled, since the loop needs
      // that set to know which edges to flip back.
      for (NSG nsg = f.BM(); nsg.Z; nsg.R())
      {
        OSG edge = nsg.WG;
        if (this.reversedEdges.Q(edge))
        {
          f.ZG(edge);
          MAG.K(f.OT(edge));
        }
      }
      f.ET(DY.Q);
      this.reversedEdges = (SGG) null;
    }

    /// <summary>
    /// Gathers the distinct groups of data.R's edges and handles each group once, with U marking it
    /// done. It sets H to the longest descriptor length over the group's edges, then collects the
    /// nodes in each edge's TY that no candidate list covers.
    /// </summary>
    protected internal override void TG(QR data)
    {
      base.TG(data);
      if (!this.active)
        return;
      JR jr = this.SG;
      JBG jbg = jr.W;
      YSG edgeGroups = jbg.HG(DY.Q);
      if (edgeGroups == null)
        return;
      PQT pqt = new PQT();
      ASG asg = new BGM(2);
      for (NSG nsg = data.R; nsg.Z; nsg.R())
      {
        RET.NET group = (RET.NET) edgeGroups.J(nsg.WG);
        if (group != null && pqt.Q(group))
          asg.Q(group);
      }
      MY defaultDescriptor = jr.H.EV;
      AY ay = asg.CG();
      while (ay.F)
      {
        RET.NET net = (RET.NET) ay.V();
        if (net.U)
          continue;
        if (this.originalDescriptors != null)
        {
          // Flipped edges give their Q side instead of J. With J values of 10 and 20 and a flipped
          // edge whose Q is 30, H becomes 30, and GroupedEdgeDescriptor.J then reports 30 for
          // every edge in the group.
          double maxLength = 0.0;
          for (int index = 0; index < net.T.Count; ++index)
          {
            OSG edge = (OSG) net.T.IM(index);
            bool reversed = this.reversedEdges.Q(edge);
            MY descriptor = (MY) this.originalDescriptors.J(edge);
            if (descriptor == null)
              descriptor = defaultDescriptor;
            maxLength = Math.Max(maxLength, reversed ? descriptor.Q : descriptor.J);
          }
          net.H = maxLength;
        }
        for (int index1 = 0; index1 < net.T.Count; ++index1)
        {
          OSG edge = (OSG) net.T.IM(index1);
          if (jr.H.PV(edge, jbg))
            continue;
          TY ty = data.OG.U(edge);
          if (ty == null || ty.H == null)
            continue;
          BGM nodes = ty.H.I();
          for (int index2 = 0; index2 < nodes.Count; ++index2)
          {
            HN hn = (HN) nodes.IM(index2);
            // Only nodes whose layer has no source or target candidate entry for the edge's target
            // end are added to the group.
            if (!this.HasCandidate(hn.Z, edge.R))
              net.S(hn);
          }
        }
        net.U = true;
      }
    }

    protected internal override void IG(QR data)
    {
      base.IG(data);
      if (!this.active)
        return;
      // Uses NET value equality, so back-to-back calls for edges of one group keep their dummies,
      // while a change of group or an ungrouped edge clears them.
      this.currentGroup = (RET.NET) this.SG.W.HG(DY.Q).J(data.SG);
      if (this.currentGroup == null || this.previousGroup == null || !this.previousGroup.Equals(this.currentGroup))
        this.ClearDummies();
      this.previousGroup = this.currentGroup;
    }

    private void ClearDummies()
    {
      this.dummyOriginals.K();
      this.graphDummies.K();
    }

    protected internal override void OG(QR data)
    {
      if (!this.active || this.currentGroup == null)
        return;
      this.AddToCurrentGroup(data);
    }

    protected internal override void BG(QR data)
    {
      if (!this.active)
        return;
      // The order matters. Originals go back into the graphs first, then dummy L values move to
      // the originals, and only then does MergeGroupCells compare the graphs' head nodes.
      ASG groups = this.CollectGroups(data);
      this.RestoreOriginalNodes(groups);
      this.TransferDummyPorts(groups);
      this.MergeGroupCells(data, groups);
    }

    private ASG CollectGroups(QR data)
    {
      // Lists each group once, in the order its first edge appears in data.R.
      KJT hashSet = new PQT();
      ASG asg = new BGM(2);
      YSG edgeGroups = this.SG.W.HG(DY.Q);
      for (NSG nsg = data.R; nsg.Z; nsg.R())
      {
        OSG edge = nsg.WG;
        if (edgeGroups != null && edgeGroups.J(edge) != null && hashSet.Q(edgeGroups.J(edge)))
          asg.Q(edgeGroups.J(edge));
      }
      return asg;
    }

    /// <summary>
    /// Puts each dummy's original back at the dummy's position, and points the next node's R at the
    /// original so the chain stays linked.
    /// </summary>
    private void RestoreOriginalNodes(ASG groups)
    {
      AY ay = groups.CG();
      while (ay.F)
      {
        RET.NET net = (RET.NET) ay.V();
        for (int index = 0; index < net.T.Count; ++index)
        {
          OSG edge = (OSG) net.T.IM(index);
          WR graph = GG.K.VG(edge);
          if (graph == null || !this.graphDummies.J(graph))
            continue;
          ASG dummies = (ASG) this.graphDummies.Q(graph);
          AY dummyIterator = dummies.CG();
          while (dummyIterator.F)
          {
            HN dummy = (HN) dummyIterator.V();
            HN original = (HN) this.dummyOriginals.Q(dummy);
            int position = graph.F(dummy);
            graph.H(position, original);
            if (graph.V() > position + 1)
            {
              HN next = graph.U(position + 1);
              next.R = original;
            }
          }
        }
      }
    }

    private void TransferDummyPorts(ASG groups)
    {
      AY ay = groups.CG();
      while (ay.F)
      {
        RET.NET net = (RET.NET) ay.V();
        ASG asg = net.W;
        // Skips groups whose node list W is empty.
        if (asg.R)
          continue;
        AY ay2 = asg.CG();
        while (ay2.F)
        {
          HN key = (HN) ay2.V();
          if (this.dummyOriginals.J(key))
          {
            HN hn = (HN) this.dummyOriginals.Q(key);
            hn.L = key.L;
          }
        }
      }
    }

    /// <summary>
    /// Finds the graph of each edge in the group, from data.K or else data.OG.F. Each pass takes
    /// the first remaining graph, finds every graph whose head node equals its head or matches on
    /// Z, the same SG reference and, when SG is set, an L accepted by the first head's L. It then
    /// merges their cells.
    /// </summary>
    private void MergeGroupCells(QR data, ASG groups)
    {
      NY comparer = this.SG.H.AV;
      AY ay1 = groups.CG();
      while (ay1.F)
      {
        RET.NET net = (RET.NET) ay1.V();
        ASG graphs = new BGM(net.T.Count);
        for (int index1 = 0; index1 < net.T.Count; ++index1)
        {
          OSG edge = (OSG) net.T.IM(index1);
          WR graph = data.K.VG(edge);
          if (graph == null)
            graph = data.OG.F(edge);
          if (graph != null)
            graphs.Q(graph);
        }
        while (!graphs.R)
        {
          HN first = null;
          ASG cells = new BGM(graphs.Count);
          ASG matching = new BGM(graphs.Count);
          for (int index2 = 0; index2 < graphs.Count; ++index2)
          {
            WR graph = (WR) graphs.IM(index2);
            HN head = graph.U(0);
            if (first == null)
            {
              first = head;
              matching.Q(graph);
              cells.Q(data.OG.U(graph));
            }
            else if (first.Equals(head) || (first.Z.Equals(head.Z) && object.ReferenceEquals(first.SG, head.SG) && (first.SG == null || first.L.R(head.L))))
            {
              cells.Q(data.OG.U(graph));
              matching.Q(graph);
            }
          }
          if (cells.Count > 1)
          {
            KSG queue = new KSG();
            queue.Q(new ZHT(cells, 0, comparer));
            // Work queue: each ZHT entry is taken from the front and its G result is appended,
            // until no entry produces more.
            while (!queue.R)
            {
              ZHT entry = (ZHT) queue.TM(0);
              KSG next = entry.G();
              if (next.Count > 0)
                queue.SM(next);
            }
          }
          // The first graph always matches itself, so every pass shrinks the list. Heads A, A and
          // B merge the two A cells first; B is then left alone, and the list is cleared.
          if (graphs.Count != matching.Count)
            graphs.BG(matching);
          else
            graphs.Clear();
        }
      }
    }

    protected internal override double EG(HN node)
    {
      if (this.currentGroup != null && !this.currentGroup.W.R && !this.currentGroup.I.Contains(node))
        return GG.GG.K.FM;
      return 0.0;
    }

    protected internal override void WG(ASG nodes)
    {
      if (this.active && this.currentGroup != null)
        nodes.O((AGM) this.currentGroup.W);
    }

    private void AddToCurrentGroup(QR data)
    {
      // Walks the original nodes of data.SG's graph. When a node's cell VG does not accept the
      // node's L, a copy with L set to VG replaces it in the current group and is recorded as a
      // dummy; otherwise the node joins as it is.
      WR base_graph = data.K.VG(data.SG);
      if (base_graph == null)
        return;
      BGM originals = new BGM(base_graph.V());
      OQT hashMap = new OQT();
      this.CollectGroupNodes(data, originals, hashMap);
      for (int index = 0; index < originals.Count; ++index)
      {
        HN hn = (HN) originals.IM(index);
        HN key = (HN) hashMap.Q(hn);
        GY cell = this.FindCell(base_graph, key);
        MR mr = cell.VG;
        if (!mr.R(key.L))
        {
          HN owner = new HN(hn);
          owner.L = mr;
          this.dummyOriginals.O(owner, hn);
          this.currentGroup.G(key);
          this.currentGroup.S(owner);
        }
        else
          this.currentGroup.S(key);
      }
    }

    /// <summary>
    /// Looks the node up in the graph's TY. Failing that, it scans the graph's dummies for one
    /// whose original equals the node and returns that dummy's cell, or null if none matches.
    /// </summary>
    private GY FindCell(WR graph, HN node)
    {
      TY ty1 = GG.OG.U(graph);
      GY gy = ty1.SG(node);
      if (gy != null)
        return gy;
      ASG asg1 = (ASG) this.graphDummies.Q(graph);
      AY ay = asg1.CG();
      while (ay.F)
      {
        HN hn = (HN) ay.V();
        if (this.dummyOriginals.Q(hn).Equals(node))
          return ty1.SG(hn);
      }
      return (GY) null;
    }

    /// <summary>
    /// Resets TG to 0 on each node and skips nodes whose layer data.WG or data.VG flags. Dummies
    /// map back to their originals and are listed per graph in graphDummies. nodeMap takes each
    /// original to the node actually present in the graph.
    /// </summary>
    private void CollectGroupNodes(QR data, ASG originals, OQT nodeMap)
    {
      WR graph1 = data.K.VG(data.SG);
      if (graph1 == null)
        return;
      int count = graph1.V();
      for (int index1 = 0; index1 < count; ++index1)
      {
        HN node = graph1.U(index1);
        node.TG = 0.0;
        IR an = node.Z;
        if (data.WG(an) || data.VG(an))
          continue;
        HN original = this.dummyOriginals.J(node) ? (HN) this.dummyOriginals.Q(node) : node;
        if (!object.ReferenceEquals(node, original))
        {
          ASG key = (ASG) this.graphDummies.Q(graph1);
          // The dummy list for a graph is created only when its first dummy is seen.
          if (key == null)
          {
            key = new BGM(3);
            this.graphDummies.O(graph1, key);
          }
          key.Q(node);
        }
        nodeMap.O(original, node);
        originals.Q(original);
      }
    }

    /// <summary>
    /// True when node is in the layer's SR.S list, or failing that its SR.G list; false when
    /// neither list is set.
    /// </summary>
    private bool HasCandidate(IR layer, VMG node)
    {
      ASG asg1 = this.GetSourceEntries(layer);
      if (asg1 != null && asg1.Contains(node))
        return true;
      ASG asg2 = this.GetTargetEntries(layer);
      if (asg2 != null)
        return asg2.Contains(node);
      return false;
    }

    private ASG GetTargetEntries(IR layer)
    {
      return (ASG) layer.F(SR.G);
    }

    private ASG GetSourceEntries(IR layer)
    {
      return (ASG) layer.F(SR.S);
    }

    private sealed class SourcePortProvider : IN
    {
      private readonly RET owner;

      public SourcePortProvider(RET owner)
      {
        this.owner = owner;
      }

      /// <summary>
      /// A flipped edge's source is its former target, so the answer comes from the saved target
      /// map. The other providers swap ends the same way.
      /// </summary>
      public override object J(object key)
      {
        if (this.owner.reversedEdges.Q(key))
        {
          if (this.owner.originalTargetPorts != null)
            return this.owner.originalTargetPorts.J(key);
          return (object) null;
        }
        if (this.owner.originalSourcePorts != null)
          return this.owner.originalSourcePorts.J(key);
        return (object) null;
      }
    }

    private sealed class TargetPortProvider : IN
    {
      private readonly RET owner;

      public TargetPortProvider(RET owner)
      {
        this.owner = owner;
      }

      public override object J(object key)
      {
        if (this.owner.reversedEdges.Q(key))
        {
          if (this.owner.originalSourcePorts != null)
            return this.owner.originalSourcePorts.J(key);
          return (object) null;
        }
        if (this.owner.originalTargetPorts != null)
          return this.owner.originalTargetPorts.J(key);
        return (object) null;
      }
    }

    private sealed class SourceCandidateProvider : IN
    {
      private readonly RET owner;

      public SourceCandidateProvider(RET owner)
      {
        this.owner = owner;
      }

      public override object J(object key)
      {
        if (this.owner.reversedEdges.Q(key))
        {
          if (this.owner.originalTargetCandidates != null)
            return this.owner.originalTargetCandidates.J(key);
          return (object) null;
        }
        if (this.owner.originalSourceCandidates != null)
          return this.owner.originalSourceCandidates.J(key);
        return (object) null;
      }
    }

    private sealed class TargetCandidateProvider : IN
    {
      private readonly RET owner;

      public TargetCandidateProvider(RET owner)
      {
        this.owner = owner;
      }

      public override object J(object key)
      {
        if (this.owner.reversedEdges.Q(key))
        {
          if (this.owner.originalSourceCandidates != null)
            return this.owner.originalSourceCandidates.J(key);
          return (object) null;
        }
        if (this.owner.originalTargetCandidates != null)
          return this.owner.originalTargetCandidates.J(key);
        return (object) null;
      }
    }

    private sealed class SourceGroupProvider : IN
    {
      private readonly RET owner;

      public SourceGroupProvider(RET owner)
      {
        this.owner = owner;
      }

      public override object J(object key)
      {
        if (this.owner.reversedEdges.Q(key))
        {
          if (this.owner.originalTargetGroups != null)
            return this.owner.originalTargetGroups.J(key);
          return (object) null;
        }
        if (this.owner.originalSourceGroups != null)
          return this.owner.originalSourceGroups.J(key);
        return (object) null;
      }
    }

    private sealed class TargetGroupProvider : IN
    {
      private readonly RET owner;

      public TargetGroupProvider(RET owner)
      {
        this.owner = owner;
      }

      public override object J(object key)
      {
        if (this.owner.reversedEdges.Q(key))
        {
          if (this.owner.originalSourceGroups != null)
            return this.owner.originalSourceGroups.J(key);
          return (object) null;
        }
        if (this.owner.originalTargetGroups != null)
          return this.owner.originalTargetGroups.J(key);
        return (object) null;
      }
    }

    internal sealed class NET
    {
      private readonly VMG node;
      private readonly object groupId;
      private readonly bool isTarget;
      internal readonly BGM T;
      internal readonly PQT I;
      internal readonly ASG W;
      internal bool U;
      internal double H;

      [System.Runtime.CompilerServices.SpecialName]
      public BGM S()
      {
        return this.T;
      }

      internal NET(VMG node, object groupId, bool isTarget)
      {
        this.node = node;
        this.groupId = groupId;
        this.isTarget = isTarget;
        this.T = new BGM(5);
        this.I = new PQT();
        this.W = new KSG();
      }

      public bool S(HN S)
      {
        bool flag = this.I.Q(S);
        if (flag)
          this.W.Q(S);
        return flag;
      }

      public bool G(HN S)
      {
        bool flag = this.I.Remove(S);
        if (flag)
          this.W.Remove(S);
        return flag;
      }

      /// <summary>
      /// Value equality on node, groupId and isTarget, with nulls equal only to nulls; GetHashCode
      /// uses the same three fields.
      /// </summary>
      public override bool Equals(object o)
      {
        if (this == o)
          return true;
        if (o == null || this.GetType() != o.GetType())
          return false;
        RET.NET net = (RET.NET) o;
        if (this.isTarget != net.isTarget)
          return false;
        if (this.groupId != null ? !this.groupId.Equals(net.groupId) : net.groupId != null)
          return false;
        if (this.node != null)
          return this.node.Equals(net.node);
        return net.node == null;
      }

      public override int GetHashCode()
      {
        // For a node hash of 5, an id hash of 7 and isTarget true: 31 * (31 * 5 + 7) + 1 = 5023.
        return (31 * (31 * (this.node != null ? this.node.GetHashCode() : 0) + (this.groupId != null ? this.groupId.GetHashCode() : 0)) + (this.isTarget ? 1 : 0));
      }
    }

    /// <summary>
    /// Wraps an edge's descriptor. J reports the group's shared H, Q takes inner.J for flipped
    /// edges, and every other property passes straight through to inner, setters included.
    /// </summary>
    private class GroupedEdgeDescriptor : MY
    {
      private readonly MY inner;
      private readonly bool reversed;
      private readonly RET.NET group;
      private readonly RET owner;

      internal GroupedEdgeDescriptor(RET owner, MY inner, OSG edge, bool reversed)
      {
        this.owner = owner;
        this.inner = inner;
        this.reversed = reversed;
        this.group = (RET.NET) this.owner.SG.W.HG(DY.Q).J(edge);
      }

      public override double J
      {
        get
        {
          return this.group.H;
        }
      }

      public override double Q
      {
        get
        {
          if (this.reversed)
            return this.inner.J;
          return this.inner.Q;
        }
      }

      public override double O
      {
        get
        {
          return this.inner.O;
        }
        set
        {
          this.inner.O = value;
        }
      }

      public override double P
      {
        get
        {
          return this.inner.P;
        }
        set
        {
          this.inner.P = value;
        }
      }

      public override BR K
      {
        get
        {
          return this.inner.K;
        }
        set
        {
          this.inner.K = value;
        }
      }

      public override WNG D
      {
        get
        {
          return this.inner.D;
        }
        set
        {
          this.inner.D = value;
        }
      }
    }
  }
}
