using System;
using SearchLibrary.GUI;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// Header Class which represents a column of file sizes in the GUI.
	/// </summary>
	public class HeaderFileSize : Header
	{
		
		/// <summary>
		/// constructor <c>HeaderFileSize</c> defines the column header for the file size in the search window.
		/// </summary>
		/// <param name="inName"> the name of the header column.</param>
		/// <param name="inWidth"> the default width of the header column.</param>
		/// <param name="inVis"> whether the header should appear in the headers by default.</param>
		public HeaderFileSize(string inName, int inWidth, bool inVis)
		{
			name = inName;
			width = inWidth;
			visible = inVis;
		}
		/// <summary>
		/// Method <c>provideMatch</c> provides the file size measured in
		/// either KB or MB.
		/// </summary>
		/// <param name="inResult"> a generic result.</param>
		/// <returns> the matched object, the size of the file as a string.</returns>
		public override object provideMatch(SearchLibrary.Result inResult)
		{
			if(inResult is WebResult)
			{
				int iSize = ((WebResult) inResult).getFileSize();
				// Integer division truncates to whole kilobytes first, so a file under 1024 bytes
				// shows as 0 KB.
				int sizeKB = iSize / 1024;
				string size;
				// Values up to exactly 1024 KB stay in KB; for example 3,145,728 bytes gives 3072
				// KB and shows as 3 MB.
				if(sizeKB > 1024) 
				{
					// The MB figure is computed from the already truncated KB value and rounded to
					// two decimals.
					size = Math.Round((double) sizeKB / 1024, 2) + " MB";
				}
				else
					size = sizeKB + " KB";

				return size;
			}
			else
				return null;
		}

		/// <summary>
		/// Method <c>provideComparatorMatch</c> provides the integer
		/// file size to use for sorting purposes.
		/// </summary>
		/// <param name="inResult"> a generic result.</param>
		/// <returns> the matched object,
		/// the integer size 
		/// of the file.</returns>
		public override object provideComparatorMatch(SearchLibrary.Result inResult)
		{
			// Sorting uses the raw byte count so that KB and MB strings order correctly against
			// each other.
			if(inResult is WebResult)
				return ((WebResult) inResult).getFileSize();
			else
				return null;
		}
	}
}
