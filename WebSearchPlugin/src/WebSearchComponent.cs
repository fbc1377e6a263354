using System;
using System.IO;
using System.Web;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using SearchLibrary;
using SearchLibrary.GUI;
using SearchLibrary.Plugin;
using SearchLibrary.Common;
using WebMediaSearchPlugin;

namespace WebSearchPlugin
{
    /// <summary>
    /// The real work behind the web search. This component retrieves the results, sorts them,
    /// inverts the order if descending sort is selected and groups the results.
    /// </summary>
    public class WebSearchComponent : SearchComponent
    {
        //This variable is public so that search bar can get/set it
        public WebSearchBar webSearchBar;

        //These are public so the GUIs above and below can access the result lists
        public ArrayList currentResults;
        public ArrayList filteredResults;
        public ArrayList columnHeaders;

        private int maxResults;
        private ArrayList groupingFilter;

        public string cntCode; // Country code
        public bool excludeSimilar;
        public bool excludeAdult; 

        //Stores section's last (after re-grouping) results so file requests can go faster
        public ArrayList lastGroupedList;

        // Plugin wrapper used to raise the search events
        private SearchPluginWrapper thisPlugin;

        /// <summary>
        /// Create the component
        /// </summary>
        /// <param name="plugin"></param>
        public WebSearchComponent(SearchPluginWrapper plugin)
        {
            thisPlugin = plugin;
            // Set before reloadOptions so grouping has a value before any search.
            groupingByStr = "None";
            reloadOptions();
        }
 
        public override void setSearchBar(SearchLibrary.Plugin.SearchBar inBar)
        {
            searchBar = inBar;
            webSearchBar = (WebSearchBar) inBar;
        }

        /// <summary>
        /// Group the results according to the current grouping selected (or none if method not called)
        /// </summary>
        /// <returns></returns>
        public ArrayList getGroupedResults()
        {
            // List to hold groupings
            ArrayList groupedResults = new ArrayList();

            // If grouping set, then create proper list of results
            if(groupingFilter!=null)
            {             
                // Each filter yields one group; filters with no matching results add no group.
                for(int i=0; i<groupingFilter.Count; i++)
                {
                    FilterType f = (FilterType) groupingFilter[i];   

                    // List to hold filtered result items
                    ArrayList filteredList = new ArrayList();

                    // Add result item if it matches
                    if(filteredResults != null)
                    {
                        for(int j=0;j<filteredResults.Count; j++)
                        {
                            Result r = (Result) filteredResults[j];
                            if(f.matches(f.provideMatchObject(r)))
                                filteredList.Add(r);
                        }
                    }

                    // If any results were added, then create grouping item
                    if(filteredList.Count > 0)
                    {                             
                        // A group reuses the expanded state of the same-named group from the
                        // previous search, so a collapsed group stays collapsed.
                        Grouping g = new Grouping(f.name, f.getDefaultIcon(), filteredList, true);
                        groupedResults.Add(g);

                        // Check if group was in last search - if so then make same expanded status
                        if(lastGroupedList != null)
                            for(int j=0;j<lastGroupedList.Count;j++)
                                if(f.name.Equals(((Grouping) lastGroupedList[j]).groupingName))
                                    g.showGroup = ((Grouping) lastGroupedList[j]).showGroup;
                    }
                }
            }
            else
            {
                // No groupings - every section has to return some dummy groupings to the interface:
                if(filteredResults.Count > 0)
                {
                    // If no results match, then don't add
                    Grouping g = new Grouping("All Search Results", null, filteredResults, true);
                    groupedResults.Add(g);
                }
            }

            // Kept so getLastResults and the next grouping pass see this search's groups.
            lastGroupedList = groupedResults;
            return groupedResults;
        }

