namespace zaldaNia.Layout.Router.Polyline {
	/// <summary>
	/// Where an entrance stands in the path of a segment when the <see cref="PathSearch"/> reports it:
	/// within the path, at its start or at its end.
	/// </summary>
	public enum PlacementMode : sbyte {
		None,
		Start,
		End,
	}

	/// <summary>
	/// A listener the <see cref="PathSearch"/> tells about each entrance it takes from its queue
	/// (<see cref="PathSearch.AddEntryChangeListener"/>).
	/// </summary>
	internal interface IPathSearchStep {
		/// <summary>Called for an entrance the path search is about to extend.</summary>
		void Search(CellEntrance entrance, PathSearchContext context, PlacementMode mode);
	}
}
