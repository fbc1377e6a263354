/*
 * Provides the search bar for web queries: a query text box, a collapsible options panel with
 * country, adult and similar-page choices, and a credit label. Each keystroke restarts a
 * one-second timer. When the timer fires, when an option is clicked, or when the country selection
 * changes, the bar aborts any running search thread and starts a new one. That thread copies the
 * control values into the shared search component on the UI thread, then runs the component's
 * search off it. On load the country list must be filled before the saved settings are applied,
 * because settings are matched against the code list by index.
 */
using System; 
using System.Drawing; 
using System.Windows.Forms;
using SearchLibrary.GUI;
using System.Collections;
using SearchLibrary.Plugin;
using System.Threading;

namespace WebSearchPlugin
{
    /// <summary>
    /// This is the GUI for the web search plugin.
    /// 
    /// The code for this is fairly simple, it pretty much does nothing other than send a string
    /// to the search component 1 second after the last keystroke.
    /// </summary>
    public class WebSearchBar : SearchLibrary.Plugin.SearchBar
    {
        // For dealing with the order of sources in the dropdown and the vars that classes refer to
        private ArrayList countryCodes;

        private bool dontFilter = false;

        // Stop parralel queries
        private Thread currentSearchThread;

        /// <summary>
        /// Shared with the plugin: the bar writes the country and filter options into it before
        /// each search and reads them back in loadSettings.
        /// </summary>
        private WebSearchComponent searchComponent;
        private SearchPluginWrapper thisPlugin;

        private System.Windows.Forms.Label queryLabel;
        private System.Windows.Forms.TextBox textQuery;
        /// <summary>
        /// Debounce timer. Its Elapsed handler runs on the UI thread because SynchronizingObject is
        /// set to this control.
        /// </summary>
        private System.Timers.Timer typingTimer;
        private System.Windows.Forms.Panel optionsPanel;
        private Button optionsPanelClose;
        private Label header_back;
        private System.Windows.Forms.ComboBox countryBox;
        private System.Windows.Forms.CheckBox checkAdult;
        private System.Windows.Forms.CheckBox checkSimilar;
        private Label countryLabel;
        private Label searchLabel;
        private Label yahoo;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Height of options panel when it is open
        /// </summary>
        private int openOptionsPanelHeight;

        /// <summary>
        /// Constructor called each time the GUI is loaded (because each search contains a GUI)
        /// </summary>
        public WebSearchBar(WebSearchPlugin thisPlug)
        {
            thisPlugin = thisPlug;
            // The cast throws InvalidCastException if the plugin's component is not a
            // WebSearchComponent.
            searchComponent = (WebSearchComponent) thisPlugin.getSearchComponent();
            InitializeComponent();

            // Read after InitializeComponent, so it holds the designer height of 128, which
            // optionsPanelClose_Click restores when the panel is reopened.
            openOptionsPanelHeight = optionsPanel.Height;
        }

