namespace M
{
   using System;

   internal sealed class BrB : BBt
   {
      public BrB( Bat layouter )
      {
         N = layouter;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public LS a()
      {
         BBp layoutData = N.ac();
         if ( layoutData == null )
            return null;
         return (LS)layoutData.@do();
      }
      public rF ks( object node )
      {
         if ( node == null )
            throw new ArgumentNullException( "Node must not be null" );
         LS graph = a();
         if ( graph == null )
            return null;
         return graph.L( node );
      }
      public Bz Y( object edge )
      {
         if ( edge == null )
            throw new ArgumentNullException( "Edge must not be null" );
         LS graph = a();
         if ( graph == null )
            return null;
         return graph.m( edge );
      }
      public Baq ks( rF node )
      {
         rF copy = ks( (object) node );
         if ( copy != null && copy.I != null )
         {
            // N.ac() is read again here instead of reused from a(). A NullReferenceException from
            // a null BBp, or from inside Xl, is caught and turned into null.
            BBp layoutData = N.ac();
            try
            {
               return layoutData.Xl( copy );
            }
            catch ( NullReferenceException )
            {
               return null;
            }
         }
         return null;
      }
      public BBy ks( Bz edge )
      {
         Bz copy = Y( edge );
         if ( copy != null && copy.l != null )
         {
            BBp layoutData = N.ac();
            try
            {
               return layoutData.XI( copy );
            }
            catch ( NullReferenceException )
            {
               return null;
            }
         }
         return null;
      }
      public override Bae.WVy oD( Bae data, object edge )
      {
         Bz copy;

         // A null edge is not a Bz, so it reaches Y and throws ArgumentNullException.
         if ( edge is Bz && (object) ((Bz) edge).l == (object) a() )
            copy = (Bz) edge;
         else
            copy = Y( edge );
         if ( copy == null )
            return null;
         return data.XH( copy );
      }
      public override Bae.WVT ot( Bae data, object node )
      {
         rF copy;

         if ( node is rF && (object) ((rF) node).I == (object) a() )
            copy = (rF) node;
         else
            copy = ks( node );
         if ( copy == null )
            return null;
         return data.XH( copy );
      }
   }
}
