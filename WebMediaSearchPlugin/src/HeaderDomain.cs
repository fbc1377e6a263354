using SearchLibrary.GUI;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// Header Class which represents a column of domains in the GUI.
	/// </summary>
	public class HeaderDomain : Header
	{

		/// <summary>
		/// constructor <c>HeaderDomain</c> defines the column header for the domain in the search window.
		/// </summary>
		/// <param name="inName"> the name of the header column.</param>
		/// <param name="inWidth"> the default width of the header column.</param>
		/// <param name="inVis"> whether the header should appear in the headers by default.</param>
		public HeaderDomain(string inName, int inWidth, bool inVis)
		{
			name = inName;
			width = inWidth;
			visible = inVis;
		}

		/// <summary>
		/// Method <c>provideMatch</c> returns the domain of the generic result, or null if 
		/// the generic result is not a web result.
		/// </summary>
		/// <param name="inResult"> a generic result.</param>
		/// <returns> the domain found in that url</returns>
		public override object provideMatch(SearchLibrary.Result inResult)
		{
			// Non-web results give null so that the column shows no domain for them.
			if(inResult is WebResult)
				return ((WebResult) inResult).getDomain();
			else
				return null;
		}
	}
}
