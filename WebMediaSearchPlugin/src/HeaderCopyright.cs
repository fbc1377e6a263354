using SearchLibrary.GUI;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// Header Class which represents a column of copyrights in the GUI.
	/// </summary>
	public class HeaderCopyright : Header
	{
		/// <summary>
		/// constructor <c>HeaderCopyright</c> defines the column header for the copyright in the search window.
		/// </summary>
		/// <param name="inName"> the name of the header column.</param>
		/// <param name="inWidth"> the default width of the header column.</param>
		/// <param name="inVis"> whether the header should appear in the headers by default.</param>
		public HeaderCopyright(string inName, int inWidth, bool inVis)
		{
			// Name, width and default visibility are the only settings this column carries.
			name = inName;
			width = inWidth;
			visible = inVis;
		}

		/// <summary>
		/// Method <c>provideMatch</c> returns the copyright of the generic result.
		/// </summary>
		/// <param name="inResult"> a generic result.</param> 
		/// <returns> the copyright string matched object from the webresult.</returns>
		public override object provideMatch(SearchLibrary.Result inResult)
		{
			if(inResult is WebResult)
				return ((WebResult) inResult).getCopyright();
			else
				return null;
		}
	}
}
