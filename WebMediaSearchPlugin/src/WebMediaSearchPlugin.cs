using SearchLibrary.GUI;
using SearchLibrary.Plugin;

namespace WebMediaSearchPlugin
{
    /// <summary>
    /// The plugin instance the host drives: its search component, search bar, details panel and rows.
    /// </summary>
    public class WebMediaSearchPlugin : SearchPluginWrapper
    {
        public WebMediaSearchPlugin(string inName)
        {
            pluginName = inName;
            // The component comes first, since the search bar reads it in its constructor.
            searchComponent = new WebMediaSearchComponent(this);
            searchBar = new WebMediaSearchBar(this);
            searchComponent.setSearchBar(searchBar);
            searchDetails = new FileDetails();
        }

        public override Row getNewRow()
        {
            return new DisplayRow();
        }
    }
}
