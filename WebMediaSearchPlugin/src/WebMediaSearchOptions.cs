/*
 * Shows the media plug-in's adult-content and thumbnail settings as a check box and three radio
 * buttons, stored in the registry key opened under ThisPluginInterface.pluginName. The Load
 * handler reads both values into the controls with loading set, so the CheckedChanged events this
 * raises do not write anything back. After that, each change rewrites both settings together.
 * Radio button i stands for stored level i + 1.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SearchLibrary.Common;
using SearchLibrary.Plugin;

namespace WebMediaSearchPlugin
{
    /// <summary>
    /// Options panel for the two settings WebMediaSearchComponent.reloadOptions reads: defaultAdult
    /// and thumbnailDownload (3 at once, 2 when the row is shown, 1 never).
    /// </summary>
    public class WebMediaSearchOptions : SearchOptions
    {
        private CheckBox checkAdult;
        private RadioButton[] thumbButtons;
        /// <summary>
        /// True only while the Load handler fills the controls; optionChanged writes nothing while
        /// it is set.
        /// </summary>
        private bool loading;

        public WebMediaSearchOptions()
        {
            checkAdult = new CheckBox();
            checkAdult.Text = "Filter out adult content";
            checkAdult.SetBounds(8, 8, 224, 20);
            checkAdult.CheckedChanged += new EventHandler(optionChanged);
            Controls.Add(checkAdult);

            Label thumbLabel = new Label();
            thumbLabel.Text = "Download thumbnails:";
            thumbLabel.SetBounds(8, 36, 224, 16);
            Controls.Add(thumbLabel);

            // Index 0 is never (1), index 1 when shown (2), index 2 at once (3).
            string[] thumbTexts = { "Never", "When the result is shown", "As soon as results arrive" };
            thumbButtons = new RadioButton[thumbTexts.Length];
            for (int i = 0; i < thumbTexts.Length; i++)
            {
                thumbButtons[i] = new RadioButton();
                thumbButtons[i].Text = thumbTexts[i];
                // The buttons are stacked 20 pixels apart below the label, at y 56, 76 and 96,
                // indented past the check box.
                thumbButtons[i].SetBounds(16, 56 + 20 * i, 216, 20);
                thumbButtons[i].CheckedChanged += new EventHandler(optionChanged);
                Controls.Add(thumbButtons[i]);
            }
            Size = new Size(240, 120);
            // The settings are read when the panel loads, not in the constructor.
            Load += new EventHandler(WebMediaSearchOptions_Load);
        }

        private void WebMediaSearchOptions_Load(object sender, EventArgs e)
        {
            RegistryAccess ra = new RegistryAccess();
            // If the key cannot be opened, the controls keep their defaults: unchecked, with no
            // radio button selected.
            if (ra.openRegistry(ThisPluginInterface.pluginName))
            {
                loading = true;
                object temp = ra.getSetting("defaultAdult");
                // A missing setting leaves the filter on; a stored value is read as a string and
                // parsed as a boolean.
                checkAdult.Checked = temp == null || Boolean.Parse((string)temp);
                temp = ra.getSetting("thumbnailDownload");
                // A missing or non-integer value falls back to 3. A stored level is taken to be 1
                // to 3, since it indexes the array as level - 1.
                int level = temp is int ? (int)temp : 3;
                thumbButtons[level - 1].Checked = true;
                loading = false;
                ra.closeRegistry();
            }
        }

        private void optionChanged(object sender, EventArgs e)
        {
            RegistryAccess ra = new RegistryAccess();
            // Also reached once per control set during loading, which the flag turns into no-ops.
            if (!loading && ra.openRegistry(ThisPluginInterface.pluginName))
            {
                ra.writeSetting("defaultAdult", checkAdult.Checked);
                // Writes the level of whichever button is checked, so "When the result is shown"
                // at index 1 stores 2. If none is checked at that moment, the old level stays.
                for (int i = 0; i < thumbButtons.Length; i++)
                {
                    if (thumbButtons[i].Checked)
                        ra.writeSetting("thumbnailDownload", i + 1);
                }
                ra.closeRegistry();
            }
        }
    }
}
