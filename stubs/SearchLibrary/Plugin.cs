// Stand-in for the host program's plug-in library SearchLibrary, which cannot be had:
// the classes a plug-in derives from and hands to the host, with only the members the plug-ins
// and the example host call.
using System;
using System.Collections;
using System.Windows.Forms;
using SearchLibrary.GUI;

namespace SearchLibrary.Plugin
{
	/// <summary>
	/// What the host creates from a plug-in assembly's ThisPluginInterface class.
	/// </summary>
	public abstract class PluginInterface
	{
		public abstract SearchPluginWrapper getPlugin();
		public abstract SearchInfo getInfoPanel();
		public abstract SearchOptions getOptionsPanel();
		public abstract string getPluginName();
		public abstract string getPluginTitle();
		public abstract string getDirectory();
		public abstract void setDirectory(string inDir);
		public abstract string askUserToRegister();
		public abstract string getSystemTrayText();

		public int CompareTo(object inObject)
		{
			return getPluginName().CompareTo(((PluginInterface) inObject).getPluginName());
		}
	}

	/// <summary>
	/// One plug-in instance: the parts it creates for the host and the host's event handlers.
	/// </summary>
	public abstract class SearchPluginWrapper
	{
		public delegate void SearchEventHandler();

		public string pluginName;
		protected SearchComponent searchComponent;
		protected SearchBar searchBar;
		protected SearchDetails searchDetails;
		private SearchEventHandler resultsChangedHandler;
		private SearchEventHandler searchStartedHandler;
		private SearchEventHandler searchFinishedHandler;
		private bool resultsChangedEnabled = true;

		public SearchComponent getSearchComponent()
		{
			return searchComponent;
		}

		public SearchBar getSearchBar()
		{
			return searchBar;
		}

		public SearchDetails getSearchDetails()
		{
			return searchDetails;
		}

		public abstract Row getNewRow();

		public void setResultsChangedHandler(SearchEventHandler inHandler)
		{
			resultsChangedHandler = inHandler;
		}

		public void setSearchStartedHandler(SearchEventHandler inHandler)
		{
			searchStartedHandler = inHandler;
		}

		public void setSearchFinishedHandler(SearchEventHandler inHandler)
		{
			searchFinishedHandler = inHandler;
		}

		public void disableResultsChangedHandler()
		{
			resultsChangedEnabled = false;
		}

		public void enableResultsChangedHandler()
		{
			resultsChangedEnabled = true;
		}

		public void invokeResultsChangedHandler()
		{
			if (resultsChangedEnabled && resultsChangedHandler != null)
				resultsChangedHandler();
		}

		public void invokeSearchStartedHandler()
		{
			if (searchStartedHandler != null)
				searchStartedHandler();
		}

		public void invokeSearchFinishedHandler()
		{
			if (searchFinishedHandler != null)
				searchFinishedHandler();
		}
	}

	/// <summary>
	/// The search logic of a plug-in: results, columns, sorting and grouping.
	/// </summary>
	public abstract class SearchComponent
	{
		public SearchBar searchBar;
		public Header sortingBy;
		public bool sortDesc;
		public string groupingByStr;
		public bool noGUIMode;

		public Header getSortBy()
		{
			return sortingBy;
		}

		public virtual void setGrouping(string inGroup)
		{
			groupingByStr = inGroup;
		}

		public abstract void setSearchBar(SearchBar inBar);
		public abstract ArrayList getColumnHeaders();
		public abstract ArrayList getLastResults();
		public abstract void closingNow();
		public abstract void reloadOptions();
		public abstract ArrayList performSearch(string searchQuery);
		public abstract ArrayList getGroupings();
		public abstract void sortResultsBy(Header h);
	}

	public class SearchBar : UserControl
	{
		public virtual void closingNow()
		{
		}
	}

	public class SearchDetails : UserControl
	{
		public delegate void ChangeHeightHandler();

		public Result selectedResult;
		public ChangeHeightHandler changeHeightHandler;

		public virtual void setResult(Result inResult)
		{
			selectedResult = inResult;
		}
	}

	public class SearchInfo : UserControl
	{
	}

	public class SearchOptions : UserControl
	{
	}
}