        /// <summary>
        /// Setup the column headers
        /// </summary>
        private void setupHeaders()
        {
            columnHeaders = new ArrayList();
            columnHeaders.Add(new HeaderTitle("Site Title", 450, true));
            columnHeaders.Add(new HeaderDomain("Domain Address", 200, true));
            columnHeaders.Add(new HeaderRelevance("Rank", 80, false));
            // Default sort is by rank ascending, i.e. the service's own order.
            sortingBy = (HeaderRelevance) columnHeaders[2];
            sortDesc = false;
        }
        public override ArrayList getColumnHeaders()
        {
            return columnHeaders;
        }

        public override ArrayList getLastResults()
        {
            return lastGroupedList;
        }

        /// <summary>
        /// Called when search is closing
        /// </summary>
        public override void closingNow()
        {

        }

        /// <summary>
        /// Load all the search's options from the registry + setup headers etc.
        /// </summary>
        public override void reloadOptions()
        {
            RegistryAccess regAccess = new RegistryAccess();

            // When the registry can't be opened, the fields keep their previous or default values.
            if(regAccess.openRegistry(thisPlugin.pluginName))
            {
                // Get default country code or else search all countries
                object returnObj = regAccess.getSetting("defaultCountry");
                if (returnObj != null)
                    cntCode = (string)returnObj;
                else
                {
                    // A missing setting is written back so the key exists on the next load.
                    cntCode = "";	// default to all countries
                    regAccess.writeSetting("defaultCountry", cntCode);
                }

                // get similar pages setting
                returnObj = regAccess.getSetting("defaultSimilar");
                if (returnObj != null)
                    excludeSimilar = Boolean.Parse((string)returnObj);
                else
                {
                    excludeSimilar = true;
                    regAccess.writeSetting("defaultSimilar", excludeSimilar);
                }

                returnObj = regAccess.getSetting("defaultAdult");
                if (returnObj != null)
                    excludeAdult = Boolean.Parse((string)returnObj);
                else
                {
                    excludeAdult = true;
                    regAccess.writeSetting("defaultAdult", excludeAdult);
                }
                regAccess.closeRegistry();
            }

            // Sent as the results parameter of the request.
            maxResults = 50;
          
            setupHeaders();
        }

        public ArrayList getOnlineResults(string query)
        {
            ArrayList ans = new ArrayList();

            string countrySt = "";
            // Null or empty country code leaves out the country parameter, searching all
            // countries.
            if((cntCode != null) && !(cntCode.Equals("")))
                countrySt = "&country=" + cntCode;

            string excludeAdultStr;
            // Filtering is the service default; the flag is sent only to allow adult or similar
            // pages.
            if(excludeAdult)
                excludeAdultStr ="";
            else
                excludeAdultStr = "&adult_ok=1";
		
            string excludeSimilarStr;
            if(excludeSimilar)
                excludeSimilarStr ="";
            else
                excludeSimilarStr = "&similar_ok=1";

            // Escaping keeps characters like & or spaces in the query from splitting the URL
            // parameters.
            string encodedQuery = (query != null) ? Uri.EscapeDataString(query) : query;
            String queryURL = @"http://api.search.yahoo.com/WebSearchService/V1/webSearch?appid=YOUR_APP_ID&query="+encodedQuery+@"&results="+maxResults+countrySt+excludeAdultStr+excludeSimilarStr;
            Stream dataStream = Internet.getOnlineStream(queryURL);

            if(dataStream != null)
            {
                XmlDataDocument xmlDoc = new XmlDataDocument();
                // With no resolver, external entities and DTDs in the response are not fetched.
                xmlDoc.XmlResolver = null;
                using(dataStream)
                    xmlDoc.Load(dataStream);

                // Relevance comes from document order: the first Result gets rank 0.
                XmlNodeList resultNodes = xmlDoc.GetElementsByTagName("Result");

                for(int i=0;i<resultNodes.Count;i++)
                {
                    // extract node
                    XmlNode xmlNode = resultNodes[i];

                    // parse XML into tag order
                    WebResult wr = new WebResult();

                    // Set relevance rank
                    wr.setRelevance(i);

                    for(int k=0;k<xmlNode.ChildNodes.Count;k++)
                    {
                        XmlNode xmlCNode = xmlNode.ChildNodes[k];
                        // A child that fails to set leaves that field unset while the result is
                        // still added.
                        try
                        {
                            if(xmlCNode.Name.Equals("Title")) 
                                wr.setTitle(xmlCNode.InnerText);
                            else if(xmlCNode.Name.Equals("Summary")) 
                                wr.setDescription(xmlCNode.InnerText);
                            else if(xmlCNode.Name.Equals("Url")) 
                                wr.setURL(xmlCNode.InnerText);
                        }
                        catch(Exception)
                        {

                        }            
                    }
                    ans.Add(wr);
                }
            }
            else
                MessageBox.Show("Error occurred while trying to retrieve web results. Check that your internet connection is working...");

            return ans;
        }

