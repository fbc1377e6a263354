/*
 * The entry point the host finds in this assembly: it names the plug-in "Web Search", builds a
 * WebSearchPlugin under that name on each getPlugin call, and keeps the directory the host passes
 * in.
 */
using System;
using SearchLibrary.Plugin;

public class ThisPluginInterface : PluginInterface, IComparable
{
    public static String pluginName = "Web Search";
    public static string pluginTitle = "Web Search";
    public static string pluginSystemTrayText = "Search the Web";
    /// <summary>
    /// Stays null until setDirectory is called.
    /// </summary>
    private string directory;

    public override SearchPluginWrapper getPlugin()
    {
        // Each call returns a new plug-in instance.
        return new WebSearchPlugin.WebSearchPlugin(pluginName);
    }

    /// <summary>
    /// This plugin has no info or options panel.
    /// </summary>
    public override SearchInfo getInfoPanel()
    {
        return null;
    }

    public override SearchOptions getOptionsPanel()
    {
        return null;
    }

    public override string getPluginName()
    {
        return pluginName;
    }

    public override string getPluginTitle()
    {
        return pluginTitle;
    }

    public override string getDirectory()
    {
        return directory;
    }

    public override void setDirectory(string inDir)
    {
        directory = inDir;
    }

    public override string askUserToRegister()
    {
        return null; //This plugin is not registerable
    }

    public override string getSystemTrayText()
    {
        return pluginSystemTrayText;
    }
}
