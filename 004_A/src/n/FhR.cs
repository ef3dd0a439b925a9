/*
 * Orients tree layouts with a fixed 2x2 matrix, ciy, whose entries are 0 or ±1. Side codes 0 to 3
 * stand for the nested dBh direction vectors NORTH, EAST, SOUTH and WEST. Y maps a side through
 * the matrix, and gu maps it through the inverse held in dBq.N, so gu undoes Y. o is the entry for
 * placing a subtree: it stores the shape maps and graph in fields, has the abstract pj build the
 * root shape from the inverse-mapped side, then finalizes it. mk separately records each child's
 * matrix-mapped side in a map, and nested dpF shifts a parent shape against its children's
 * combined bounds.
 */
using System;
using System.Collections;
using System.Text;

namespace n {
  
  public abstract class FhR : Fnu {
    /// <summary>
    /// Graph being worked on. o sets it and leaves it set, while mk sets it and clears it, so u and
    /// M need one of them to have stored it.
    /// </summary>
    protected WW cix;
    protected readonly dBq ciy;
    /// <summary>
    /// Trail-shape map read by L. The shape map D below is read by O, and o assigns both.
    /// </summary>
    protected FL ciz;
    protected FL D;
    /// <summary>
    /// Every shape made by L is added here, and o starts a fresh list on each call.
    /// </summary>
    protected BE l;
    protected abstract FhJ pj(BI root, us side);
    protected abstract us aV(BI node);
    internal double t = 20.0;

    protected FhR(dBq matrix)
    {
      this.ciy = matrix;
    }

    public virtual uR dn(uE layout, WW graph, BI node)
    {
      return null;
    }

    /// <summary>
    /// Looks up the graph's point for the edge and maps it through the inverse matrix with K. A
    /// null point stays null.
    /// </summary>
    protected virtual Ft u(Fz edge)
    {
      return K(this.ciy, this.cix.rt(edge));
    }

    internal virtual Fhu.dBi M(Fz edge, FhJ shape)
    {
      return new Fhu.dBi(this.ciy, this.cix, edge, shape);
    }

    internal virtual Fhu.dBY f(BI node, FhJ shape)
    {
      return new Fhu.dBY(this.O(node), shape);
    }

    protected virtual FhJ O(BI node)
    {
      return new FhJ(this.ciy, (uE.ddF) this.D.t(node));
    }

    protected virtual FhJ L(BI node)
    {
      FhJ trail = new FhJ(this.ciy, (uE.ddF) this.ciz.t(node));
      this.l.Add(trail);
      return trail;
    }

    /// <summary>
    /// For each outgoing edge of root, in the order given by root.q and edge.s, stores the child's
    /// oriented side code in map.
    /// </summary>
    public virtual void mk(BI root, Wa map)
    {
      // The graph comes from root.K and is cleared in finally, so it is dropped even when aV or
      // the map throws.
      this.cix = (WW) root.K;
      try {
        for(Fz edge = root.q;edge != null;edge = edge.s)
        {
          BI child = edge.y;
          sbyte rawSide = (sbyte) this.aV(child);
          // aV gives the unoriented side and Y turns it through ciy. With matrix T, side 0 (NORTH,
          // (0,-1)) becomes (-1,0), which is WEST, so 3 is stored.
          sbyte side = this.Y((us) rawSide);
          ((Wv) map).G(child, side);
        }
      } finally {
        this.cix = null;
      }
    }

    /// <summary>
    /// Picks the direction named by the first set flag among S, w, R and o, maps it through the
    /// inverse matrix, and rebuilds an alignment from the resulting direction. If no flag is set,
    /// the alignment is returned as given.
    /// </summary>
    private aR TransformAlignment(aR alignment)
    {
      dBh direction;
      if (alignment.S)
      {
        direction = dBh.k;
      }
      else if (alignment.w)
      {
        direction = dBh.x;
      }
      else if (alignment.R)
      {
        direction = dBh.cje;
      }
      else if (alignment.o)
      {
        direction = dBh.y;
      }
      else
      {
        return alignment;
      }
      dBh transformed = direction.ay(this.ciy.i());

      if (transformed.ay((object) dBh.k))
      {
        return aR.BV(aJ.d);
      }

      if (transformed.ay((object) dBh.x))
      {
        return aR.BV(aJ.m);
      }

      if (transformed.ay((object) dBh.cje))
      {
        return aR.BV(aJ.B);
      }

      if (transformed.ay((object) dBh.y))
      {
        return aR.BV(aJ.t);
      }
      // Reached only if the mapped vector is not a unit direction, which none of the eight static
      // dBq matrices produces.
      throw new Exception("Should not reach... " + alignment);
    }