        /// <summary>
        /// Dispose of GUI correctly
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            if(disposing)
            {
                // Abort a search thread that is still running before the child components are
                // disposed.
                if(currentSearchThread != null)
                    currentSearchThread.Abort();                

                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Default GUI code
        /// </summary>
        private void InitializeComponent()
        {
            this.queryLabel = new System.Windows.Forms.Label();
            this.textQuery = new System.Windows.Forms.TextBox();
            this.typingTimer = new System.Timers.Timer();
            this.yahoo = new System.Windows.Forms.Label();
            this.checkAdult = new System.Windows.Forms.CheckBox();
            this.optionsPanel = new System.Windows.Forms.Panel();
            this.countryLabel = new System.Windows.Forms.Label();
            this.searchLabel = new System.Windows.Forms.Label();
            this.countryBox = new System.Windows.Forms.ComboBox();
            this.checkSimilar = new System.Windows.Forms.CheckBox();
            this.optionsPanelClose = new System.Windows.Forms.Button();
            this.header_back = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.typingTimer)).BeginInit();
            this.optionsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // queryLabel
            // 
            this.queryLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.queryLabel.Location = new System.Drawing.Point(8, 8);
            this.queryLabel.Name = "queryLabel";
            this.queryLabel.Size = new System.Drawing.Size(168, 16);
            this.queryLabel.TabIndex = 11;
            this.queryLabel.Text = "Web Search Query:";
            // 
            // textQuery
            // 
            this.textQuery.Location = new System.Drawing.Point(8, 24);
            this.textQuery.Name = "textQuery";
            this.textQuery.Size = new System.Drawing.Size(168, 20);
            this.textQuery.TabIndex = 10;
            this.textQuery.TextChanged += new System.EventHandler(this.textQuery_TextChanged_1);
            // 
            // typingTimer
            // 
            this.typingTimer.Interval = 1000;
            this.typingTimer.SynchronizingObject = this;
            this.typingTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.typingTimer_Elapsed);
            // 
            // yahoo
            // 
            this.yahoo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.yahoo.Location = new System.Drawing.Point(8, 200);
            this.yahoo.Name = "yahoo";
            this.yahoo.Size = new System.Drawing.Size(168, 16);
            this.yahoo.TabIndex = 12;
            this.yahoo.Text = "powered by Yahoo! Search.";
            // 
            // checkAdult
            // 
            this.checkAdult.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkAdult.Location = new System.Drawing.Point(8, 104);
            this.checkAdult.Name = "checkAdult";
            this.checkAdult.Size = new System.Drawing.Size(168, 16);
            this.checkAdult.TabIndex = 13;
            this.checkAdult.Text = "Filter out adult content";
            this.checkAdult.MouseUp += new System.Windows.Forms.MouseEventHandler(this.checkAdult_MouseUp);
            // 
            // optionsPanel
            // 
            this.optionsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.optionsPanel.Controls.Add(this.countryLabel);
            this.optionsPanel.Controls.Add(this.searchLabel);
            this.optionsPanel.Controls.Add(this.countryBox);
            this.optionsPanel.Controls.Add(this.checkSimilar);
            this.optionsPanel.Controls.Add(this.optionsPanelClose);
            this.optionsPanel.Controls.Add(this.header_back);
            this.optionsPanel.Controls.Add(this.checkAdult);
            this.optionsPanel.Location = new System.Drawing.Point(8, 56);
            this.optionsPanel.Name = "optionsPanel";
            this.optionsPanel.Size = new System.Drawing.Size(168, 128);
            this.optionsPanel.TabIndex = 14;
            this.optionsPanel.Resize += new System.EventHandler(this.optionsPanel_Resize);
            // 
            // countryLabel
            // 
            this.countryLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.countryLabel.Location = new System.Drawing.Point(8, 56);
            this.countryLabel.Name = "countryLabel";
            this.countryLabel.Size = new System.Drawing.Size(168, 16);
            this.countryLabel.TabIndex = 17;
            this.countryLabel.Text = "Country to search in:";
            // 
            // searchLabel
            // 
            this.searchLabel.BackColor = System.Drawing.Color.RoyalBlue;
            this.searchLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.searchLabel.ForeColor = System.Drawing.Color.White;
            this.searchLabel.Location = new System.Drawing.Point(3, 4);
            this.searchLabel.Name = "searchLabel";
            this.searchLabel.Size = new System.Drawing.Size(136, 16);
            this.searchLabel.TabIndex = 16;
            this.searchLabel.Text = "Search Options";
            // 
            // countryBox
            // 
            this.countryBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.countryBox.Location = new System.Drawing.Point(8, 72);
            this.countryBox.Name = "countryBox";
            this.countryBox.Size = new System.Drawing.Size(152, 21);
            this.countryBox.TabIndex = 15;
            this.countryBox.SelectedIndexChanged += new System.EventHandler(this.countryBox_SelectedIndexChanged);
            // 
            // checkSimilar
            // 
            this.checkSimilar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkSimilar.Location = new System.Drawing.Point(8, 32);
            this.checkSimilar.Name = "checkSimilar";
            this.checkSimilar.Size = new System.Drawing.Size(208, 16);
            this.checkSimilar.TabIndex = 14;
            this.checkSimilar.Text = "Exclude very similar pages";
            this.checkSimilar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.checkSimilar_MouseUp);
            // 
            // optionsPanelClose
            // 
            this.optionsPanelClose.BackColor = System.Drawing.Color.RoyalBlue;
            this.optionsPanelClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.optionsPanelClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optionsPanelClose.ForeColor = System.Drawing.Color.White;
            this.optionsPanelClose.Location = new System.Drawing.Point(147, 3);
            this.optionsPanelClose.Name = "optionsPanelClose";
            this.optionsPanelClose.Size = new System.Drawing.Size(16, 16);
            this.optionsPanelClose.TabIndex = 6;
            this.optionsPanelClose.Tag = "open";
            this.optionsPanelClose.Text = "X";
            this.optionsPanelClose.Click += new System.EventHandler(this.optionsPanelClose_Click);
            // 
            // header_back
            // 
            this.header_back.BackColor = System.Drawing.Color.RoyalBlue;
            this.header_back.Location = new System.Drawing.Point(0, 0);
            this.header_back.Name = "header_back";
            this.header_back.Size = new System.Drawing.Size(176, 24);
            this.header_back.TabIndex = 7;
            // 
            // WebSearchBar
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.optionsPanel);
            this.Controls.Add(this.yahoo);
            this.Controls.Add(this.queryLabel);
            this.Controls.Add(this.textQuery);
            this.Name = "WebSearchBar";
            this.Size = new System.Drawing.Size(184, 368);
            this.Resize += new System.EventHandler(this.WebSearchBar_Resize);
            this.Load += new System.EventHandler(this.WebSearchBar_Load);
            ((System.ComponentModel.ISupportInitialize)(this.typingTimer)).EndInit();
            this.optionsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// When the GUI is closing or something is searched, it stops searching
        /// </summary>
        public override void closingNow()
        {
            if(currentSearchThread != null)
                currentSearchThread.Abort();
        }

        /// <summary>
        /// Called after 1 second after a keystroke is entered so search won't occur until they finish typing
        /// </summary>
        private void typingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping the timer makes this run once per pause in typing. When an option handler
            // calls this directly, it also cancels a pending keystroke search, which this search
            // then covers.
            typingTimer.Enabled = false;
            typingTimer.Stop();

            if(searchComponent != null)
            {
                thisPlugin.invokeSearchStartedHandler();

                // If already searching, then stop the last search
                if(currentSearchThread != null)
                    currentSearchThread.Abort();

                // Perform the new search
                currentSearchThread = new Thread(new ThreadStart (performSearch));
                // Only the latest thread is kept, and performSearch reads the controls when it
                // runs, so the newest text and options are the ones used.
                currentSearchThread.Start();
            }
        }

        public void performSearch()
        {
            // Invoke blocks until the delegate has run on the UI thread, so query is set before
            // the component is called below.
            string query = null;
            // Runs on the search thread, so the controls are read on the UI thread.
            Invoke(new MethodInvoker(delegate
            {
                query = textQuery.Text;
                // With an empty query the options are left unchanged, but the component is still
                // called with the empty string, which clears the results.
                if((query != null) && (!query.Equals(""))) 
                {
                    // assign all vars
                    searchComponent.cntCode = (string) countryCodes[countryBox.SelectedIndex];
                    searchComponent.excludeAdult = checkAdult.Checked;
                    searchComponent.excludeSimilar = checkSimilar.Checked;
                }
            }));
            // Runs on this background thread; the component fetches, sorts and groups results and
            // raises its finished and changed handlers from here.
            searchComponent.performSearch(query);
        }

        private void textQuery_TextChanged_1(object sender, System.EventArgs e)
        {
            // start the timer so search doesn't procede until after user stops typing
            typingTimer.Enabled = true;
            // Stop then Start restarts the one-second interval, so typing "abc" with half-second
            // gaps gives one search, one second after the "c".
            typingTimer.Stop();
            typingTimer.Start();
        }

        #region Resizing

        private void WebSearchBar_Resize(object sender, System.EventArgs e)
        {
            // resize the query box and options panels to appropriate width
            int leftPos = textQuery.Location.X;
            // Leaves a margin equal to the box's left offset on both sides: with X = 8 and Width =
            // 184, the box and the options panel become 168 wide.
            int newWidth = Width - (2*leftPos);
            textQuery.Width = newWidth;
            optionsPanel.Width = newWidth;
            // The header strip spans the full bar width rather than the inset width.
            header_back.Width = Width;
        }
        #endregion

        #region Settings
        /// <summary>
        /// Load the search settings from the search component into the interface
        /// </summary>
        public void loadSettings()
        {
            if(searchComponent != null)
            {
                // Find out what country that we're searching in. If it is not in the list
                // then select all countries
                string cnt = searchComponent.cntCode;
                // A later match overrides an earlier one; if nothing matches, 0 is kept.
                int index = 0;
                for(int i=0;i<countryCodes.Count;i++)
                    if(cnt.Equals(countryCodes[i]))
                        index = i;

                // Load the query options into the interface
                countryBox.SelectedIndex = index;
                // Setting Checked from code raises no MouseUp, so these lines start no search. The
                // country assignment above can start one through SelectedIndexChanged when the
                // index changes.
                checkAdult.Checked = searchComponent.excludeAdult;
                checkSimilar.Checked = searchComponent.excludeSimilar;
            }
        }
        #endregion

        #region Options
        private void WebSearchBar_Load(object sender, System.EventArgs e)
        {
            // Order matters: loadSettings indexes into countryCodes and the combo box, which
            // loadCountries fills.
            loadCountries();
            loadSettings();
        }

        /// <summary>
        /// Load the country codes and display names into the dropdown + store the names separately
        /// </summary>
        private void loadCountries()
        {
            // countryCodes runs parallel to the combo items: the code at index i belongs to the
            // item at index i, and performSearch reads it by SelectedIndex.
            countryCodes = new ArrayList();

            countryBox.Items.Add("All Countries");
            // The empty code means no country filter; the component adds a country parameter only
            // for non-empty codes.
            countryCodes.Add("");
            countryBox.Items.Add("Argentina");
            countryCodes.Add("ar");
            countryBox.Items.Add("Australia");
            countryCodes.Add("au");
            countryBox.Items.Add("Austria");
            countryCodes.Add("at");
            countryBox.Items.Add("Belgium");
            countryCodes.Add("be");
            countryBox.Items.Add("Brazil");
            countryCodes.Add("br");
            countryBox.Items.Add("Canada");
            countryCodes.Add("ca");
            countryBox.Items.Add("China");
            countryCodes.Add("cn");
            countryBox.Items.Add("Czechoslovakia");
            countryCodes.Add("cz");
            countryBox.Items.Add("Denmark");
            countryCodes.Add("dk");
            countryBox.Items.Add("Finland");
            countryCodes.Add("fi");
            countryBox.Items.Add("France");
            countryCodes.Add("fr");
            countryBox.Items.Add("Germany");
            countryCodes.Add("de");
            countryBox.Items.Add("Italy");
            countryCodes.Add("it");
            countryBox.Items.Add("Japan");
            countryCodes.Add("jp");
            countryBox.Items.Add("Korea");
            countryCodes.Add("kr");
            countryBox.Items.Add("Netherlands");
            countryCodes.Add("nl");
            countryBox.Items.Add("Norway");
            countryCodes.Add("no");
            countryBox.Items.Add("Poland");
            countryCodes.Add("pl");
            countryBox.Items.Add("Russia");
            countryCodes.Add("ru");
            countryBox.Items.Add("Spain");
            countryCodes.Add("es");
            countryBox.Items.Add("Sweden");
            countryCodes.Add("se");
            countryBox.Items.Add("Switzerland");
            countryCodes.Add("ch");
            countryBox.Items.Add("Taiwan");
            countryCodes.Add("tw");
            countryBox.Items.Add("United Kingdom");
            countryCodes.Add("uk");
            countryBox.Items.Add("United States");
            countryCodes.Add("us");
        }

        /// <summary>
        /// Toggle the options panel
        /// </summary>
        private void optionsPanelClose_Click(object sender, System.EventArgs e)
        {
            // Tag holds the panel state, "open" or "closed"; any other string is handled as open,
            // so a click closes the panel.
            if(optionsPanelClose.Tag is string)
            {
                string tagS = (string) optionsPanelClose.Tag;
                if(tagS.Equals("closed"))
                {
                    optionsPanel.Height = openOptionsPanelHeight;
                    optionsPanelClose.Tag = "open";
                    optionsPanelClose.Text = "X";
                }
                else
                {
                    // The collapsed height equals the header strip (24), so only the title bar and
                    // toggle button stay visible.
                    optionsPanel.Height = header_back.Height;
                    optionsPanelClose.Tag = "closed";
                    // The credit label is then placed 20 pixels under the panel: 56 + 24 + 20 =
                    // 100 when closed, and 56 + 128 + 20 = 204 when open.
                    optionsPanelClose.Text = "^";
                }
            }

            // Move label to right position
            yahoo.Top = optionsPanel.Top + optionsPanel.Height + 20;	
        }

        /// <summary>
        /// Adjust the size of various controls for when the options pane is sized
        /// </summary>
        private void optionsPanel_Resize(object sender, System.EventArgs e)
        {
            int myleftPos = searchLabel.Left;
            // Right-aligns the close button with the same margin as the title's left offset: panel
            // width 168, button width 16 and offset 3 give Left 149 and a title width of 146.
            optionsPanelClose.Left = optionsPanel.Width - optionsPanelClose.Width - myleftPos;
            searchLabel.Width = optionsPanelClose.Left - myleftPos; 
        }

        /// <summary>
        /// Rerun the search when an option changes
        /// </summary>
        private void checkSimilar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Calls the elapsed handler directly, so the search runs at once with the new option
            // and skips the typing delay.
            typingTimer_Elapsed(null, null);
        }

        private void checkAdult_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            typingTimer_Elapsed(null, null);
        }

        private void countryBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            typingTimer_Elapsed(null, null);
        }

        private void countryBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Also fires when loadSettings sets SelectedIndex, which starts a search during load.
            typingTimer_Elapsed(null, null);
        }
        #endregion
    }
}
