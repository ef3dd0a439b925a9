namespace A{
    using System;

    /// <summary>
    /// Keys for attaching label candidate arrays to a graph and for marking labels that are
    /// skipped.
    /// </summary>
    public static class JDE {
	// Summary:
	//     Key for legacy edge label layout instances.
	public static readonly System.Object S = "LabelLayoutKeys.EDGE_LABEL_LAYOUT_KEY";
	// Summary:
	//     Key for legacy node label layout instances.
	public static readonly System.Object P = "LabelLayoutKeys.NODE_LABEL_LAYOUT_KEY";
	// Summary:
	//     Key for a provider that marks the labels to be ignored.
	public static readonly System.Object L = "y.layout.LabelLayoutKeys.IGNORE_LABEL_KEY";
    }
}
