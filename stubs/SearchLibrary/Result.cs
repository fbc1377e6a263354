// Stand-in for the host program's plug-in library SearchLibrary, which cannot be had:
// the base classes of a search result and of a filter type, with only the members the plug-ins call.
using System;
using System.Collections;
using System.Drawing;
using SearchLibrary.GUI;

namespace SearchLibrary
{
	/// <summary>
	/// A search result; results sort by the comparator value of the header set with setSortBy.
	/// </summary>
	public abstract class Result : IComparable
	{
		internal int relevance;
		private Header sortBy;

		public void setRelevance(int inRelevance)
		{
			relevance = inRelevance;
		}

		public void setSortBy(Header inHeader)
		{
			sortBy = inHeader;
		}

		/// <summary>
		/// Compares the sort header's comparator values of both results; a null value sorts first.
		/// </summary>
		public int CompareTo(object inObject)
		{
			Result other = (Result) inObject;
			if (sortBy == null)
				return 0;
			return Comparer.Default.Compare(sortBy.provideComparatorMatch(this),
				sortBy.provideComparatorMatch(other));
		}

		public bool isGroup()
		{
			return false;
		}
	}

	/// <summary>
	/// One entry of a filter: results it matches pass while it is allowed. The "other" entry stands
	/// for every result that no specific entry matches.
	/// </summary>
	public abstract class FilterType
	{
		public bool allowed;
		public string name;
		public bool other;
		// Number of results this entry took in the last FilterTypeFilter pass.
		public int count;

		public abstract bool matches(object inObject);

		public abstract object provideMatchObject(Result inResult);

		public Image getDefaultIcon()
		{
			return null;
		}

		public bool isOther()
		{
			return other;
		}

		public void setAllowed(bool inAllowed)
		{
			allowed = inAllowed;
		}

		public bool isAllowed()
		{
			return allowed;
		}
	}
}

namespace SearchLibrary.Filters
{
	/// <summary>
	/// Filters results by a list of filter types and counts each type's results.
	/// </summary>
	public class FilterTypeFilter
	{
		private ArrayList filterTypes = new ArrayList();

		public void setFilterTypes(ArrayList inTypes)
		{
			filterTypes = inTypes;
		}

		/// <summary>
		/// A result passes when an allowed type matches it, or when no specific type matches it and
		/// the "other" type is allowed or missing. Returns a new list; null gives null.
		/// </summary>
		public ArrayList filterResults(ArrayList inResults)
		{
			if (inResults == null)
				return null;
			FilterType otherType = null;
			foreach (FilterType ft in filterTypes)
			{
				ft.count = 0;
				if (ft.isOther())
					otherType = ft;
			}
			ArrayList passed = new ArrayList();
			foreach (Result r in inResults)
			{
				bool pass = false;
				bool specific = false;
				foreach (FilterType ft in filterTypes)
				{
					if (!ft.isOther() && ft.matches(ft.provideMatchObject(r)))
					{
						ft.count++;
						specific = true;
						pass = pass || ft.allowed;
					}
				}
				if (!specific)
				{
					if (otherType != null)
						otherType.count++;
					pass = otherType == null || otherType.allowed;
				}
				if (pass)
					passed.Add(r);
			}
			return passed;
		}
	}
}
