using SearchLibrary.GUI;
using SearchLibrary.Plugin;
using WebMediaSearchPlugin;

namespace WebSearchPlugin
{
    /// <summary>
    /// The plugin instance the host drives: its search component, search bar, details panel and rows.
    /// </summary>
    public class WebSearchPlugin : SearchPluginWrapper
    {
        public WebSearchPlugin(string inName)
        {
            pluginName = inName;
            // The component comes first, since the search bar reads it in its constructor.
            searchComponent = new WebSearchComponent(this);
            searchBar = new WebSearchBar(this);
            searchComponent.setSearchBar(searchBar);
            searchDetails = new FileDetails();
        }

        public override Row getNewRow()
        {
            return new DisplayRow();
        }
    }
}
