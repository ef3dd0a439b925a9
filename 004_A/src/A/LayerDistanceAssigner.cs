/*
 * Writes a spacing value for each node in each layer through OCC.J, based on the node and the next
 * node in the same layer. The basic pass picks largeDistance, smallDistance or 0 from the MY
 * values of each neighbouring pair. The four-argument overload runs that pass first and then
 * builds two arrays that map chain edges back to real nodes' edges. It then lowers a node's value
 * when it and its neighbour connect through single edges to a common end. Both distance properties
 * must be set before either overload is called, because the fields default to 0.
 */
using System;
namespace A
{
  internal class LayerDistanceAssigner
  {
    internal double largeDistance;
    internal double smallDistance;

    public virtual double LargeDistance
    {
      set
      {
        this.largeDistance = value;
      }
    }

    public virtual double SmallDistance
    {
      set
      {
        this.smallDistance = value;
      }
    }

    public virtual void AssignDistances(OFC perpindicularValueProvider, ABC[] layers, OCC valueHandler)
    {
      int index = 0;
      while (index < layers.Length)
      {
        // The value always goes to the first node of each pair, so the last node in a layer
        // receives nothing from this pass.
        SCC layerEnumerator = layers[index].XB();
        if (layerEnumerator.J)
        {
          DBC layerNode = layerEnumerator.LC;
          double perpindicularValue = perpindicularValueProvider.MY(layerNode);
          layerEnumerator.Q();
          while (layerEnumerator.J)
          {
            DBC nextLayerNode = layerEnumerator.LC;
            double nextPerpindicularValue = perpindicularValueProvider.MY(nextLayerNode);
            // Example: values 2.0 and 3.0 give largeDistance. Values 0.5 and 0.2 give
            // smallDistance. Values 0.5 and 2.0 give 0 when the first node's HC is 0 and
            // smallDistance otherwise. A value of exactly 1.0 never meets either of the first two
            // tests.
            if (nextPerpindicularValue > 1.0 && perpindicularValue > 1.0)
            {
              valueHandler.J(layerNode, this.largeDistance);
            }
            else if (nextPerpindicularValue < 1.0 && perpindicularValue < 1.0)
            {
              valueHandler.J(layerNode, this.smallDistance);
            }
            else if (perpindicularValue < 1.0 && layerNode.HC == 0)
            {
              valueHandler.J(layerNode, 0.0);
            }
            else if (nextPerpindicularValue < 1.0 && nextLayerNode.HC == 0)
            {
              valueHandler.J(layerNode, 0.0);
            }
            else
            {
              valueHandler.J(layerNode, this.smallDistance);
            }
            layerNode = nextLayerNode;
            perpindicularValue = nextPerpindicularValue;
            layerEnumerator.Q();
          }
        }
        ++index;
      }
    }

