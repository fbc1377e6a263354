/*
 * Exercises the media component's filtering, sorting, size formatting and grouping on hand-built
 * WebResult lists, without a GUI. component() loads the plug-in, sets noGUIMode, seeds
 * currentResults and calls filterResults(true), so the filter types and their counts exist before
 * any assertion runs. clearSettings removes a plug-in's registry subtree under
 * HKCU\Software\SearchLibrary; passing false lets an absent key pass without an exception.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using SearchLibrary;
using SearchLibrary.GUI;
using SearchLibrary.Plugin;
using WebMediaSearchPlugin;
using Xunit;

public class MediaRuleTests
{
    internal static void clearSettings(string pluginName)
    {
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\SearchLibrary\" + pluginName, false);
    }

    // Leaves both plug-ins as at their first start, whatever a test stored.
    internal static void clearAllSettings()
    {
        clearSettings("Online Media Search");
        clearSettings("Web Search");
    }

    internal static WebResult result(string url, int width, int height, int size, string mediaType)
    {
        // The title is "title " + url, which RowTests also relies on when it reads the title back.
        WebResult r = new WebResult("title " + url, "blurb");
        r.setURL(url);
        // The sizes are passed as strings, the form WebResult's setters take.
        r.setWidth(width.ToString());
        r.setHeight(height.ToString());
        r.setFileSize(size.ToString());
        r.setMediaType(mediaType);
        return r;
    }

    private static WebMediaSearchComponent component(params WebResult[] results)
    {
        PluginInterface pi;
        WebMediaSearchComponent c = (WebMediaSearchComponent)LoadTests.load(typeof(WebResult), out pi).getSearchComponent();
        c.noGUIMode = true;
        c.currentResults = new ArrayList(results);
        // true rebuilds the dimension, site and media type lists with their counts from
        // currentResults.
        c.filterResults(true);
        return c;
    }

    private static string[] urls(ArrayList results)
    {
        string[] u = new string[results.Count];
        for (int i = 0; i < results.Count; i++)
            u[i] = ((WebResult)results[i]).getURL();
        return u;
    }

    [Fact]
    public void DimensionBandsIncludeTheLowerBoundAndExcludeTheUpper()
    {
        // The band runs from 200x200 = 40000 up to 640x480 = 307200, so 40000 and 307199 match
        // while 307200 and 39999 do not.
        DimensionType medium = new DimensionType("Medium", true, false, new Point(200, 200), new Point(640, 480));
        Assert.True(medium.matches(40000));
        Assert.True(medium.matches(307199));
        Assert.False(medium.matches(307200));
        Assert.False(medium.matches(39999));
        // Only a number matches; the same area given as a string does not.
        Assert.False(medium.matches("40000"));
        // A type made without bounds matches nothing, not even an area of 0.
        Assert.False(new DimensionType("Unbounded", true).matches(0));
    }

    [Fact]
    public void OtherTypesTakeOnlyWhatNoSpecificTypeMatches()
    {
        // Areas: six results are 100x100 = 10000, b is 300x300 = 90000, c is 1500000 and d is
        // 9000000.
        WebMediaSearchComponent c = component(
            result("http://a.example/1", 100, 100, 1, "Image"),
            result("http://www.b.example/2", 300, 300, 1, "Image"),
            result("http://c.example/3", 1500, 1000, 1, "Video"),
            result("http://d.example/4", 3000, 3000, 1, "Image"),
            result("http://e.example/5", 100, 100, 1, "Image"),
            result("http://f.example/6", 100, 100, 1, "Image"),
            result("http://g.example/7", 100, 100, 1, "Image"),
            result("https://g.example/8", 100, 100, 1, "Image"),
            result("http://h.example/9", 100, 100, 1, "Image"));
        // Very Large is the dimensions' "other": it takes 1500x1000 and 3000x3000, which no band holds.
        FilterType veryLarge = (FilterType)c.dimensionTypes[3];
        Assert.Equal(2, veryLarge.count);
        // The first band holds the six results of area 10000.
        Assert.Equal(6, ((FilterType)c.dimensionTypes[0]).count);
        veryLarge.setAllowed(false);
        // With Very Large disallowed, c and d drop out and the other seven keep their input order.
        c.filterResults(true);
        Assert.Equal(new[] { "http://a.example/1", "http://www.b.example/2", "http://e.example/5", "http://f.example/6",
            "http://g.example/7", "https://g.example/8", "http://h.example/9" }, urls(c.filteredResults));

        // The top five sites get a type each, the most frequent first (g.example by its http and https
        // addresses), then "All Others".
        Assert.Equal(6, c.domainTypes.Count);
        Assert.Equal("g.example", ((FilterType)c.domainTypes[0]).name);
        Assert.Equal("b.example", ((FilterType)c.domainTypes[2]).name);
        FilterType allOthers = (FilterType)c.domainTypes[5];
        Assert.Equal("All Others", allOthers.name);
        // Five named sites leave only h.example, one result, under "All Others".
        Assert.Equal(1, allOthers.count);
        c.setOthersState(false, c.domainTypes);
        c.filterResults(false);
        // Filtering with false keeps the type lists, so disallowing "All Others" removes h and
        // leaves 6.
        Assert.Equal(6, c.filteredResults.Count);
        Assert.DoesNotContain("http://h.example/9", urls(c.filteredResults));
        // A rebuilt site list keeps the "All Others" state.
        c.filterResults(true);
        Assert.False(((FilterType)c.domainTypes[c.domainTypes.Count - 1]).isAllowed());

        ((FilterType)c.mediaTypes[0]).setAllowed(false);
        c.filterResults(true);
        // The six results left are all Images, so disallowing the first media type empties the
        // list.
        Assert.Empty(c.filteredResults);
    }

    [Fact]
    public void SortsByAreaAndByBytesInBothDirections()
    {
        // Areas: wide 240000, vga 307200, small 8100; sizes 5000, 2048 and 900000 bytes.
        WebMediaSearchComponent c = component(
            result("http://a.example/wide", 800, 300, 5000, "Image"),
            result("http://a.example/vga", 640, 480, 2048, "Image"),
            result("http://a.example/small", 90, 90, 900000, "Image"));
        ArrayList headers = c.getColumnHeaders();
        c.sortResultsBy((Header)headers[2]);
        // Ascending by area puts wide before vga even though wide is the wider image.
        Assert.Equal(new[] { "http://a.example/small", "http://a.example/wide", "http://a.example/vga" }, urls(c.filteredResults));
        // Set directly here; it only takes effect at the next sortResultsBy call.
        c.sortDesc = true;
        c.sortResultsBy((Header)headers[2]);
        Assert.Equal(new[] { "http://a.example/vga", "http://a.example/wide", "http://a.example/small" }, urls(c.filteredResults));
        // Descending by bytes: 900000, 5000, 2048.
        c.sortResultsBy((Header)headers[3]);
        Assert.Equal(new[] { "http://a.example/small", "http://a.example/wide", "http://a.example/vga" }, urls(c.filteredResults));
        c.sortDesc = false;
        c.sortResultsBy((Header)headers[3]);
        Assert.Equal(new[] { "http://a.example/vga", "http://a.example/wide", "http://a.example/small" }, urls(c.filteredResults));
        // Rank sorts by relevance as a number and shows it as text.
        c.sortResultsBy((Header)headers[6]);
        // The hand-built results carry no relevance, so the first shows "0".
        Assert.Equal("0", ((Header)headers[6]).provideMatch((Result)c.filteredResults[0]));
    }

    [Fact]
    public void FileSizesShowInKilobytesUpTo1024AndInMegabytesAbove()
    {
        HeaderFileSize h = new HeaderFileSize("File Size", 94, true);
        // 1023 bytes truncates to 0 KB.
        Assert.Equal("0 KB", h.provideMatch(result("http://a.example/", 1, 1, 1023, "Image")));
        // Exactly 1024 * 1024 bytes still shows as KB; only larger sizes show as MB.
        Assert.Equal("1024 KB", h.provideMatch(result("http://a.example/", 1, 1, 1024 * 1024, "Image")));
        Assert.Equal("3 MB", h.provideMatch(result("http://a.example/", 1, 1, 3 * 1024 * 1024, "Image")));
        Assert.Equal("640x480", new HeaderDimensions("Dimensions", 99, true).provideMatch(result("http://a.example/", 640, 480, 1, "Image")));
    }

    [Fact]
    public void GroupingPutsUnclaimedResultsInTheOtherGroupAndKeepsHiddenGroupsByName()
    {
        // Areas 10000, 1500000 and 9000000: one band takes the first, and Very Large takes the
        // other two. Bands with no results give no group.
        WebMediaSearchComponent c = component(
            result("http://a.example/1", 100, 100, 1, "Image"),
            result("http://a.example/2", 1500, 1000, 1, "Video"),
            result("http://a.example/3", 3000, 3000, 1, "Image"));
        c.setGrouping("Dimensions");
        ArrayList groups = c.getLastResults();
        Assert.Equal(2, groups.Count);
        Grouping veryLarge = (Grouping)groups[1];
        Assert.Equal("Very Large", veryLarge.groupingName);
        Assert.Equal(2, veryLarge.results.Count);
        veryLarge.showGroup = false;
        // Re-sorting rebuilds the groups but keeps a hidden group hidden by matching its name, and
        // leaves the other groups shown.
        c.sortResultsBy(c.getSortBy());
        Assert.False(((Grouping)c.getLastResults()[1]).showGroup);
        Assert.True(((Grouping)c.getLastResults()[0]).showGroup);

        c.setGrouping("Media Type");
        // The media groups come in the order Image, then Video.
        Assert.Equal(new[] { "Image", "Video" }, new[] { ((Grouping)c.getLastResults()[0]).groupingName, ((Grouping)c.getLastResults()[1]).groupingName });
        c.setGrouping("None");
        // "None" puts all three results into a single group.
        Assert.Equal("All Search Results", ((Grouping)c.getLastResults()[0]).groupingName);
        Assert.Equal(3, ((Grouping)c.getLastResults()[0]).results.Count);
    }
}