        /// <summary>
        /// Update the search counter in the registry
        /// </summary>
        private void incrementSearchCount()
        {
            RegistryAccess regAccess = new RegistryAccess();
            if(regAccess.openRegistry(ThisPluginInterface.pluginName))
            {
                // get number of searches
                int noOfSearches = 0;
                object noOS = regAccess.getSetting("numberOfSearches");
                // Only an int value is counted; anything else restarts the count from zero.
                if(noOS is int) 
                {
                    try
                    {
                        noOfSearches = (int)noOS;
                    }
                    catch(Exception) {}

                    // If reached over 30000 then reset counter
                    if(noOfSearches > 30000)
                        noOfSearches = 28000;
                }

                // Update number of searches
                noOfSearches++;
                regAccess.writeSetting("numberOfSearches", noOfSearches);
                regAccess.closeRegistry();
            }
        }	

      
        /// <summary>
        /// Perform the ranking search and invert the order if it is set
        /// </summary>
        /// <param name="searchQuery"> The search requested </param>
        public override ArrayList performSearch(string searchQuery)
        {
            // Disable results changed handler while initialising search data
            thisPlugin.disableResultsChangedHandler();

            // Counted before the query check, so empty queries increment it too.
            incrementSearchCount();

            // searchQuery must not be null; Equals is called on it.
            if(!searchQuery.Equals(""))
                currentResults = getOnlineResults(searchQuery);
            else
                // HAS to send back something even if nothing to show so that the screen is cleared
                currentResults = new ArrayList();

            // Interface stuff
            filteredResults = currentResults; // dont filter results
            // Sorting also regroups and raises the results-changed event, which gives the result
            // set returned below.
            sortResultsBy(sortingBy);

            // The finished event is raised before the changed handler is re-enabled.
            thisPlugin.invokeSearchFinishedHandler();
            thisPlugin.enableResultsChangedHandler();

            return lastGroupedList;
        }

        /// <summary>
        /// Setup the groupings
        /// </summary>
        public override ArrayList getGroupings()
        {
            ArrayList groupings = new ArrayList();
            // Only "None" is offered, so groupingFilter stays null and everything goes in one
            // group.
            groupings.Add("None");
            return groupings;
        }

        public override void setGrouping(string inGroup)
        {            
            base.setGrouping(inGroup);
        }
        /// <summary>
        /// Sort the results lists and group them
        /// even if no grouping is selected (as groupings are also used for no grouping)
        /// </summary>
        /// <param name="h"></param>
        public override void sortResultsBy(SearchLibrary.GUI.Header h)
        {
            sortingBy = h;
            if(filteredResults != null)
            {
                // Every result gets the header first because Sort compares results by their own
                // sort key.
                for(int i=0; i<filteredResults.Count; i++)
                {
                    ((Result)(filteredResults[i])).setSortBy(h);
                }
                filteredResults.Sort();
            
                // Invert result order if descending order sort
                if(sortDesc)
                    filteredResults.Reverse();

                getGroupedResults();

                // Notify main window that the results have been updated
                thisPlugin.invokeResultsChangedHandler();
            }
        }
    }
}
