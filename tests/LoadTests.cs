/*
 * Checks that each plug-in assembly, loaded through its global ThisPluginInterface, hands out the
 * expected component, bar, details panel, row, headers, groupings and panels. It also checks that
 * the bar it returns is the same object its component holds. Test parallelization is turned off
 * for the assembly, so these tests run one at a time.
 */
using System;
using System.Collections;
using SearchLibrary.Plugin;
using WebMediaSearchPlugin;
using WebSearchPlugin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LoadTests
{
    // Loads a plug-in as the host does: its assembly's global ThisPluginInterface, by reflection.
    internal static SearchPluginWrapper load(Type pluginClass, out PluginInterface pi)
    {
        // Any type from the plug-in's assembly will do as pluginClass; only its Assembly is used
        // to find ThisPluginInterface.
        pi = (PluginInterface)Activator.CreateInstance(pluginClass.Assembly.GetType("ThisPluginInterface"));
        return pi.getPlugin();
    }

    [Fact]
    public void MediaPluginLoadsWithItsPartsJoined()
    {
        PluginInterface pi;
        // typeof(WebResult) only selects the media plug-in's assembly.
        SearchPluginWrapper plugin = load(typeof(WebResult), out pi);
        Assert.Equal("Online Media Search", pi.getPluginName());
        SearchComponent component = plugin.getSearchComponent();
        Assert.IsType<WebMediaSearchComponent>(component);
        // The component and the wrapper must share one bar object, not two separate instances.
        Assert.Same(plugin.getSearchBar(), component.searchBar);
        Assert.IsType<WebMediaSearchBar>(plugin.getSearchBar());
        Assert.IsType<FileDetails>(plugin.getSearchDetails());
        Assert.IsType<DisplayRow>(plugin.getNewRow());
        Assert.Equal(7, component.getColumnHeaders().Count);
        // The order matters, since the host fills its grouping list from this order.
        Assert.Equal(new ArrayList { "None", "Site Domain", "Media Type", "Dimensions" }, component.getGroupings());
        Assert.Equal("Dimensions", component.groupingByStr);
        Assert.IsType<WebMediaSearchInfo>(pi.getInfoPanel());
        Assert.IsType<WebMediaSearchOptions>(pi.getOptionsPanel());
    }

    [Fact]
    public void WebPluginLoadsWithItsPartsJoined()
    {
        PluginInterface pi;
        SearchPluginWrapper plugin = load(typeof(WebSearchComponent), out pi);
        Assert.Equal("Web Search", pi.getPluginName());
        Assert.Equal("Search the Web", pi.getSystemTrayText());
        SearchComponent component = plugin.getSearchComponent();
        Assert.IsType<WebSearchComponent>(component);
        Assert.Same(plugin.getSearchBar(), component.searchBar);
        Assert.IsType<WebSearchBar>(plugin.getSearchBar());
        Assert.IsType<DisplayRow>(plugin.getNewRow());
        Assert.Equal(3, component.getColumnHeaders().Count);
        Assert.Equal(new ArrayList { "None" }, component.getGroupings());
        // The web plug-in offers neither panel, so a host has to handle null here.
        Assert.Null(pi.getInfoPanel());
        Assert.Null(pi.getOptionsPanel());
    }
}
