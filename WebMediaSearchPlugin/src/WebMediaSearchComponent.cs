/*
 * Runs a web image and video search and prepares its results for display. performSearch fetches
 * XML from two web search services, and parseXMLResults turns it into WebResult objects.
 * filterResults then passes them through the media-type, dimension and domain filters,
 * sortResultsBy orders them, and getGroupedResults splits them into named groups. Grouping does
 * not copy any list: it uses the same type lists the filters hold. Lists are cleared and refilled
 * in place, so those shared references stay valid after every reload or search.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using SearchLibrary.Common;
using SearchLibrary.Filters;
using SearchLibrary.Plugin;
using SearchLibrary;
using SearchLibrary.GUI;

namespace WebMediaSearchPlugin
{
	public class WebMediaSearchComponent:SearchComponent
{
	/// <summary>
	/// Loaded from the registry setting "defaultAdult"; when true, the adult parameter is left out
	/// of both query URLs.
	/// </summary>
	public bool excludeAdult;
	/// <summary>
	/// Passed to every parsed WebResult; it defaults to 3 when the registry has no value.
	/// </summary>
	public int thumbsLevel;
	public WebMediaSearchBar webMediaSearchBar;
	/// <summary>
	/// Unfiltered results of the last search; filteredResults is always rebuilt from this list.
	/// </summary>
	public ArrayList currentResults;
	public ArrayList filteredResults;
	public ArrayList columnHeaders;
	public ArrayList domainTypes;
	public ArrayList publisherTypes;
	public ArrayList dimensionTypes;
	public ArrayList mediaTypes;
	private int maxResults;
	/// <summary>
	/// Refers to one of the type lists, not a copy, or is null for no grouping.
	/// </summary>
	private ArrayList groupingFilter;
	/// <summary>
	/// Groups built by the last getGroupedResults call; their showGroup flags carry over to the
	/// next grouping.
	/// </summary>
	public ArrayList lastGroupedList;
	private SearchPluginWrapper thisPlugin;
	public FilterTypeFilter domainFilter;
	public FilterTypeFilter publisherFilter;
	public FilterTypeFilter dimensionFilter;
	public FilterTypeFilter mediaFilter;
	
	/// <summary>
	/// The filters and type lists must exist before reloadOptions runs, because the setup methods
	/// fill them and hand them to the filters.
	/// </summary>
	public WebMediaSearchComponent(SearchPluginWrapper plugin)
{
		thisPlugin = plugin;
		dimensionFilter = new FilterTypeFilter();
		dimensionTypes = new ArrayList();
		domainFilter = new FilterTypeFilter();
		domainTypes = new ArrayList();
		publisherFilter = new FilterTypeFilter();
		publisherTypes = new ArrayList();
		mediaFilter = new FilterTypeFilter();
		mediaTypes = new ArrayList();
		
		reloadOptions();
	}
	
	public override void setSearchBar(SearchBar inBar)
{
		searchBar = inBar;
		// Throws InvalidCastException unless the bar is a WebMediaSearchBar.
		webMediaSearchBar = (WebMediaSearchBar) inBar;
	}
	
	/// <summary>
	/// Builds one group per type in groupingFilter, in list order. A non-Other type collects every
	/// result it matches, so one result can appear in several groups. An Other type collects only
	/// results that no earlier type in the list matched.
	/// </summary>
	public ArrayList getGroupedResults()
{
		ArrayList tempResults = new ArrayList();
		
		if (filteredResults != null)
{
			FilterType ft;
			Result r;
			
			// Indexed by position in filteredResults, so the Other group depends on the flags set
			// by the types before it.
			bool[] resultForFilterFound = new bool[filteredResults.Count];
			
			if (groupingFilter != null)
{
				for (int i = 0; i < groupingFilter.Count; i++)
{
					ft = (FilterType) groupingFilter[i];
					
					//grouping - make sure we find any results matching this filter
					ArrayList tempGrouping = new ArrayList();
					
					if (!ft.isOther())
{
						if (filteredResults != null)
{
							for (int j = 0; j < filteredResults.Count; j++)
{
								r = (Result) filteredResults[j];
								
								if (ft.matches(ft.provideMatchObject(r)) == true)
{
									tempGrouping.Add(r);
									resultForFilterFound[j] = true;
								}
							}
						}
					}
					else
{
						for (int j = 0; j < filteredResults.Count; j++)
{
							if (!resultForFilterFound[j])
{
								tempGrouping.Add(filteredResults[j]);
							}
						}
					}
					
					// Types with no matching results get no group at all.
					if (tempGrouping.Count > 0)
{
						Grouping newGroup = new Grouping(ft.name, ft.getDefaultIcon(), tempGrouping, true);
						
						tempResults.Add(newGroup);
						// Copies showGroup from the previous group with the same name, so a
						// collapsed group stays collapsed after a re-sort or re-filter.
						if (lastGroupedList != null)
{
							for (int k = 0; k < lastGroupedList.Count; k++)
{
								//find the group matching this group name
								if (ft.name.Equals(((Grouping) lastGroupedList[k]).groupingName))
{
									//set showGroup to that groups showgroup
									newGroup.showGroup = ((Grouping) lastGroupedList[k]).showGroup;
								}
							}
						}
					}
				}
			}
			else
{
				if (filteredResults != null && filteredResults.Count > 0)
{
					// With no grouping, the single group wraps the filteredResults list itself.
					Grouping newGroup = new Grouping("All Search Results", null, filteredResults, true);
					
					tempResults.Add(newGroup);
				}
			}
			
		}
		
		// Replaced even when filteredResults is null, in which case it becomes an empty list.
		lastGroupedList = tempResults;
		
		return tempResults;
	}
	
	/// <summary>
	/// Rebuilt on every reloadOptions call, which also resets the sort to Rank. With sortDesc
	/// false, the order from Sort is not reversed.
	/// </summary>
	private void  setupHeaders()
{
		columnHeaders = new ArrayList();
		
		columnHeaders.Add(new HeaderThumbnail("Preview", 73, true));
		columnHeaders.Add(new HeaderTitle("Title", 250, true));
		columnHeaders.Add(new HeaderDimensions("Dimensions", 99, true));
		columnHeaders.Add(new HeaderFileSize("File Size", 94, true));
		columnHeaders.Add(new HeaderMediaType("Media Type", 198, true));
		columnHeaders.Add(new HeaderDomain("Web Address", 200, false));
		HeaderRelevance tempHeader = new HeaderRelevance("Rank", 80, true);
		columnHeaders.Add(tempHeader);
		sortingBy = tempHeader;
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
	
	public override void  closingNow()
{
		endAllThumbnailDownloads();
	}
	
	
	/// <summary>
	/// Every item in currentResults is cast to WebResult to cancel its pending thumbnail fetch.
	/// </summary>
	private void  endAllThumbnailDownloads()
{
		if (currentResults != null)
{
			foreach(WebResult r in currentResults)
{
				r.cancelThumbnailDownload();
			}
		}
	}
	
	
	/// <summary>
	/// When a registry value is missing, its default is written back. If the registry cannot be
	/// opened, excludeAdult and thumbsLevel keep their earlier values.
	/// </summary>
	public override void  reloadOptions()
{
		RegistryAccess ra = new RegistryAccess();
		
		if (ra.openRegistry(thisPlugin.pluginName))
{
			object temp = ra.getSetting("defaultAdult");
			
			if (temp != null)
{
				// The value is stored as a string, so Boolean.Parse throws if it is not "True" or
				// "False".
				excludeAdult = System.Boolean.Parse((string)temp);
			}
			else
{
				excludeAdult = true;
				
				ra.writeSetting("defaultAdult", excludeAdult);
			}
			
			temp = ra.getSetting("thumbnailDownload");
			
			if (temp != null)
{
				thumbsLevel = (int)temp;
			}
			else
{
				thumbsLevel = 3;
				ra.writeSetting("thumbnailDownload", thumbsLevel);
			}
			
			ra.closeRegistry();
		}
		
		maxResults = 50;
		
		setupDimensions();
		setupHeaders();
		setupMediaTypes();
		
		// Sets Dimensions only when no grouping has been chosen yet.
		if (groupingByStr == null)
{
			groupingByStr = "Dimensions";
		}
	}
	
	private void  setupMediaTypes()
{
		if (mediaTypes == null)
{
			mediaTypes = new ArrayList();
		}
		
		// Refilled in place so groupingFilter, which may refer to this list, sees the new entries.
		mediaTypes.Clear();
		
		mediaTypes.Add(new MediaType("Image", true));
		mediaTypes.Add(new MediaType("Video", true));
		
		mediaFilter.setFilterTypes(mediaTypes);
	}
	
	private void  setupDimensions()
{
		// Consecutive points bound the four ranges. For example, 200x200 is the upper corner of
		// Small and the lower corner of Medium.
		Point p1 = new Point(0, 0);
		Point p2 = new Point(200, 200);
		Point p3 = new Point(640, 480);
		Point p4 = new Point(1024, 768);
		Point p5 = new Point(2000, 1500);
		
		dimensionTypes.Clear();
		
		dimensionTypes.Add(new DimensionType("Small", true, false, p1, p2));
		dimensionTypes.Add(new DimensionType("Medium", true, false, p2, p3));
		dimensionTypes.Add(new DimensionType("Full Screen", true, false, p3, p4));
		dimensionTypes.Add(new DimensionType("Very Large", true, true, p4, p5));
		
		dimensionFilter.setFilterTypes(dimensionTypes);
	}
	
	/// <summary>
	/// Issues two requests of up to maxResults (50) each: images first, then videos. The video
	/// request runs only if the image request succeeded. On failure a message box is shown, and
	/// whatever was gathered so far is returned: either nothing or images only.
	/// </summary>
	public ArrayList getOnlineResults(string query)
{
		bool mediaDownloadOk = true;
		
		string sAdult;
		
		if (excludeAdult)
{
			sAdult = "";
		}
		
		else
{
			sAdult = "&adult_ok=1";
		}
		
		
		//here's where we need to hit up servers for both photo and video searches
		string url = "http://api.search.yahoo.com/ImageSearchService/V1/imageSearch?appid=YOUR_APP_ID" + "&query=" + Uri.EscapeDataString(query) + "&results=" + maxResults + sAdult;
		
		Stream resultStream = Internet.getOnlineStream(url);
		ArrayList wRs = new ArrayList();
		
		if (resultStream != null)
{
			XmlDataDocument doc = new XmlDataDocument();
			// Stops the parser from resolving external resources referenced by the response.
			doc.XmlResolver = null;
			using (resultStream)
				doc.Load(resultStream);
			
			// Matches Result elements at any depth in the response.
			XmlNodeList lstXmlData = doc.GetElementsByTagName("Result") ;
			
			parseXMLResults(wRs, lstXmlData, "Image", 0);
		}
		else
{
			MessageBox.Show("Error occurred while trying to retrieve web results. Check that your internet connection is working...");
			mediaDownloadOk = false;
		}
		
		if (mediaDownloadOk)
{
			url = "http://api.search.yahoo.com/VideoSearchService/V1/videoSearch?appid=YOUR_APP_ID" + "&query=" + Uri.EscapeDataString(query) + "&results=" + maxResults + sAdult;
		
			resultStream = Internet.getOnlineStream(url);
			
			if (resultStream != null)
{
				XmlDataDocument doc = new XmlDataDocument();
				doc.XmlResolver = null;
				using (resultStream)
					doc.Load(resultStream);
				XmlNodeList lstXmlData = doc.GetElementsByTagName("Result") ;
				// Video ranks continue after the images. With 50 image results, the first video
				// gets relevance 50.
				parseXMLResults(wRs, lstXmlData, "Video", wRs.Count);
			}
			else
{
				MessageBox.Show("Error occurred while trying to retrieve web results. Check that your internet connection is working...");
				mediaDownloadOk = false;
			}
		}
		
		return wRs;
	}
	
	/// <summary>
	/// Appends one WebResult per Result element, ranked by its position plus relevanceOffset. Child
	/// elements are matched by name, and unknown names are ignored.
	/// </summary>
	private void  parseXMLResults(ArrayList webResults, XmlNodeList lstXMLData, string mediaType, int relevanceOffset)
{
		for (int i = 0; i < lstXMLData.Count; i++)
		{
			XmlNode newResultXML = lstXMLData[i];
			WebResult wbr = new WebResult();		
			wbr.setThumbLevel(thumbsLevel);
			wbr.setRelevance(i + relevanceOffset);
			wbr.setMediaType(mediaType);
			
			//results xml has multiple sub nodes.. building web results from those children elements now
			
			XmlNode child;
			
			for (int j = 0; j < newResultXML.ChildNodes.Count; j++)
{
				// An exception from one setter is swallowed, leaving only that field unset; the
				// result is still added.
				try
{
					child = newResultXML.ChildNodes[j];
					
					if (child.Name.Equals("Title"))
{
						wbr.setTitle(child.InnerText);
					}
					else if (child.Name.Equals("Summary"))
{
						wbr.setDescription(child.InnerText);
					}
					else if (child.Name.Equals("Url"))
{
						wbr.setURL(child.InnerText);
					}
					else if (child.Name.Equals("Thumbnail"))
{
						// Thumbnail details sit one level deeper, in their own Url, Height and
						// Width elements.
						for (int k = 0; k < child.ChildNodes.Count; k++)
{
							if (child.ChildNodes[k].Name.Equals("Url"))
{
								wbr.setThumbnailURL(child.ChildNodes[k].InnerText);
							}
							else if (child.ChildNodes[k].Name.Equals("Height"))
{
								wbr.setThumbnailHeight(child.ChildNodes[k].InnerText);
							}
							else if (child.ChildNodes[k].Name.Equals("Width"))
{
								wbr.setThumbnailWidth(child.ChildNodes[k].InnerText);
							}
						}
					}
					else if (child.Name.Equals("Height"))
{
						wbr.setHeight(child.InnerText);
					}
					else if (child.Name.Equals("Width"))
{
						wbr.setWidth(child.InnerText);
					}
					else if (child.Name.Equals("Publisher"))
{
						wbr.setPublisher(child.InnerText);
					}
					else if (child.Name.Equals("Copyright"))
{
						wbr.setCopyright(child.InnerText);
					}
					else if (child.Name.Equals("RefererUrl"))
{
						wbr.setReferrerURL(child.InnerText);
					}
					else if (child.Name.Equals("FileSize"))
{
						wbr.setFileSize(child.InnerText);
					}
					else if (child.Name.Equals("FileFormat"))
{
						wbr.setFileFormat(child.InnerText);
					}
				}
				catch (System.Exception)
{
				}
			}
			
			webResults.Add(wbr);
		}
	}
	
	/// <summary>
	/// Keeps a running search count in the registry. A missing or non-integer value counts as 0.
	/// </summary>
	private void  incrementSearchCount()
{
		RegistryAccess ra = new RegistryAccess();
		
		if (ra.openRegistry(ThisPluginInterface.pluginName))
{
			int searchCount = 0;
			
			object temp = ra.getSetting("numberOfSearches");
			
			if (temp is int)
{
				try
{
					searchCount = (int) temp;
				}
				catch (System.Exception)
{
				}
				
				// Keeps the counter bounded: for example, 30001 becomes 28000 and is then
				// incremented to 28001.
				if (searchCount > 30000)
{
					searchCount = 28000;
				}
			}
			
			searchCount++;
			
			ra.writeSetting("numberOfSearches", searchCount);
			ra.closeRegistry();
		}
	}
	
	public override ArrayList performSearch(string searchQuery)
{
		// Change notifications are suppressed while filtering and sorting, then re-enabled after
		// the finished handler runs.
		thisPlugin.disableResultsChangedHandler();
		
		// Old thumbnail fetches are cancelled before currentResults is replaced.
		endAllThumbnailDownloads();
		
		incrementSearchCount();
		
		// An empty query gives an empty result list without any network request.
		if (!searchQuery.Equals(""))
{
			currentResults = getOnlineResults(searchQuery);
		}
		else
{
			currentResults = new ArrayList();
		}
		
		// Re-allows All Others before the domain list is rebuilt, so determineDomainFilters
		// carries that allowed state into the new list.
		setOthersState(true, domainTypes);
		filterResults(true);
		if (!noGUIMode)
{
			webMediaSearchBar.call_threaded_updateAndArrangeFilters();
		}
		
		sortResultsBy(sortingBy);
		
		thisPlugin.invokeSearchFinishedHandler();
		
		thisPlugin.enableResultsChangedHandler();
		
		// Set by the getGroupedResults call inside sortResultsBy.
		return lastGroupedList;
	}
	
	/// <summary>
	/// Only the first Other type in the list is changed.
	/// </summary>
	public void  setOthersState(bool allowOther, ArrayList filterTypes)
{
		bool otherFound = false;
		
		for (int i = 0; i < filterTypes.Count && !otherFound; i++)
{
			if (((FilterType) filterTypes[i]).isOther())
{
				((FilterType) filterTypes[i]).setAllowed(allowOther);
				otherFound = true;
			}
		}
	}
	
	/// <summary>
	/// Filters run in a fixed order: media, then dimensions, then domains. Domain types are rebuilt
	/// from the results left after the first two filters, so the top domains reflect only what
	/// passes them.
	/// </summary>
	public void  filterResults(bool updateDomains)
{
		//need to iterate through media types, dimensions, and domains to determine our new filtered list
		filteredResults = currentResults;
		
		if (mediaFilter != null)
{
			filteredResults = mediaFilter.filterResults(filteredResults);
		}
		
		if (dimensionFilter != null)
{
			filteredResults = dimensionFilter.filterResults(filteredResults);
		}
		
		if (domainFilter != null)
{
			if (updateDomains)
{
				determineDomainFilters(filteredResults);
			}
			
			filteredResults = domainFilter.filterResults(filteredResults);
		}
	}
	
	/// <summary>
	/// Returns false for a null list, and true when the list has no Other type.
	/// </summary>
	public bool getOthersState(ArrayList filterTypes)
{
		bool allow = false;
		
		if (filterTypes != null)
{
			bool found = false;
			
			for (int i = 0; i < filterTypes.Count && !found; i++)
{
				if (((FilterType) filterTypes[i]).isOther())
{
					allow = ((FilterType) filterTypes[i]).isAllowed();
					found = true;
				}
			}
			
			if (!found)
{
				allow = true;
			}
			
		}
		
		return allow;
	}
	
	
	
	/// <summary>
	/// Counts results per domain by linear search, skipping null domains and those shorter than two
	/// characters. It then keeps up to five domains with the highest counts, followed by All
	/// Others.
	/// </summary>
	private void  determineDomainFilters(ArrayList resultsToUse)
{
		//for this function we need to increment a counter for each domain, and pick the top 5 sites to use as filters for this search
		
		bool wasOtherOn = getOthersState(domainTypes);
		
		if (resultsToUse != null)
{
			int minCharsWebAddress = 2;
			
			WebResult r;
			string domain;
			bool foundAlready;
			
			//create word count array
			ArrayList wordCounts = new ArrayList();
			
			WordCount wc;
			
			int i, j;
			
			for (i = 0; i < resultsToUse.Count; i++)
{
				r = (WebResult) resultsToUse[i];
				domain = r.getDomain();
				foundAlready = false;
				
				for (j = 0; j < wordCounts.Count; j++)
{
					wc = (WordCount) wordCounts[j];
					
					if (wc.word.Equals(domain))
{
						wc.count++;
						foundAlready = true;
					}
				}
				
				if (!foundAlready)
{
					if (domain != null && domain.Length >= minCharsWebAddress)
{
						wordCounts.Add(new WordCount(domain, 1));
					}
				}
				
			}
			
			if (domainTypes != null)
{
				domainTypes.Clear();
			}
			else
{
				domainTypes = new ArrayList();
			}
			
			int mostItems = 5;
			
			int max;
			
			WordCount maxWC = new WordCount("", 0);
			
			int maxI;
			
			// Each round takes the highest remaining count and removes it. Ties go to the earlier
			// entry because the comparison is strict. For counts a=3, b=5, c=3, the order is b, a,
			// c.
			for (int iLoop = 0; iLoop < mostItems; iLoop++)
{
				max = 0;
				maxI = -1;
				
				for (j = 0; j < wordCounts.Count; j++)
{
					wc = (WordCount) wordCounts[j];
					if (wc.count > max)
{
						max = wc.count;
						maxWC = wc;
						maxI = j;
					}
				}
				
				if (maxI >= 0)
{
					// Each new domain type is created with true in the argument where All Others
					// gets its previous allowed state, so earlier choices for individual domains
					// are not kept.
					domainTypes.Add(new DomainType(maxWC.word, true, false, maxWC.word));
					wordCounts.RemoveAt(maxI);
				}
			}
			
			domainTypes.Add(new DomainType("All Others", wasOtherOn, true, ""));
		}
		else
{
			domainTypes.Clear();
			
			domainTypes.Add(new DomainType("All Others", wasOtherOn, true, ""));
		}
		
		
		// The list object is cleared rather than replaced, so groupingFilter still sees the
		// rebuilt domains.
		domainFilter.setFilterTypes(domainTypes);
	}
	
	public override ArrayList getGroupings()
{
		ArrayList a = new ArrayList();
		
		a.Add("None");
		a.Add("Site Domain");
		a.Add("Media Type");
		a.Add("Dimensions");
		
		return a;
	}
	
	/// <summary>
	/// A name that matches no case leaves groupingFilter unchanged. Results are always regrouped,
	/// but the change handler fires only when a different list object is selected.
	/// </summary>
	public override void  setGrouping(string inGroup)
{
		base.setGrouping(inGroup);
		
		ArrayList prev = groupingFilter;
		
		if (inGroup.Equals("None"))
{
			groupingFilter = null;
		}
		else if (inGroup.Equals("Site Domain"))
{
			groupingFilter = domainTypes;
		}
		else if (inGroup.Equals("Publisher"))
{
			groupingFilter = publisherTypes;
		}
		else if (inGroup.Equals("Dimensions"))
{
			groupingFilter = dimensionTypes;
		}
		else if (inGroup.Equals("Media Type"))
{
			groupingFilter = mediaTypes;
		}
		
		getGroupedResults();
		
		if (prev != groupingFilter)
{
			thisPlugin.invokeResultsChangedHandler();
		}
	}
	
	/// <summary>
	/// Sets the sort key on each result, then relies on ArrayList.Sort using their comparison.
	/// Descending order is produced by reversing the list. When filteredResults is null, only the
	/// header is recorded.
	/// </summary>
	public override void  sortResultsBy(Header h)
{
		sortingBy = h;
		
		if (filteredResults != null)
{
			for (int i = 0; i < filteredResults.Count; i++)
{
				((Result) filteredResults[i]).setSortBy(h);
			}
			
			filteredResults.Sort();
			
			if (sortDesc)
{
				filteredResults.Reverse();
			}
			
			getGroupedResults();
			
			thisPlugin.invokeResultsChangedHandler();
		}
		
	}
}
}