    /// <summary>
    /// Codes 0 to 3 become direction vectors and are multiplied by ciy as a row vector. The result
    /// is converted back to a code, while -1 and -2 pass through unchanged and other codes throw.
    /// Matching by equality works because dBh.v hands back the shared direction instances.
    /// </summary>
    protected virtual sbyte Y(us side)
    {
      dBh v;

      switch ((sbyte)side)
      {
        case 2:
          v = dBh.cje;
          break;
        case 0:
          v = dBh.k;
          break;
        case 1:
          v = dBh.x;
          break;
        case -1:
          return -1;
        case 3:
          v = dBh.y;
          break;
        case -2:
          return -2;
        default:
          throw new ArgumentException("Not implemented for " + (sbyte)side);
      }
      dBh u = v.ay(this.ciy);

      if (u.ay((object) dBh.k))
      {
        return 0;
      }
      
      if (u.ay((object) dBh.cje))
      {
        return 2;
      }
      
      if (u.ay((object) dBh.x))
      {
        return 1;
      }
      
      if (u.ay((object) dBh.y))
      {
        return 3;
      }
      throw new Exception("Should not reach... " + (sbyte) side);
    }

    /// <summary>
    /// Same as Y but uses the inverse matrix, so gu(Y(s)) gives s back. With T, whose inverse is
    /// cja, WEST (-1,0) maps to (0,-1), so Y's 0 to 3 is undone by gu's 3 to 0.
    /// </summary>
    protected virtual sbyte gu(us side)
    {
      dBh v;
      switch ((sbyte)side)
      {
        case 2:
          v = dBh.cje;
          break;
        case 0:
          v = dBh.k;
          break;
        case 1:
          v = dBh.x;
          break;
        case -1:
          return -1;
        case 3:
          v = dBh.y;
          break;
        case -2:
          return -2;
        default:
          throw new ArgumentException("Not implemented for " + (sbyte)side);
      }
      dBh u = v.ay(this.ciy.i());
      
      if (u.ay((object) dBh.k))
      {
        return 0;
      }
      
      if (u.ay((object) dBh.x))
      {
        return 1;
      }
      if (u.ay((object) dBh.y))
      {
        return 3;
      }
      if (u.ay((object) dBh.cje))
      {
        return 2;
      }
      
      throw new Exception("Should not reach... " + (sbyte)side);
    }

    /// <summary>
    /// Keeps the maps and graph in fields for O, L, u and M during pj, and gives pj the side in the
    /// unoriented frame via gu. The shape is then finalized with xa, and xI's result is returned.
    /// </summary>
    public virtual uE.ddF o(FL shapes, FL trailShapes, WW graph, BI root, us side)
    {
      this.ciz = trailShapes;
      try {
        this.D = shapes;
        this.cix = graph;
        l = new BR();
        FhJ shape = this.pj(root, (us) this.gu(side));
        shape.xa();
        return shape.xI();
      } finally {
        trailShapes = null;
        shapes = null;
        graph = null;
      }
    }

    public virtual dBq C
    {
      get
      {
        return this.ciy;
      }
    }

    /// <summary>
    /// Builds the comparer from the matrix. A zero top-left entry means the axes are swapped, as in
    /// T, cja, cjc and A, and then the flag is true and the second column decides the sign.
    /// Otherwise the first column decides. For T, column 1 is (-1,0), which sums to -1, so a(-1) is
    /// called.
    /// </summary>
    public virtual IComparer pH()
    {
      FnR.dpB comparer;
      if(this.ciy.v(0, 0) == 0.0)
      {
        comparer = new FnR.dpB(true);
        if(this.ciy.u(1).i() < 0.0)
        {
          comparer.a(-1);
        }
      }
      else
      {
        comparer = new FnR.dpB(false);
        if(this.ciy.u(0).i() < 0.0)
        {
          comparer.a(-1);
        }
      }
      return comparer;
    }

    /// <summary>
    /// Treats the point as a row vector and multiplies it by the inverse matrix. With T, whose
    /// inverse cja has columns (0,-1) and (1,0), the point (2,3) becomes (-3,2).
    /// </summary>
    public static Ft K(dBq matrix, Ft point)
    {
      if (point == null)
          return null;
      dBh c = dBh.v(point.v, point.H);
      dBh d = c.ay(matrix.i());
      return new Ft(d.O(0), d.O(1));
    }

