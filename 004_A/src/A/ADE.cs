namespace A{
    using System;

    // Summary:
    //     A static utility class that provides Objects for use as standard DataProvider
    //     keys within a Layouter environment.
    public static class ADE {
	// Summary:
	//     The constant key for an identifier DataProvider assigning an integer to its
	//     mapped nodes.
	public static readonly System.Object S = "y.layout.Layouter.NODE_ID_DPKEY";
	// Summary:
	//     The constant key for an identifier DataProvider assigning an integer to its
	//     mapped edges.
	public static readonly System.Object P = "y.layout.Layouter.EDGE_ID_DPKEY";
	// Summary:
	//     The constant key for a node map DataProvider which may have been specified
	//     as a selected node set.
	public static readonly System.Object L = "y.layout.Layouter.SELECTED_NODES";
	// Summary:
	//     The constant key for an edge map DataProvider which may have been specified
	//     as a selected edge set.
	public static readonly System.Object T = "y.layout.Layouter.SELECTED_EDGES";
    }
}
