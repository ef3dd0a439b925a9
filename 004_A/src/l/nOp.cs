using zaldaNia.jalsaTro.Algorithms;

namespace l
{
  sealed internal class nOp
  {
    private niC embedding;
    private zaldaNia.jalsaTro.Algorithms.Graph graph;
    private niH layers;
    
    public static void P(niC a)
    {
      nOp sorter = new nOp(a);
      sorter.Y();
    }
    
    public void Y()
    {
      embedding.I();
      nie.d(new nOp.AhY(this), layers);
    }
    
    /// <summary>
    /// Starts at the first Ti entry and follows Tn around until it returns there. An edge that ends
    /// at a is swapped for its twin, and each edge leaving a is appended in the order met.
    /// </summary>
    public void I(DH a)
    {
      De incoming = embedding.Ti(a);
      De ordered = new De();
      Dp first = (Dp) incoming.I;
      Dp edge = embedding.Tn(first);
      ordered.R(first);
      while (first != edge)
      {
        if (edge.A == a)
        {
          edge = embedding.J(edge);
          continue;
        }
        if (edge.d == a)
          ordered.R(edge);
        edge = embedding.Tn(edge);
      }
      embedding.Os(a, ordered);
    }
    
    /// <summary>
    /// Builds a new list: for each Ti entry, its Qz link turned to leave a, in Ti order. The rest
    /// of the adjacency list follows in its existing order, and the result is stored with Op.
    /// </summary>
    public void m(DH a)
    {
      De incoming = embedding.Ti(a);
      De adjacent = embedding.Qz(a);
      De ordered = new De();
      for (Di cursor = incoming.u(); cursor.r; cursor.e())
      {
        Dp edge = (Dp) cursor.T;
        Dp linked = embedding.Qz(edge);
        if (a == linked.A)
          linked = embedding.J(linked);
        ordered.R(linked);
        adjacent.Remove(linked);
      }
      ordered.f((Dy) adjacent);
      embedding.Op(a, ordered);
    }
    
    public nOp(niC a)
    {
      embedding = a;
      graph = embedding.d();
      layers = embedding.e();
    }
    
    private sealed class AhY : nii
    {
      private readonly nOp owner;
      
      public void QR(niO a)
      {
        niM layer = (niM) a;
        DH node = layer.a();
        if (layer.ix())
          return;
        De incoming = owner.embedding.Ti(node);
        if (!layer.iw() && incoming.i != 0)
        {
          owner.I(node);
          owner.m(node);
        }
        owner.embedding.Tp(node);
      }
      
      internal AhY(nOp a)
      {
        owner = a;
      }
    }
  }
}