    public virtual double G
    {
      get
      {
        return this.t;
      }
      set
      {
        this.t = value;
      }
    }

    public virtual IComparer pU()
    {
      return this.pH();
    }

    internal static bool N<TType>(TType type, short first, short second) where TType : Type
    {
      bool result = false;
      int sum = 0;
      int counter = 0;
      char[] charTable = Ro.E;
      byte[] byteTable = zo.Eh;
      byte[] otherByteTable = su.bbv;
      int state = 9;
      while (true)
      {
        switch (state)
        {
          case 1:
          case 4:
            counter++;
            state = 2;
            break;
          case 2:
            sum = first * first;
            sum = first + sum;
            state = byteTable[73] / 9;
            break;
          case 3:
          case 7:
            state = sum % 2 != 0 ? 10 : 8;
            break;
          case 5:
            state = otherByteTable[230] - 224;
            break;
          case 6:
            result = true;
            state = charTable[119] - 44320;
            break;
          case 8:
            return result;
          case 10:
            state = (((first ^ second) - 19) ^ counter) == 0 ? 11 : 6;
            break;
          case 11:
            result = type.IsGenericTypeDefinition;
            state = 1;
            break;
          default:
            counter = 0;
            state = 10;
            break;
        }
      }
    }

    /// <summary>
    /// 2x2 matrix stored row-major, with rows and columns cached as dBh vectors. The eight statics
    /// are the identity q, quarter turns T and cja, half turn G, and the reflections I, cjb, cjc
    /// and A.
    /// </summary>
    public class dBq {
      public static readonly dBq q = new dBq(1, 0, 0, 1);

      public  static readonly dBq T = new dBq(0, -1, 1, 0);
      public  static readonly dBq G = new dBq(-1, 0, 0, -1);
      public  static readonly dBq cja = new dBq(0, 1, -1, 0);
      
      public static readonly dBq I = new dBq(1, 0, 0, -1);
      public   static readonly dBq cjb = new dBq(-1, 0, 0, 1);
      public  static readonly dBq cjc = new dBq(0, -1, -1, 0);
      public  static readonly dBq A = new dBq(0, 1, 1, 0);

      /// <summary>
      /// Lookup list of the eight static matrices, searched by Find.
      /// </summary>
      public static readonly BE m;
      static dBq()
      {
        BE matrixes = new BR(10);
        matrixes.Add(q);
        matrixes.Add(T);
        matrixes.Add(G);
        matrixes.Add(cja);
        matrixes.Add(I);
        matrixes.Add(cjb);
        matrixes.Add(cjc);
        matrixes.Add(A);
        m = Wq.C(matrixes);
        // N is each matrix's inverse. T and cja undo each other, while q, G and the four
        // reflections are their own inverses.
        q.N = q;
        T.N = cja;
        cja.N = T;
        G.N = G;
        I.N = I;
        cjb.N = cjb;
        cjc.N = cjc;
        A.N = A;
      }
      private readonly double[][] cells = new double[][]{new double[2], new double[2]};
      internal dBq N;
      
      private dBh[] columns; 
      private dBh[] rows;
      /// <summary>
      /// Returns the static instance whose four cells equal the given values exactly, and throws
      /// when none does. This keeps matrix products on the shared instances.
      /// </summary>
      private static dBq Find(double topLeft, double topRight, double bottomLeft, double bottomRight)
      {
        for (int index = 0;index < m.D;index++) {
          dBq matrix = (dBq) m.n(index);
          if (matrix.v(0, 0) == topLeft && matrix.v(1, 0) == bottomLeft && matrix.v(0, 1) == topRight && matrix.v(1, 1) == bottomRight) {
            return matrix;
          }
        }
            
        throw new ArgumentException("No matrix found for the values " + topLeft + " " + topRight + " " + bottomLeft + " " + bottomRight);
      }

      internal dBq(double topLeft, double topRight, double bottomLeft, double bottomRight)
      {
        cells[0][0] = topLeft;
        cells[0][1] = topRight;
        cells[1][0] = bottomLeft;
        cells[1][1] = bottomRight;
        // Vectors built from direction values come back as the shared dBh instances, so later
        // equality checks compare against them.
        this.columns = new dBh[]{dBh.i(new double[]{cells[0][0], cells[1][0]}), dBh.i(new double[]{cells[0][1], cells[1][1]})};
        this.rows = new dBh[]{dBh.i(cells[0]), dBh.i(cells[1])};
      }

