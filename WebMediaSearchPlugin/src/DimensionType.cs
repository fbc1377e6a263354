using System.Drawing;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// Class which represents the file dimensions as a filter field
	/// </summary>
	public class DimensionType : SearchLibrary.FilterType
	{
		
		/// <summary>
		/// Bounds come from the two corner points; only the two areas are read when matching, so
		/// the separate width and height limits do not constrain a match by themselves.
		/// </summary>
		private int minY, minX, maxY, maxX, minArea, maxArea;

		
		/// <summary>
		/// Constructor <c>DimensionType</c> creates a new filter type based on the snapshot type.
		/// </summary>
		/// <param name="inName"> the name of the snapshot type as it should be displayed on the GUI</param>
		/// <param name="inAllowed"> whether the snapshot type will be allowed by default in the filters.</param>
		public DimensionType(string inName, bool inAllowed)
		{
			// This constructor leaves every bound and area at zero, so matches is false for every
			// area.
			allowed = inAllowed;
			name = inName;
			other = false;
		}

		/// <summary>
		/// Constructor <c>DimensionType</c> creates a new filter type based on the snapshot type.
		/// </summary>
		/// <param name="inName"> the name of the snapshot type as it should be displayed on the GUI</param>
		/// <param name="inAllowed"> whether the snapshot type will be allowed by default in the filters.</param>
		/// <param name="inOther"> whether the snapshot type will include a range or undetermined values.</param>
		/// <param name="inMin"> the minimum range of the snapshot type.</param>
		/// <param name="inMax"> the maximum range of the snapshot type.</param>
		public DimensionType(string inName, bool inAllowed, bool inOther, 
			Point inMin, Point inMax)
		{
			allowed = inAllowed;
			name = inName;
			other = inOther;
			minY = inMin.Y;
			minX = inMin.X;
			maxY = inMax.Y;
			maxX = inMax.X;
			// Area is width times height, so a range from 100x100 to 640x480 accepts areas 10000
			// up to but not including 307200.
			minArea = minX * minY;
			maxArea = maxX * maxY;

		}


		/// <summary>
		/// Method <c>matches</c> returns true if the dimension area matches a range 
		/// defined by a filter type.
		/// </summary>
		/// <param name="inArea"> the dimension area as an integer.</param>
		/// <returns> a boolean value indicating whether the dimensions are within 
		/// the given range.</returns>
		public override bool matches(object inArea)
		{
			bool match = false;
			// Anything that is not a boxed int, including null from a non-web result, never
			// matches.
			if(inArea is int)
			{  
				int snapArea = (int) inArea;
				// The lower bound is inclusive and the upper bound exclusive, so adjacent ranges
				// that share a limit never both match the same area.
				match = snapArea >= minArea && snapArea < maxArea;
			}
			return match;
		}


		/// <summary>
		/// Returns the dimension area from the result.
		/// </summary>
		/// <param name="inResult"> a generic result.</param>
		/// <returns> the dimension area if the genric result is a webresult.</returns>
		public override object provideMatchObject (SearchLibrary.Result inResult)
		{
			if(inResult is WebResult)        
				return ((WebResult) inResult).getDimensionArea();
			else
				return null;
		}

	}
}
