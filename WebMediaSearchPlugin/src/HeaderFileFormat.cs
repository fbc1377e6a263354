using SearchLibrary.GUI;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// Header Class which represents a column of format types in the GUI.
	/// </summary>
	public class HeaderFileFormat : Header
	{		
		/// <summary>
		/// constructor <c>HeaderFileFormat</c> defines the column header for the filetype/fileformat in the search window.
		/// </summary>
		/// <param name="inName"> the name of the header column.</param>
		/// <param name="inWidth"> the default width of the header column.</param>
		/// <param name="inVis"> whether the header should appear in the headers by default.]</param>
		public HeaderFileFormat(string inName, int inWidth, bool inVis)
		{
			name = inName;
			width = inWidth;
			visible = inVis;
		}
		      
		/// <summary>
		/// Method <c>provideMatch</c> provides the file format.
		/// </summary>
		/// <param name="inResult"> a generic result.</param>
		/// <returns> a matching object that is the file format.</returns>
		public override object provideMatch(SearchLibrary.Result inResult)
		{
			// Non-web results give null rather than an empty format.
			if(inResult is WebResult)
				return ((WebResult) inResult).getFileFormat();
			else
				return null;
		}
	}
}