      internal virtual double v(int row, int column)
      {
        return cells[row][column];
      }

      internal virtual dBh O(int index)
      {
        return rows[index];
      }

      internal virtual dBh u(int index)
      {
        return columns[index];
      }

      /// <summary>
      /// Matrix product this × other, each entry being a row of this dotted with a column of other.
      /// For T × T, the rows (0,-1) and (1,0) with the columns (0,1) and (-1,0) give -1, 0, 0, -1,
      /// so Find returns G.
      /// </summary>
      public virtual dBq i(dBq other)
      {
        double topLeft = this.O(0).ay(other.u(0));
        double topRight = this.O(0).ay(other.u(1));
        double bottomLeft = this.O(1).ay(other.u(0));
        double bottomRight = this.O(1).ay(other.u(1));
        return Find(topLeft, topRight, bottomLeft, bottomRight);
      }

      public override string ToString( )
      {
        StringBuilder builder =  new StringBuilder("Matrix:\n");
        for(int r = 0;  r < this.cells.Length;r++)
        {
          double[] vector = this.cells[r];
          builder.Append(r).Append(": ");
          for (int t = 0;  t < vector.Length;t++)
          {
            double x = vector[t];
            builder.Append(x);
            builder.Append(' ');
          }
          builder.Append('\n');
        }
        return builder.ToString();
      }

      internal virtual dBq i()
      {
        return this.N;
      }

      /// <summary>
      /// Equality by comparing both rows.
      /// </summary>
      public virtual bool Y(dBq other)
      {
        return this.rows[0].ay((object) other.rows[0]) && this.rows[1].ay((object) other.rows[1]);
      }
    }

    /// <summary>
    /// Vector of doubles, mostly 2D. k, x, cje and y are the NORTH, EAST, SOUTH and WEST unit
    /// directions, t is the zero vector, and v returns these shared instances whenever values
    /// match.
    /// </summary>
    internal sealed class dBh {
      internal static readonly dBh k = new dBh(0.0, -1.0);
      
      internal static readonly dBh x = new dBh(1.0, 0.0);
      internal static readonly dBh cje = new dBh(0.0, 1.0);
      internal static readonly dBh y = new dBh(-1.0, 0.0);
      internal static readonly dBh t = new dBh(0.0, 0.0);
      private readonly double[] components;
      /// <summary>
      /// NaN marks the component sum as not yet computed, and i fills it on first use.
      /// </summary>
      private double sum = double.NaN;
      private dBh(double[] values)
      {
        this.components = values;
      }

      private dBh(double first, double second) : this(new double[]{first, second}) {}

      /// <summary>
      /// Dot product over this vector's length, so other must have at least as many components.
      /// </summary>
      internal double ay(dBh other)
      {
        double product = 0.0;
        for(int c = 0;c < this.components.Length;c++) {
          double d = this.components[c];
          double e = other.O(c);
          product += d * e;
        }
        return product;
      }

      internal double O(int index)
      {
        return this.components[index];
      }

      /// <summary>
      /// Row vector times matrix. Each result component is this vector dotted with one matrix
      /// column.
      /// </summary>
      internal dBh ay(dBq matrix)
      {
        double d = this.ay(matrix.u(0));
        double e = this.ay(matrix.u(1));
        return v(d, e);
      }

      /// <summary>
      /// True for the same instance, or for another dBh whose components Ws.q reports as equal.
      /// </summary>
      public bool ay(object other)
      {
        if (this == other)
        {
          return true;
        }
        if (other == null)
        {
          return false;
        }
        if (GetType() != other.GetType())
        {
          return false;
        }
        dBh vector = (dBh) other;
        return Ws.q(this.components, vector.components);
      }

      public override string ToString( )
      {
        StringBuilder builder =  new StringBuilder("Vector:\n");
        for(int r = 0;r < this.components.Length;r++)
        {
          double c = this.components[r];
          builder.Append(c).Append(' ');
        }
        if (this == k)
        {
          builder.Append("\n NORTH");
        }
        if (this == x)
        {
          builder.Append("\n EAST");
        }
        if (this == cje)
        {
          builder.Append("\n SOUTH");
        }
        if (this == y)
        {
          builder.Append("\n WEST");
        }
        return builder.ToString();
      }

