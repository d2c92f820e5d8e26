namespace exnMsrmnts2d
{
	/// <summary>Ids of the bar items the module adds to its panels (above the ids 1-28 of the tree panels' own buttons).</summary>
	public enum exnMsrmnts2dIdx
	{
		/// <summary>Docks or floats the long-text view of the MuM panel.</summary>
		bbiMuMTextView = 101,
		bbiTest = 102,
	}
}
