/*
 * Drives the web and online media search plug-ins end to end against a local search service. It
 * checks result parsing, grouping by dimensions, site and media-type filters, the adult and
 * similar-page options, the search counter and thumbnail downloads. ServiceFixture starts the
 * service once for the class and routes web requests to it through the default proxy, so hosts
 * named in queries and results are answered locally. Each test clears the plug-in's stored
 * settings before loading it, and Dispose clears all settings afterwards, so options never carry
 * over between tests. The GUI tests build real forms and pump window messages, because searches
 * and thumbnail loads finish later than the call that starts them.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using SearchLibrary;
using SearchLibrary.GUI;
using SearchLibrary.Plugin;
using WebMediaSearchPlugin;
using WebSearchPlugin;
using Xunit;

// Starts the stand-in search service on a free loopback port and makes it every request's proxy.
public class ServiceFixture : IDisposable
{
    /// <summary>
    /// Kept so that Dispose can stop the service the constructor started.
    /// </summary>
    private SearchService service;

    public ServiceFixture()
    {
        // The catalog is read from catalog.xml beside the test assembly, so that file must be
        // copied to the output directory.
        service = new SearchService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.xml"));
        // Port zero is passed to start, and its return value becomes the proxy port. The proxy is
        // process-wide, so every request in the run goes to this service while the fixture lives.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + service.start(0));
    }

    public void Dispose()
    {
        service.stop();
    }
}

/// <summary>
/// xUnit shares one ServiceFixture across these tests but builds a new SearchTests for each test,
/// so Dispose runs after every test.
/// </summary>
public class SearchTests : IClassFixture<ServiceFixture>, IDisposable
{
    public void Dispose()
    {
        MediaRuleTests.clearAllSettings();
    }

    /// <summary>
    /// Loads the plug-in for pluginClass and keeps only its component, switched to noGUIMode before
    /// any search. The cast throws InvalidCastException if the component is not a T.
    /// </summary>
    private static T component<T>(Type pluginClass) where T : SearchComponent
    {
        PluginInterface pi;
        SearchComponent c = LoadTests.load(pluginClass, out pi).getSearchComponent();
        c.noGUIMode = true;
        return (T)c;
    }

    /// <summary>
    /// Starts from cleared settings, so the component gets its defaults: adult entries excluded and
    /// thumbnail level three.
    /// </summary>
    private static WebMediaSearchComponent media()
    {
        MediaRuleTests.clearSettings("Online Media Search");
        return component<WebMediaSearchComponent>(typeof(WebResult));
    }

    /// <summary>
    /// Every element is cast, so a list holding anything other than WebResult objects throws.
    /// </summary>
    private static string[] titles(ArrayList results)
    {
        return results.Cast<WebResult>().Select(r => r.getTitle()).ToArray();
    }

    [Fact]
    public void MediaSearchFindsImagesAndVideosGroupedByDimensions()
    {
        WebMediaSearchComponent c = media();
        // With grouping by dimensions, performSearch returns the groups, while currentResults
        // keeps the flat list of all eleven results in service order.
        c.setGrouping(c.groupingByStr);
        ArrayList groups = c.performSearch("moon");
        Assert.Equal(11, c.currentResults.Count);
        WebResult first = (WebResult)c.currentResults[0];
        Assert.Equal("Full moon over the bay", first.getTitle());
        Assert.Equal("http://photos.example/moon/bay.jpg", first.getURL());
        Assert.Equal("photos.example", first.getDomain());
        Assert.Equal(24000, first.getFileSize());
        // The bay image lands in the first group, Small, alongside Moon drawing.
        Assert.Equal(18000, first.getDimensionArea());
        Assert.Equal("Image", first.getMediaType());
        Assert.Equal("Video", ((WebResult)c.currentResults[10]).getMediaType());
        // Sites are listed in this order, and results from sites not listed by name are counted
        // under All Others, three of them here.
        Assert.Equal(new[] { "photos.example", "astro.example", "space.example", "kids.example", "edu.example", "All Others" },
            c.domainTypes.Cast<FilterType>().Select(t => t.name).ToArray());
        Assert.Equal(3, ((FilterType)c.domainTypes[5]).count);
        Assert.Equal(new[] { "Small", "Medium", "Full Screen", "Very Large" },
            groups.Cast<Grouping>().Select(g => g.groupingName).ToArray());
        Assert.Equal(new[] { "Full moon over the bay", "Moon drawing" }, titles(((Grouping)groups[0]).results));
        Assert.Equal(3, ((Grouping)groups[3]).results.Count);
        // getLastResults hands back the very list that performSearch returned.
        Assert.Same(groups, c.getLastResults());

        // The words of the query reach the service as one query, "&" and all.
        c.performSearch("sunset & sea");
        Assert.Equal(new[] { "Sunset & sea" }, titles(c.currentResults));
    }

    [Fact]
    public void WebSearchRanksInServiceOrderWithCountryAndSimilarPages()
    {
        MediaRuleTests.clearSettings("Web Search");
        WebSearchComponent c = component<WebSearchComponent>(typeof(WebSearchComponent));
        ArrayList groups = c.performSearch("moon");
        // With similar pages excluded, the three results form a single group in the order the
        // service sent them.
        Assert.Equal(new[] { "The Moon - an introduction", "Moon mission archive", "Moon calendar" }, titles(((Grouping)groups[0]).results));
        Assert.Equal("missions.example", ((WebResult)c.currentResults[1]).getDomain());
        // The third column's provideMatch gives the text shown for a result, here 1 for the second
        // result.
        Assert.Equal("1", ((Header)c.getColumnHeaders()[2]).provideMatch((Result)c.currentResults[1]));

        // Sorting descending by the first column leaves the service order unchanged.
        c.sortDesc = true;
        c.sortResultsBy((Header)c.getColumnHeaders()[0]);
        Assert.Equal(new[] { "The Moon - an introduction", "Moon mission archive", "Moon calendar" }, titles(c.filteredResults));
        c.sortDesc = false;
        c.sortResultsBy((Header)c.getColumnHeaders()[2]);

        c.excludeSimilar = false;
        // Letting similar pages through adds a fourth result to the single group.
        Assert.Equal(4, c.performSearch("moon").Cast<Grouping>().Single().results.Count);
        // With country code uk, the introduction page comes back twice, since similar pages are
        // still allowed.
        c.cntCode = "uk";
        Assert.Equal(new[] { "The Moon - an introduction", "The Moon - an introduction" }, titles(c.performSearch("moon").Cast<Grouping>().Single().results));
        c.excludeAdult = false;
        c.cntCode = "";
        // The night club entry is listed once adult entries are allowed and the country is cleared
        // back to empty.
        Assert.Contains("Moon night club", titles(c.performSearch("moon night").Cast<Grouping>().Single().results));
    }

    [Fact]
    public void AdultEntriesComeOnlyWhenNotExcluded()
    {
        WebMediaSearchComponent c = media();
        c.performSearch("moon");
        Assert.DoesNotContain("Moon bathing", titles(c.currentResults));
        // The flag is changed between searches and takes effect on the next performSearch.
        c.excludeAdult = false;
        c.performSearch("moon");
        Assert.Contains("Moon bathing", titles(c.currentResults));
    }

    [Fact]
    public void AnEmptyQueryAsksNothingAndCountsTheSearch()
    {
        WebMediaSearchComponent c = media();
        // The service would answer an empty query with its whole catalog.
        Assert.Empty(c.performSearch(""));
        Assert.Empty(c.currentResults);
        // A second empty search is counted too, so numberOfSearches reaches 2 from cleared
        // settings even though no query was sent.
        c.performSearch("");
        SearchLibrary.Common.RegistryAccess ra = new SearchLibrary.Common.RegistryAccess();
        ra.openRegistry("Online Media Search");
        Assert.Equal(2, ra.getSetting("numberOfSearches"));
        ra.closeRegistry();
        // The web plug-in also returns no groups for an empty query.
        WebSearchComponent web = component<WebSearchComponent>(typeof(WebSearchComponent));
        Assert.Empty(web.performSearch(""));
    }

    [Fact]
    public void FiltersNarrowTheSearchByMediaTypeDimensionsAndSite()
    {
        WebMediaSearchComponent c = media();
        c.performSearch("moon");
        ((FilterType)c.mediaTypes[1]).setAllowed(false);
        // Disallowing the second media type, Video with two results, leaves nine of eleven. Its
        // own count stays 2 afterwards.
        c.filterResults(true);
        Assert.Equal(9, c.filteredResults.Count);
        Assert.Equal(2, ((FilterType)c.mediaTypes[1]).count);
        ((FilterType)c.dimensionTypes[0]).setAllowed(false);
        c.filterResults(true);
        Assert.DoesNotContain("Moon drawing", titles(c.filteredResults));
        Assert.Equal(7, c.filteredResults.Count);
        // The sites are counted anew from what the first two filters let through.
        Assert.Equal("space.example", ((FilterType)c.domainTypes[0]).name);
        ((FilterType)c.domainTypes[0]).setAllowed(false);
        // Passing false keeps the site list as it is, so the disallowed space.example entry stays
        // where it was. Only its two results drop out, seven down to five.
        c.filterResults(false);
        Assert.Equal(5, c.filteredResults.Count);
        Assert.DoesNotContain("space.example", c.filteredResults.Cast<WebResult>().Select(r => r.getDomain()));
    }

    [Fact]
    public void ThumbnailsDownloadAtOnceAtLevelThree()
    {
        WebMediaSearchComponent c = media();
        c.performSearch("moon");
        WebResult first = (WebResult)c.currentResults[0];
        // At level three, downloads start with the search itself. Up to 100 rounds of 50 ms, about
        // five seconds, are allowed without showing any row.
        pumpUntil(() => first.getThumbnailImage() != null, 100);
        Assert.NotNull(first.getThumbnailImage());
        Assert.Equal(75, first.getThumbnailImage().Width);
        c.closingNow();
    }

    [Fact]
    public void ThumbnailsDownloadOnceTheRowShowsAtLevelTwo()
    {
        MediaRuleTests.clearSettings("Online Media Search");
        SearchLibrary.Common.RegistryAccess ra = new SearchLibrary.Common.RegistryAccess();
        ra.openRegistry("Online Media Search");
        // Level 2 is written before the plug-in loads, because options are read when the component
        // loads.
        ra.writeSetting("thumbnailDownload", 2);
        ra.closeRegistry();
        PluginInterface pi;
        SearchPluginWrapper plugin = LoadTests.load(typeof(WebResult), out pi);
        plugin.getSearchComponent().noGUIMode = true;
        plugin.getSearchComponent().performSearch("moon");
        WebResult first = (WebResult)((WebMediaSearchComponent)plugin.getSearchComponent()).currentResults[0];
        // Half a second with no row shown confirms nothing was fetched at level two.
        Thread.Sleep(500);
        Assert.Null(first.getThumbnailImage());

        System.Windows.Forms.Form form;
        // The row's third control, a Label, is the preview. Showing the result in the row is what
        // starts its thumbnail download.
        Row row = RowTests.row(plugin, out form);
        row.setResult(first);
        System.Windows.Forms.Label preview = (System.Windows.Forms.Label)row.Controls[2];
        pumpUntil(() => preview.Image != null, 100);
        Assert.NotNull(first.getThumbnailImage());
        Assert.NotNull(preview.Image);
        form.Close();
    }

    // Handles window messages every 50 ms until done or the given number of rounds has passed.
    private static void pumpUntil(Func<bool> done, int rounds)
    {
        // done is checked before each round, so the method returns at once if it is already true.
        // After the last round it gives up without error, leaving the caller's Assert to fail.
        for (int i = 0; i < rounds && !done(); i++)
        {
            // Runs pending window messages and UI callbacks on this thread.
            System.Windows.Forms.Application.DoEvents();
            Thread.Sleep(50);
        }
    }

    // Types a query into the plug-in's bar and pumps messages until the search has finished.
    private static System.Windows.Forms.Form typeQuery(SearchPluginWrapper plugin, string query, Action<System.Windows.Forms.Control> setOptions)
    {
        bool finished = false;
        // The handler is installed before the bar is shown, so no finish event can be missed.
        plugin.setSearchFinishedHandler(delegate { finished = true; });
        System.Windows.Forms.Form form = new System.Windows.Forms.Form();
        form.Controls.Add(plugin.getSearchBar());
        form.Show();
        // Ten rounds, about half a second, let the new form finish showing before options are set.
        pumpUntil(() => false, 10);
        setOptions(plugin.getSearchBar());
        // Cleared again after setOptions, so that only the search started by the typed query
        // counts.
        finished = false;
        // Setting the text of textQuery is what starts the search; no button is pressed.
        plugin.getSearchBar().Controls.Find("textQuery", true)[0].Text = query;
        pumpUntil(() => finished, 200);
        Assert.True(finished);
        // One more DoEvents lets handlers queued after the finish event run before the caller
        // reads the results.
        System.Windows.Forms.Application.DoEvents();
        return form;
    }

    [Fact]
    public void TypingInTheMediaBarSearchesAndItsFilterBoxesFilter()
    {
        MediaRuleTests.clearSettings("Online Media Search");
        PluginInterface pi;
        SearchPluginWrapper plugin = LoadTests.load(typeof(WebResult), out pi);
        WebMediaSearchComponent c = (WebMediaSearchComponent)plugin.getSearchComponent();
        System.Windows.Forms.Form form = typeQuery(plugin, "moon", delegate { });
        Assert.Equal(11, c.filteredResults.Count);
        System.Windows.Forms.Control bar = plugin.getSearchBar();
        System.Windows.Forms.Control media = bar.Controls.Find("mediaTypeChooser", true)[0];
        // The media chooser holds one checkbox per type, each labelled with its result count.
        Assert.Equal(new[] { "Image (9)", "Video (2)" }, media.Controls.Cast<System.Windows.Forms.Control>().Select(b => b.Text).ToArray());
        Assert.Equal(6, bar.Controls.Find("domainTypeChooser", true)[0].Controls.Count);

        ((System.Windows.Forms.CheckBox)media.Controls[1]).Checked = false;
        Assert.Equal(9, c.filteredResults.Count);
        System.Windows.Forms.CheckBox includeAll = (System.Windows.Forms.CheckBox)bar.Controls.Find("mediaTypeCheckBox", true)[0];
        Assert.Equal(System.Windows.Forms.CheckState.Indeterminate, includeAll.CheckState);
        // Unchecking the include-all box disallows every type; checking it allows them all again.
        includeAll.CheckState = System.Windows.Forms.CheckState.Unchecked;
        Assert.Empty(c.filteredResults);
        includeAll.CheckState = System.Windows.Forms.CheckState.Checked;
        Assert.Equal(11, c.filteredResults.Count);
        bar.Controls.Find("textQuery", true)[0].Text = "";
        form.Close();
    }

    [Fact]
    public void TypingInTheWebBarSearchesWithItsOptions()
    {
        MediaRuleTests.clearSettings("Web Search");
        PluginInterface pi;
        SearchPluginWrapper plugin = LoadTests.load(typeof(WebSearchComponent), out pi);
        WebSearchComponent c = (WebSearchComponent)plugin.getSearchComponent();
        System.Windows.Forms.Form form = typeQuery(plugin, "moon",
            bar => ((System.Windows.Forms.CheckBox)bar.Controls.Find("checkSimilar", true)[0]).Checked = false);
        // Unchecking checkSimilar in the bar clears excludeSimilar on the component, and the
        // search returns the same four results as the direct test.
        Assert.False(c.excludeSimilar);
        Assert.Equal(4, c.filteredResults.Count);
        form.Close();
    }
}