      internal dBh ay(double factor)
      {
        double[] e = new double[this.components.Length];
        for(int c = 0;c < this.components.Length;c++)
        {
          double d = this.components[c];
          e[c] = d * factor;
        }
        return i(e);
      }

      /// <summary>
      /// Lazily cached sum of the components. For a unit direction this is its single nonzero
      /// entry, e.g. -1 for NORTH, which is how pH reads a column's sign. If the sum is itself NaN,
      /// it is recomputed on every call.
      /// </summary>
      internal double i()
      {
        if(double.IsNaN(this.sum))
        {
          this.sum = 0.0;
          for(int b = 0;b < this.components.Length;b++)
          {
            this.sum += this.components[b];
          }
        }
        return this.sum;
      }

      /// <summary>
      /// Index of a shared direction instance, the reverse of u(int). Reference comparison works
      /// because v hands back shared instances, and any other vector throws.
      /// </summary>
      internal int f()
      {
        if (this == k)
        {
          return 0;
        }
        if (this == x)
        {
          return 1;
        }
        if (this == cje)
        {
          return 2;
        }
        if (this == y)
        {
          return 3;
        }
        throw new ArgumentException("not a direction " + this);
      }

      internal static dBh u(int direction)
      {
        switch (direction)
        {
          case 0:
            return k;
          case 1:
            return x;
          case 2:
            return cje;
          case 3:
            return y;
          default:
            throw new ArgumentException("Invalid direction " + direction);
        }
      }

      /// <summary>
      /// Two-component arrays go through v so that directions stay canonical, while other lengths
      /// wrap the array itself.
      /// </summary>
      internal static dBh i(double[] values)
      {
        if (values.Length == 2)
        {
          return v(values[0], values[1]);
        }
        return new dBh(values);
      }

      /// <summary>
      /// Returns the shared instance when both values match exactly, and otherwise a new vector.
      /// </summary>
      internal static dBh v(double first, double second)
      {
        if (t.components[0] == first && t.components[1] == second)
        {
          return t;
        }
        if (k.components[0] == first && k.components[1] == second)
        {
          return k;
        }
        if (x.components[0] == first && x.components[1] == second)
        {
          return x;
        }
        if (cje.components[0] == first && cje.components[1] == second)
        {
          return cje;
        }
        if (y.components[0] == first && y.components[1] == second)
        {
          return y;
        }
        return new dBh(first, second);
      }

      internal static dBh Y(Ft point)
      {
        return v(point.v, point.H);
      }
    }

    /// <summary>
    /// Strategies that shift a parent shape horizontally. i computes the children's union bounds,
    /// and each subclass's dI chooses the offset passed to uX.
    /// </summary>
    public abstract class dpF {
      public static readonly dpF Q = new dBt();
      public  static readonly dpF cjf = new dBS();
      public  static readonly dpF F = new dBN();
      public   static readonly dpF J = new dBz();
      public  static readonly dpF o = new dpX();
      public  static readonly dpF r = new dpd();
      public  static readonly dpF h = new dpO();
      /// <summary>
      /// Holds six of the seven strategies, all but cjf.
      /// </summary>
      public   static readonly dpF[] j = new dpF[]{Q, h, F, o, r, J};

      protected dpF()
      {
      }

      protected abstract void dI(FhJ shape, BE children, FK bounds, double spacing);

      internal void i(FhJ shape, BE children, double spacing)
      {
        dI(shape, children, O(children), spacing);
      }

      /// <summary>
      /// Grows a box over all child extents. When a child lies further left, the width grows by the
      /// shift so the old right edge is kept. Example: children spanning x 10..30, then 0..15, give
      /// left 10 and width 20, then left 0 and width 30. With no children, the origin stays at
      /// double.MaxValue and the size at 0.
      /// </summary>
      protected static FK O(BE children)
      {
        FK.aq bounds = new FK.aq(double.MaxValue, double.MaxValue, 0.0, 0.0);
        Bs cursor = ((Bu) children).m();
        while (cursor.c)
        {
          FhJ child = (FhJ) cursor.d();
          double minX = child.xG();
          if (minX < bounds.bp)
          {
            if (bounds.bp != double.MaxValue)
            {
              bounds.g += bounds.bp - minX;
            }
            bounds.bp = minX;
          }
          double minY = child.xs();
          if (minY < bounds.bq)
          {
            if (bounds.bq != double.MaxValue)
            {
              bounds.N += bounds.bq - minY;
            }
            bounds.bq = minY;
          }
          double maxX = child.xR();
          // Width is measured from the current left edge; the width was already widened above
          // when a later child moved the left edge further left.
          if (maxX > bounds.bp + bounds.g)
          {
            bounds.g = maxX - bounds.bp;
          }
          double maxY = child.xx();
          if (maxY > bounds.bq + bounds.N)
          {
            bounds.N = maxY - bounds.bq;
          }
        }
        return bounds;
      }