    public virtual void AssignDistances(OFC perpindicularValueProvider, ABC[] layers, GCC ports, OCC valueHandler)
    {
      this.AssignDistances(perpindicularValueProvider, layers, valueHandler);
      // Both arrays are indexed by edge Z and sized by MB. Entries stay null for edges not on a
      // chain.
      KGC[] targetEdges = new KGC[perpindicularValueProvider.MB];
      KGC[] sourceEdges = new KGC[perpindicularValueProvider.MB];
      for (SCC nodeEnumerator = perpindicularValueProvider.AB(); nodeEnumerator.J; nodeEnumerator.Q())
      {
        DBC realNode = nodeEnumerator.LC;
        // Only nodes without an entry in ports start a walk. Nodes with an entry are treated as
        // intermediate chain nodes.
        if (ports.F(realNode) != null)
        {
          continue;
        }
        for (KGC outEdge = realNode.AC; outEdge != null; outEdge = outEdge.IC)
        {
          KGC chainEdge = outEdge;
          DBC chainTarget = chainEdge.J;
          // Each edge passed through while following AC onward from an intermediate node is mapped
          // to the real node's out-edge. The in-edge walk below does the same backward through FC
          // into targetEdges.
          while (ports.F(chainTarget) != null)
          {
            sourceEdges[chainEdge.Z] = outEdge;
            chainEdge = chainTarget.AC;
            chainTarget = chainEdge.J;
          }
        }
        for (KGC inEdge = realNode.FC; inEdge != null; inEdge = inEdge.YC)
        {
          KGC chainEdge = inEdge;
          DBC chainSource = chainEdge.Q;
          while (ports.F(chainSource) != null)
          {
            targetEdges[chainEdge.Z] = inEdge;
            chainEdge = chainSource.FC;
            chainSource = chainEdge.Q;
          }
        }
      }
      for (int layerIndex = 0; layerIndex < layers.Length; ++layerIndex)
      {
        SCC layerEnumerator = layers[layerIndex].XB();
        if (!layerEnumerator.J)
        {
          continue;
        }
        DBC layerNode = layerEnumerator.LC;
        double perpindicularValue = perpindicularValueProvider.BY(layerNode);
        for (layerEnumerator.Q(); layerEnumerator.J; layerEnumerator.Q())
        {
          DBC nextLayerNode = layerEnumerator.LC;
          double nextPerpindicularValue = perpindicularValueProvider.BY(nextLayerNode);
          // The second pass uses BY values, and only pairs where both values are at most 1.0 are
          // considered.
          if (nextPerpindicularValue <= 1.0 && perpindicularValue <= 1.0)
          {
            bool targetDistanceAssigned = false;
            if (nextLayerNode.SC == 1 && layerNode.SC == 1)
            {
              KGC edge = layerNode.AC;
              KGC nextEdge = nextLayerNode.AC;
              if (ports.F(nextLayerNode) != null && ports.F(layerNode) != null)
              {
                // When both nodes are intermediate, their edges are replaced by the recorded
                // edges, so the comparison uses the edges that end at a real node.
                edge = targetEdges[edge.Z];
                nextEdge = targetEdges[nextEdge.Z];
              }
              if (edge.J == nextEdge.J)
              {
                // Example: OY G values of 10 and 4 with values 1.0 and 0.6 give 6 - 0.8 = 5.2.
                // That value is stored only if it is below the current one.
                double edgeDistance = System.Math.Abs(perpindicularValueProvider.OY(edge).G - perpindicularValueProvider.OY(nextEdge).G) - 0.5 * (nextPerpindicularValue + perpindicularValue);
                if (valueHandler.O(layerNode) > edgeDistance)
                {
                  valueHandler.J(layerNode, edgeDistance);
                }
                targetDistanceAssigned = true;
              }
            }
            if (nextLayerNode.DC == 1 && layerNode.DC == 1)
            {
              KGC edge = layerNode.FC;
              KGC nextEdge = nextLayerNode.FC;
              if (ports.F(nextLayerNode) != null && ports.F(layerNode) != null)
              {
                edge = sourceEdges[edge.Z];
                nextEdge = sourceEdges[nextEdge.Z];
              }
              if (edge.Q == nextEdge.Q)
              {
                double edgeDistance = System.Math.Abs(perpindicularValueProvider.NY(edge).G - perpindicularValueProvider.NY(nextEdge).G) - 0.5 * (nextPerpindicularValue + perpindicularValue);
                double currentDistance = valueHandler.O(layerNode);
                if (targetDistanceAssigned)
                {
                  // Raising edgeDistance to at least the current value means the source side never
                  // lowers the value once the target side matched. It takes effect only when the
                  // target test failed.
                  edgeDistance = System.Math.Max(edgeDistance, currentDistance);
                }
                if (edgeDistance < currentDistance)
                {
                  valueHandler.J(layerNode, edgeDistance);
                }
              }
            }
          }
          layerNode = nextLayerNode;
          perpindicularValue = nextPerpindicularValue;
        }
      }
    }
  }
}
