using System.Collections.Generic;

namespace TruCheckUSB {
	public enum CustomMessageBoxResult {
		/// <summary>
		/// No and Skip follow as 1 and 2.
		/// </summary>
		Yes = 0,
		No,
		Skip
	}
	
	public delegate void PdfGenCompleteEventHandler();
	
	// data dictionary to resolve 
	// data transport from one UI element to other UI element.
	static class DataDictionary
	{
		// Sharing vars to store thumbnail dims.

		internal static Dictionary<string, int> VR_ThmbnDimensions;
		/// <summary>
		/// Both dictionaries stay null until some code assigns them.
		/// </summary>
		internal static Dictionary<string, int> ALV_ThmbnDimensions;
	}

}
