namespace  A
{
	
	/// <summary> Data provider keys for node border space and node distance in hierarchic drawings.</summary>
	public static class HPE
	{
		/// <summary> Key for the border space kept at the left side of a node.</summary>
		public static readonly object S = "y.layout.hierarchic.Drawer.NODE_BORDER_LEFT";
		
		/// <summary> Key for the border space kept at the right side of a node.</summary>
		public static readonly object P = "y.layout.hierarchic.Drawer.NODE_BORDER_RIGHT";
		
		/// <summary> Key for the border space kept at the top side of a node.</summary>
		public static readonly object L = "y.layout.hierarchic.Drawer.NODE_BORDER_TOP";
		
		/// <summary> Key for the border space kept at the bottom side of a node.</summary>
		public static readonly object T = "y.layout.hierarchic.Drawer.NODE_BORDER_BOTTOM";
		
		/// <summary> Key for the minimal distance kept around a node.</summary>
		public static readonly object R = "y.layout.hierarchic.Drawer.NODE_DISTANCE";
	}
}
