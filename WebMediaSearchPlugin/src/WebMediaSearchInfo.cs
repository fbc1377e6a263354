using System.Drawing;
using System.Windows.Forms;
using SearchLibrary.Plugin;

namespace WebMediaSearchPlugin
{
    /// <summary>
    /// Info panel: the plugin's title and version, and the service behind it.
    /// </summary>
    public class WebMediaSearchInfo : SearchInfo
    {
        private Label infoLabel;

        public WebMediaSearchInfo()
        {
            infoLabel = new Label();
            infoLabel.Dock = DockStyle.Fill;
            infoLabel.Font = new Font("Tahoma", 8.25F);
            infoLabel.Text = ThisPluginInterface.pluginTitle + "\nVersion " + ThisPluginInterface.version +
                "\n\npowered by Yahoo! Search.";
            Controls.Add(infoLabel);
            Size = new Size(240, 80);
        }
    }
}
