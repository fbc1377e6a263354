/*
 * Checks how the media and web search plug-ins keep their options in stored settings through
 * RegistryAccess. On load, missing defaults are written; reloadOptions reads stored values back;
 * the options panel and search bar write what the components later read; and panel open or closed
 * states are saved when the bar closes. The setting and write helpers open the plug-in's key, act
 * once and close it again, so each read sees the latest write. Dispose clears all settings after
 * every test, so values written here never reach other tests.
 */
using System;
using System.Windows.Forms;
using SearchLibrary.Common;
using SearchLibrary.Plugin;
using WebMediaSearchPlugin;
using WebSearchPlugin;
using Xunit;

public class SettingsTests : IDisposable
{
    public void Dispose()
    {
        MediaRuleTests.clearAllSettings();
    }

    private const string media = "Online Media Search";

    private static SearchPluginWrapper loadMedia()
    {
        PluginInterface pi;
        return LoadTests.load(typeof(WebResult), out pi);
    }

    private static object setting(string pluginName, string key)
    {
        RegistryAccess ra = new RegistryAccess();
        ra.openRegistry(pluginName);
        object value = ra.getSetting(key);
        ra.closeRegistry();
        return value;
    }

    private static void write(string pluginName, string key, object value)
    {
        RegistryAccess ra = new RegistryAccess();
        ra.openRegistry(pluginName);
        ra.writeSetting(key, value);
        ra.closeRegistry();
    }

    private static Form show(Control control)
    {
        Form form = new Form();
        form.Controls.Add(control);
        form.Show();
        // Lets the messages queued by showing the form run before the control is inspected.
        Application.DoEvents();
        return form;
    }

    [Fact]
    public void ReloadOptionsWritesMissingDefaultsAndReadsStoredOnes()
    {
        MediaRuleTests.clearSettings(media);
        WebMediaSearchComponent c = (WebMediaSearchComponent)loadMedia().getSearchComponent();
        // A first load from cleared settings gives excludeAdult true and thumbnail level 3, and
        // writes both back as defaults.
        Assert.True(c.excludeAdult);
        Assert.Equal(3, c.thumbsLevel);
        // defaultAdult comes back as the string True, while thumbnailDownload stays an integer.
        Assert.Equal("True", setting(media, "defaultAdult"));
        Assert.Equal(3, setting(media, "thumbnailDownload"));

        // A bool false is stored here, in place of the string form, and reloadOptions still reads
        // it as false.
        write(media, "defaultAdult", false);
        write(media, "thumbnailDownload", 1);
        c.reloadOptions();
        Assert.False(c.excludeAdult);
        Assert.Equal(1, c.thumbsLevel);
    }

    [Fact]
    public void OptionsPanelWritesWhatReloadOptionsReads()
    {
        MediaRuleTests.clearSettings(media);
        PluginInterface pi;
        WebMediaSearchComponent c = (WebMediaSearchComponent)LoadTests.load(typeof(WebResult), out pi).getSearchComponent();
        SearchOptions options = pi.getOptionsPanel();
        Form form = show(options);
        // Controls sit at fixed indexes: 0 is the adult box, and radio buttons 3 and 4 choose
        // thumbnail levels two and three.
        CheckBox adult = (CheckBox)options.Controls[0];
        Assert.True(adult.Checked);
        Assert.True(((RadioButton)options.Controls[4]).Checked);
        adult.Checked = false;
        ((RadioButton)options.Controls[3]).Checked = true;
        // By the time reloadOptions runs after the form closes, the panel's new values are in the
        // store.
        form.Close();
        c.reloadOptions();
        Assert.False(c.excludeAdult);
        Assert.Equal(2, c.thumbsLevel);
    }

    [Fact]
    public void PanelStatesAreSavedOnCloseAndRestoredOnLoad()
    {
        MediaRuleTests.clearSettings(media);
        SearchBar bar = loadMedia().getSearchBar();
        Form form = show(bar);
        Button mediaClose = (Button)bar.Controls.Find("mediaTypeClose", true)[0];
        Button optionsClose = (Button)bar.Controls.Find("optionsPanelClose", true)[0];
        // Clicking a close button collapses its panel and tags the button closed.
        mediaClose.PerformClick();
        optionsClose.PerformClick();
        Assert.Equal("closed", mediaClose.Tag);
        // closingNow stores each panel's state. The dimensions panel, never clicked, is saved as
        // open.
        bar.closingNow();
        form.Close();
        Assert.Equal("closed", setting(media, "mediaOpen"));
        Assert.Equal("open", setting(media, "dimensionsOpen"));

        bar = loadMedia().getSearchBar();
        form = show(bar);
        mediaClose = (Button)bar.Controls.Find("mediaTypeClose", true)[0];
        Assert.Equal("closed", mediaClose.Tag);
        // A panel restored as closed shows the ^ caption and shrinks to its header's height.
        Assert.Equal("^", mediaClose.Text);
        Assert.Equal(mediaClose.Parent.Controls.Find("header_back_media_type", false)[0].Height, mediaClose.Parent.Height);
        Assert.Equal("closed", bar.Controls.Find("optionsPanelClose", true)[0].Tag);
        Assert.Equal("open", bar.Controls.Find("dimensionTypeClose", true)[0].Tag);
        form.Close();
    }

    [Fact]
    public void WebSearchTakesItsDefaultsFromTheRegistry()
    {
        const string web = "Web Search";
        MediaRuleTests.clearSettings(web);
        PluginInterface pi;
        WebSearchComponent c = (WebSearchComponent)LoadTests.load(typeof(WebSearchComponent), out pi).getSearchComponent();
        // Cleared settings give an empty country code and exclude similar pages.
        Assert.Equal("", c.cntCode);
        Assert.True(c.excludeSimilar);
        Assert.Equal("True", setting(web, "defaultSimilar"));

        // These are written before a second plug-in loads, whose bar then shows them: uk as United
        // Kingdom in countryBox, and both boxes unchecked.
        write(web, "defaultCountry", "uk");
        write(web, "defaultSimilar", false);
        write(web, "defaultAdult", false);
        SearchBar bar = LoadTests.load(typeof(WebSearchComponent), out pi).getSearchBar();
        Form form = show(bar);
        Assert.Equal("United Kingdom", ((ComboBox)bar.Controls.Find("countryBox", true)[0]).SelectedItem);
        Assert.False(((CheckBox)bar.Controls.Find("checkSimilar", true)[0]).Checked);
        Assert.False(((CheckBox)bar.Controls.Find("checkAdult", true)[0]).Checked);
        bar.closingNow();
        form.Close();
    }
}
