using SearchLibrary.GUI;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// Header Class which represents a column of dimensions in the GUI.
	/// </summary>
	public class HeaderDimensions : Header
	{

		/// <summary>
		/// constructor <c>HeaderDimensions</c> defines the column header for the dimensions in the search window.
		/// </summary>
		/// <param name="inName"> the name of the header column.</param>
		/// <param name="inWidth"> the default width of the header column.</param>
		/// <param name="inVis"> whether the header should appear in the headers by default.</param>
		public HeaderDimensions(string inName, int inWidth, bool inVis)
		{
			name = inName;
			width = inWidth;
			visible = inVis;
		}

		/// <summary>
		/// Method <c>provideMatch</c> returns the dimension for the generic result
		/// that was provided. 
		/// </summary>
		/// <param name="inResult"> a generic result. </param>
		/// <returns> the match object of provideMatch.</returns>
		public override object provideMatch(SearchLibrary.Result inResult)
		{
			// The displayed text is width "x" height, for example 640x480, and it sorts as a
			// string unless the comparator below is used.
			if(inResult is WebResult)
				return ((WebResult) inResult).getWidth() + "x" + 
					((WebResult) inResult).getHeight();
			else
				return null;
		}

		/// <summary>
		/// Method <c>provideComparatorMatch</c> returns the dimension area for 
		/// the generic result that was provided. 
		/// </summary>
		/// <param name="inResult"> a generic result. </param>
		/// <returns> the match object of provideComparatorMatch.</returns>
		public override object provideComparatorMatch(SearchLibrary.Result inResult) 
		{
			// Sorting by area ranks 640x480 (307200) above 800x300 (240000), which a text
			// comparison would not.
			if(inResult is WebResult)
				return ((WebResult) inResult).getDimensionArea();
			else
				return null;
		}
	}
}