      private sealed class dBt : dpF {
        public dBt()
        {
        }

        /// <summary>
        /// Shifts by the difference between the bounds' E and the shape's own G().E.
        /// </summary>
        protected override void dI(FhJ shape, BE children, FK bounds, double spacing)
        {
          shape.uX(-shape.G().E + bounds.E);
        }
      }

      private sealed class dBS : dpF {
        public dBS()
        {
        }

        /// <summary>
        /// Takes the median child's E(), averaging the two middle children for an even count. With
        /// four children whose E values at indices 1 and 2 are 10 and 30, num is 20. The shape is
        /// then shifted by num minus the root's e() in the inverse-oriented frame.
        /// </summary>
        protected override void dI(FhJ shape, BE children, FK bounds, double spacing)
        {
          BI root = shape.xI().tj();
          aK nodes = (aK) root.K;
          double num;
          if (children.D % 2 == 0)
          {
            FhJ nhSecondLeft = (FhJ) children.n(children.D / 2);
            FhJ nhFirstLeft = (FhJ) children.n(children.D / 2 - 1);
            num = (nhSecondLeft.E() + nhFirstLeft.E()) / 2.0;
          }else
          {
            FhJ oneOfNode = (FhJ) children.n(children.D / 2);
            num = oneOfNode.E();
          }
          FhL v = new FhL(shape.xt().i(), nodes.dR(root));
          shape.uX(-v.e() + num);
        }
      }

      private sealed class dBN : dpF {
        public dBN()
        {
        }

        /// <summary>
        /// Passes uX the offset from the shape's xG() to bounds.x less the shape's G().X and the
        /// spacing.
        /// </summary>
        protected override void dI(FhJ shape, BE children, FK bounds, double spacing)
        {
          shape.uX(-shape.xG() + bounds.x - shape.G().X - spacing);
        }
      }

      private sealed class dBz : dpF {
        public dBz()
        {
        }

        /// <summary>
        /// Passes uX the offset from xG() to bounds.i plus spacing.
        /// </summary>
        protected override void dI(FhJ shape, BE children, FK bounds, double spacing)
        {
          shape.uX(-shape.xG() + (bounds.i + spacing));
        }
      }

      private sealed class dpX : dpF {
        public dpX()
        {
        }

        /// <summary>
        /// Passes uX the offset from xG() to bounds.x.
        /// </summary>
        protected override void dI(FhJ shape, BE children, FK bounds, double spacing)
        {
          shape.uX(-shape.xG() + bounds.x);
        }
      }

      private sealed class dpd : dpF {
        public dpd()
        {
        }

        /// <summary>
        /// Passes uX the offset from xG() to bounds.i less the shape's G().X.
        /// </summary>
        protected override void dI(FhJ shape, BE children, FK bounds, double spacing)
        {
          shape.uX(-shape.xG() + bounds.i - shape.G().X);
        }
      }

      private sealed class dpO : dpF {
        public dpO()
        {
        }

        /// <summary>
        /// Centers the shape's xj() extent on the span covered by all children of the root,
        /// measured in the inverse-oriented frame. Children spanning 0..40 and 60..100 with xj 20
        /// give px = 50 - 10 = 40. With no outgoing edges, min and max keep their start values,
        /// which sum to 0, so px is -xj()/2.
        /// </summary>
        protected override void dI(FhJ shape, BE children, FK bounds, double spacing)
        {
          FhR.dBq matrix = shape.xt();
          BI root = shape.xI().tj();
          aK nodes = (aK) root.K;
          
          double min = double.MaxValue;
          double max = double.MinValue;
          for(Fz edges = root.q;edges != null;edges = edges.s)
          {
            BI target = edges.y;
            FhL vector = new FhL(matrix.N, nodes.dR(target));
            
            double point = vector.i();
            double point2 = vector.k();
            if(point < min)
            {
              min = point;
            }
            if(point + point2 > max)
            {
              max = point + point2;
            }
          }
          double head = shape.xj();
          double px = (min + max) / 2.0 - head / 2.0;
          shape.uX(-shape.xG() + px);
        }
      }
    }
  }
}
