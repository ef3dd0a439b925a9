/*
 * Copies five boolean edge flags when edges are split or merged, keeping each edge and its DLq
 * counterpart consistent. wd gives every part of a split edge the original's flags, and every
 * part's counterpart the flags of the original's counterpart. wf does the same from the first of
 * the merged edges to the merged edge. The shared flag is copied from the edge to both sides,
 * never read from the counterpart. Se and Sd change nothing, and e and W are helpers that compare
 * or test values only when a key check passes.
 */
using System;

namespace S
{
internal sealed class Dnv : DjL
{
    private eL firstFlags;
    private eL secondFlags;
    /// <summary>
    /// Unlike the other four maps, this one gets the same value for an edge and its counterpart.
    /// </summary>
    private eL sharedFlags;
    private eL thirdFlags;
    private eL fourthFlags;
    private DuC layoutGraph;

    public Dnv( DuC graph, eL first, eL second, eL shared, eL third, eL fourth )
    {
        firstFlags = first;
        secondFlags = second;
        sharedFlags = shared;
        thirdFlags = third;
        fourthFlags = fourth;
        layoutGraph = graph;
    }

    public void wd( Dz edge, Dz[] parts )
    {
        bool first = firstFlags.q( edge );
        bool second = secondFlags.q( edge );
        bool shared = sharedFlags.q( edge );
        bool third = thirdFlags.q( edge );
        bool fourth = fourthFlags.q( edge );
        Dz partner = ( ( DLq )layoutGraph ).H( edge );
        bool partnerFourth, partnerSecond, partnerFirst, partnerThird;
        // With no counterpart, its flags count as false.
        if ( partner == null )
        {
            partnerFourth = partnerSecond = partnerFirst = partnerThird = false;
        }
        else
        {
            partnerFirst = firstFlags.q( partner );
            partnerSecond = secondFlags.q( partner );
            partnerThird = thirdFlags.q( partner );
            partnerFourth = fourthFlags.q( partner );
        }
        int index;
        Dz partPartner, part;
        for ( index = 0; index < parts.Length; index++ )
        {
            part = parts[ index ];
            partPartner = ( ( DLq )layoutGraph ).H( part );
            // Each part's own counterpart is looked up and gets the flags of the original's
            // counterpart.
            firstFlags.C( part, first );
            firstFlags.C( partPartner, partnerFirst );
            thirdFlags.C( part, third );
            thirdFlags.C( partPartner, partnerThird );
            secondFlags.C( part, second );
            secondFlags.C( partPartner, partnerSecond );
            fourthFlags.C( part, fourth );
            fourthFlags.C( partPartner, partnerFourth );
            sharedFlags.C( part, shared );
            sharedFlags.C( partPartner, shared );
        }
    }

    public void wf( Dz[] edges, Dz merged )
    {
        bool first = firstFlags.q( edges[ 0 ] );
        bool shared = sharedFlags.q( edges[ 0 ] );
        bool third = thirdFlags.q( edges[ 0 ] );
        bool second = secondFlags.q( edges[ 0 ] );
        bool fourth = fourthFlags.q( edges[ 0 ] );
        // Only edges[0] is read, so the flags of the other merged edges have no effect, and an
        // empty array throws at edges[0].
        Dz partner = ( ( DLq )layoutGraph ).H( edges[ 0 ] );
        bool partnerFirst = firstFlags.q( partner );
        bool partnerThird = thirdFlags.q( partner );
        bool partnerSecond = secondFlags.q( partner );
        bool partnerFourth = fourthFlags.q( partner );
        Dz mergedPartner = ( ( DLq )layoutGraph ).H( merged );
        firstFlags.C( merged, first );
        firstFlags.C( mergedPartner, partnerFirst );
        secondFlags.C( merged, second );
        secondFlags.C( mergedPartner, partnerSecond );
        thirdFlags.C( merged, third );
        thirdFlags.C( mergedPartner, partnerThird );
        sharedFlags.C( merged, shared );
        sharedFlags.C( mergedPartner, shared );
        fourthFlags.C( merged, fourth );
        fourthFlags.C( mergedPartner, partnerFourth );
    }

    /// <summary>
    /// Se and Sd leave every flag unchanged.
    /// </summary>
    public void Se( Dz edge, DRG[] first, DRG[] second )
    {
    }

    public void Sd( Dz edge, DRG[] first, DRG[] second )
    {
    }

    /// <summary>
    /// Returns false unless key XOR the character code of check equals 6; only then are the values
    /// compared with Equals, which throws when value is null.
    /// </summary>
    internal static bool e<T0, T1>( T1 value, T0 other, int key, char check )
    {
        if ( ( ( key ^ check ) - 6 ) != 0 )
        {
            return false;
        }
        return ( ( object )value ).Equals( ( object )other );
    }

    /// <summary>
    /// Same key check as e; when it passes, value must be a string or null, and the result is
    /// whether it is null or empty.
    /// </summary>
    internal static bool W<T0>( T0 value, int key, char check ) where T0 : class
    {
        if ( ( ( key ^ check ) - 6 ) != 0 )
        {
            return false;
        }
        return string.IsNullOrEmpty( ( string )( object )value );
    }
}

}
