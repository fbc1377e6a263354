/*
 * Entry point the plugin host calls: each getter for the plugin, info panel or options panel
 * builds a new object, while name, title and tray text come from static fields.
 */
using System;
using SearchLibrary.Plugin;
using WebMediaSearchPlugin;

public class ThisPluginInterface : PluginInterface, IComparable
{
    public static double version = 1.01;
    public static string updateURL = "http://updates.example/library/OMS/OMSPlugin.xml";
    public static String pluginName = "Online Media Search";
    public static string pluginTitle = "Online Media Search";
    public static string pluginSystemTrayText = "Search for Media Online";
    /// <summary>
    /// Stored by setDirectory, so getDirectory returns null until the host sets it.
    /// </summary>
    private string directory;

    public ThisPluginInterface()
    {
    }

    public override SearchPluginWrapper getPlugin()
    {
        // The wrapper is named with pluginName, so changing that static field renames later
        // instances.
        return new WebMediaSearchPlugin.WebMediaSearchPlugin(pluginName);
    }

    public override SearchInfo getInfoPanel()
    {
        return new WebMediaSearchInfo();
    }

    public override SearchOptions getOptionsPanel()
    {
        return new WebMediaSearchOptions();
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
