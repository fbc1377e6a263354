/*
 * Implements a Windows Forms search bar for an online media search plugin: a query box, an
 * adult-content option and three collapsible filter panels (media type, dimension, domain) stacked
 * one under another. Typing restarts a one-second timer; when it fires, the search runs on a
 * worker thread against the plugin's search component. Filter choices are pushed into that
 * component, which refilters and resorts the results, and the chooser counts are then refreshed. A
 * shared dontFilter flag, set by haltFiltering and cleared by resumeFiltering, stops filtering
 * while filter lists are being rebuilt in bulk. Whether each panel is open or closed lives in its
 * close button's Tag and is saved to and restored from the registry.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SearchLibrary.Common;
using SearchLibrary;
using SearchLibrary.GUI;
using SearchLibrary.Plugin;
using System.Threading;

namespace WebMediaSearchPlugin{
    /// <summary>
    /// Search bar for the online media search plugin.
    /// </summary>
    public class WebMediaSearchBar : SearchLibrary.Plugin.SearchBar{
        private ArrayList countryCodes;
        /// <summary>
        /// Full height of the options panel as laid out by the designer, recorded in the
        /// constructor so it can be restored when the panel is reopened after collapsing to its
        /// header.
        /// </summary>
        private int openOptionsPanelHeight = 0;

        private WebMediaSearchComponent searchComponent;
        private SearchPluginWrapper thisPlugin;

        /// <summary>
        /// The worker thread of the latest search; a new search aborts it before starting another,
        /// and Dispose aborts it too.
        /// </summary>
        private Thread currentSearchThread;
        private System.Windows.Forms.Label queryLabel;
        private System.Windows.Forms.TextBox textQuery;
        /// <summary>
        /// Debounce timer: each text change restarts its 1000 ms countdown, so a search starts one
        /// second after the last keystroke. Its SynchronizingObject is this control, so Elapsed
        /// runs on the UI thread.
        /// </summary>
        private System.Timers.Timer typingTimer;
        private System.Windows.Forms.Panel optionsPanel;
        private System.Windows.Forms.Button optionsPanelClose;
        private System.Windows.Forms.Label header_back;
        private System.Windows.Forms.CheckBox checkAdult;
        private System.Windows.Forms.Label searchLabel;
        private System.Windows.Forms.Label yahoo;
        private System.Windows.Forms.Panel domainTypePanel;
        private SearchLibrary.GUI.FilterChooser domainTypeChooser;
        private System.Windows.Forms.Button domainTypeClose;
        private System.Windows.Forms.CheckBox domainTypeCheckBox;
        private System.Windows.Forms.Label header_back_domain;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel mediaTypePanel;
        private SearchLibrary.GUI.FilterChooser mediaTypeChooser;
        private System.Windows.Forms.Button mediaTypeClose;
        private System.Windows.Forms.CheckBox mediaTypeCheckBox;
        private System.Windows.Forms.Label header_back_media_type;
        private System.Windows.Forms.Panel dimensionTypePanel;
        private SearchLibrary.GUI.FilterChooser dimensionTypeChooser;
        private System.Windows.Forms.Button dimensionTypeClose;
        private System.Windows.Forms.CheckBox dimensionTypeCheckBox;
        private System.Windows.Forms.Label header_back_dimension_type;
        /// <summary>
        /// Posted to the UI thread by call_threaded_updateAndArrangeFilters; stays null until
        /// performSearch first runs.
        /// </summary>
        private UpdateAndArrangeFiltersHandler updateAndArrangeFiltersHandler;
        /// <summary>
        /// While true, filterResults does nothing; lets filter lists and checkboxes be changed in
        /// bulk without refiltering on each change.
        /// </summary>
        private bool dontFilter = false;

        public delegate void UpdateAndArrangeFiltersHandler();
        
        public WebMediaSearchBar(WebMediaSearchPlugin thisPlug){
            thisPlugin = thisPlug;
            searchComponent = (WebMediaSearchComponent)thisPlugin.getSearchComponent();
            InitializeComponent();
            // Read before doInit and loadSettings can collapse the panel, so it holds the open
            // height (56 with the designer layout).
            openOptionsPanelHeight = optionsPanel.Height;
            doInit();
        }
       

        private void doInit(){
            // Each *TypesChanged call below would otherwise filter results while the choosers are
            // still being filled.
            haltFiltering();
            
            //-----  Filter Management -----

            //Media Type Filter
            mediaTypeChooser.setStateChangeHandler(new FilterChooser.StateChangeHandler(mediaTypesChanged));
            mediaTypeChooser.setFilterTypes(searchComponent.mediaTypes);
            // Syncs the "Include All" checkbox with the initial allowed flags; filtering is
            // skipped because of haltFiltering.
            mediaTypesChanged();
            // Tag holds "open" or "closed" and is the panel's state; arrangeFilters, the click
            // handlers and closingNow all read it.
            mediaTypeClose.Tag = "open";
            mediaTypePanel.Height = header_back_media_type.Height + mediaTypeChooser.Height;
            
            //Dimension Filter
            dimensionTypeChooser.setStateChangeHandler(new FilterChooser.StateChangeHandler(dimensionTypesChanged));
            dimensionTypeChooser.setFilterTypes(searchComponent.dimensionTypes);
            dimensionTypesChanged();
            dimensionTypeClose.Tag = "open";
            dimensionTypePanel.Height = header_back_dimension_type.Height + dimensionTypeChooser.Height;

            //Domain Filter
            domainTypeChooser.setStateChangeHandler(new FilterChooser.StateChangeHandler(domainTypesChanged));
            domainTypeChooser.setFilterTypes(searchComponent.domainTypes);
            domainTypesChanged();
            domainTypeClose.Tag = "open";
            domainTypeClose.Text = "X";

            // The domain panel's height is not set above; arrangeFilters sets it because its Tag
            // is "open".
            arrangeFilters();

            // Clears the flag without filtering, since no search has produced results yet.
            resumeFiltering(false,false);
        }

        protected override void Dispose( bool disposing ){
            if( disposing ){
                if(currentSearchThread!=null){
                    currentSearchThread.Abort();
                }
                if(components != null){
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent(){
            this.queryLabel = new System.Windows.Forms.Label();
            this.textQuery = new System.Windows.Forms.TextBox();
            this.typingTimer = new System.Timers.Timer();
            this.yahoo = new System.Windows.Forms.Label();
            this.checkAdult = new System.Windows.Forms.CheckBox();
            this.optionsPanel = new System.Windows.Forms.Panel();
            this.searchLabel = new System.Windows.Forms.Label();
            this.optionsPanelClose = new System.Windows.Forms.Button();
            this.header_back = new System.Windows.Forms.Label();
            this.domainTypePanel = new System.Windows.Forms.Panel();
            this.domainTypeChooser = new SearchLibrary.GUI.FilterChooser();
            this.domainTypeClose = new System.Windows.Forms.Button();
            this.domainTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.header_back_domain = new System.Windows.Forms.Label();
            this.mediaTypePanel = new System.Windows.Forms.Panel();
            this.mediaTypeChooser = new SearchLibrary.GUI.FilterChooser();
            this.mediaTypeClose = new System.Windows.Forms.Button();
            this.mediaTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.header_back_media_type = new System.Windows.Forms.Label();
            this.dimensionTypePanel = new System.Windows.Forms.Panel();
            this.dimensionTypeChooser = new SearchLibrary.GUI.FilterChooser();
            this.dimensionTypeClose = new System.Windows.Forms.Button();
            this.dimensionTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.header_back_dimension_type = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.typingTimer)).BeginInit();
            this.optionsPanel.SuspendLayout();
            this.domainTypePanel.SuspendLayout();
            this.mediaTypePanel.SuspendLayout();
            this.dimensionTypePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // queryLabel
            // 
            this.queryLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.queryLabel.Location = new System.Drawing.Point(8, 8);
            this.queryLabel.Name = "queryLabel";
            this.queryLabel.Size = new System.Drawing.Size(168, 16);
            this.queryLabel.TabIndex = 11;
            this.queryLabel.Text = "Online Media Search Query:";
            // 
            // textQuery
            // 
            this.textQuery.Location = new System.Drawing.Point(8, 24);
            this.textQuery.Name = "textQuery";
            this.textQuery.Size = new System.Drawing.Size(168, 20);
            this.textQuery.TabIndex = 10;
            this.textQuery.Text = "";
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
            this.yahoo.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.yahoo.Location = new System.Drawing.Point(8, 456);
            this.yahoo.Name = "yahoo";
            this.yahoo.Size = new System.Drawing.Size(168, 16);
            this.yahoo.TabIndex = 12;
            this.yahoo.Text = "powered by Yahoo! Search.";
            // 
            // checkAdult
            // 
            this.checkAdult.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.checkAdult.Location = new System.Drawing.Point(8, 32);
            this.checkAdult.Name = "checkAdult";
            this.checkAdult.Size = new System.Drawing.Size(160, 16);
            this.checkAdult.TabIndex = 13;
            this.checkAdult.Text = "Filter out adult content";
            this.checkAdult.MouseUp += new System.Windows.Forms.MouseEventHandler(this.checkAdult_MouseUp);
            // 
            // optionsPanel
            // 
            this.optionsPanel.BackColor = System.Drawing.SystemColors.Control;
            this.optionsPanel.Controls.Add(this.searchLabel);
            this.optionsPanel.Controls.Add(this.optionsPanelClose);
            this.optionsPanel.Controls.Add(this.header_back);
            this.optionsPanel.Controls.Add(this.checkAdult);
            this.optionsPanel.Location = new System.Drawing.Point(8, 56);
            this.optionsPanel.Name = "optionsPanel";
            this.optionsPanel.Size = new System.Drawing.Size(176, 56);
            this.optionsPanel.TabIndex = 14;
            this.optionsPanel.Resize += new System.EventHandler(this.optionsPanel_Resize);
            // 
            // searchLabel
            // 
            this.searchLabel.BackColor = System.Drawing.Color.RoyalBlue;
            this.searchLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.searchLabel.ForeColor = System.Drawing.Color.White;
            this.searchLabel.Location = new System.Drawing.Point(3, 4);
            this.searchLabel.Name = "searchLabel";
            this.searchLabel.Size = new System.Drawing.Size(136, 16);
            this.searchLabel.TabIndex = 16;
            this.searchLabel.Text = "Search Options";
            // 
            // optionsPanelClose
            // 
            this.optionsPanelClose.BackColor = System.Drawing.Color.RoyalBlue;
            this.optionsPanelClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.optionsPanelClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            // domainTypePanel
            // 
            this.domainTypePanel.BackColor = System.Drawing.SystemColors.Control;
            this.domainTypePanel.Controls.Add(this.domainTypeChooser);
            this.domainTypePanel.Controls.Add(this.domainTypeClose);
            this.domainTypePanel.Controls.Add(this.domainTypeCheckBox);
            this.domainTypePanel.Controls.Add(this.header_back_domain);
            this.domainTypePanel.Location = new System.Drawing.Point(8, 328);
            this.domainTypePanel.Name = "domainTypePanel";
            this.domainTypePanel.Size = new System.Drawing.Size(168, 96);
            this.domainTypePanel.TabIndex = 15;
            this.domainTypePanel.Resize += new System.EventHandler(this.domainTypePanel_Resize);
            // 
            // domainTypeChooser
            // 
            this.domainTypeChooser.Location = new System.Drawing.Point(0, 24);
            this.domainTypeChooser.Name = "domainTypeChooser";
            this.domainTypeChooser.Size = new System.Drawing.Size(120, 48);
            this.domainTypeChooser.TabIndex = 8;
            // 
            // domainTypeClose
            // 
            this.domainTypeClose.BackColor = System.Drawing.Color.RoyalBlue;
            this.domainTypeClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.domainTypeClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.domainTypeClose.ForeColor = System.Drawing.Color.White;
            this.domainTypeClose.Location = new System.Drawing.Point(147, 3);
            this.domainTypeClose.Name = "domainTypeClose";
            this.domainTypeClose.Size = new System.Drawing.Size(16, 16);
            this.domainTypeClose.TabIndex = 6;
            this.domainTypeClose.Tag = "open";
            this.domainTypeClose.Text = "X";
            this.domainTypeClose.Click += new System.EventHandler(this.domainTypeClose_Click);
            // 
            // domainTypeCheckBox
            // 
            this.domainTypeCheckBox.BackColor = System.Drawing.Color.RoyalBlue;
            this.domainTypeCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.domainTypeCheckBox.ForeColor = System.Drawing.Color.White;
            this.domainTypeCheckBox.Location = new System.Drawing.Point(8, 0);
            this.domainTypeCheckBox.Name = "domainTypeCheckBox";
            this.domainTypeCheckBox.Size = new System.Drawing.Size(144, 24);
            this.domainTypeCheckBox.TabIndex = 5;
            this.domainTypeCheckBox.Text = "Include All Domains";
            this.domainTypeCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.domainTypeCheckBox.CheckStateChanged += new System.EventHandler(this.domainTypeCheckBox_CheckStateChanged);
            this.domainTypeCheckBox.CheckedChanged += new System.EventHandler(this.domainTypeCheckBox_CheckedChanged);
            // 
            // header_back_domain
            // 
            this.header_back_domain.BackColor = System.Drawing.Color.RoyalBlue;
            this.header_back_domain.Location = new System.Drawing.Point(0, 0);
            this.header_back_domain.Name = "header_back_domain";
            this.header_back_domain.Size = new System.Drawing.Size(176, 24);
            this.header_back_domain.TabIndex = 7;
            // 
            // mediaTypePanel
            // 
            this.mediaTypePanel.BackColor = System.Drawing.SystemColors.Control;
            this.mediaTypePanel.Controls.Add(this.mediaTypeChooser);
            this.mediaTypePanel.Controls.Add(this.mediaTypeClose);
            this.mediaTypePanel.Controls.Add(this.mediaTypeCheckBox);
            this.mediaTypePanel.Controls.Add(this.header_back_media_type);
            this.mediaTypePanel.Location = new System.Drawing.Point(8, 120);
            this.mediaTypePanel.Name = "mediaTypePanel";
            this.mediaTypePanel.Size = new System.Drawing.Size(168, 96);
            this.mediaTypePanel.TabIndex = 17;
            this.mediaTypePanel.Resize += new System.EventHandler(this.mediaTypePanel_Resize);
            // 
            // mediaTypeChooser
            // 
            this.mediaTypeChooser.Location = new System.Drawing.Point(0, 24);
            this.mediaTypeChooser.Name = "mediaTypeChooser";
            this.mediaTypeChooser.Size = new System.Drawing.Size(120, 48);
            this.mediaTypeChooser.TabIndex = 8;
            // 
            // mediaTypeClose
            // 
            this.mediaTypeClose.BackColor = System.Drawing.Color.RoyalBlue;
            this.mediaTypeClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.mediaTypeClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mediaTypeClose.ForeColor = System.Drawing.Color.White;
            this.mediaTypeClose.Location = new System.Drawing.Point(147, 3);
            this.mediaTypeClose.Name = "mediaTypeClose";
            this.mediaTypeClose.Size = new System.Drawing.Size(16, 16);
            this.mediaTypeClose.TabIndex = 6;
            this.mediaTypeClose.Tag = "open";
            this.mediaTypeClose.Text = "X";
            this.mediaTypeClose.Click += new System.EventHandler(this.mediaTypeClose_Click);
            // 
            // mediaTypeCheckBox
            // 
            this.mediaTypeCheckBox.BackColor = System.Drawing.Color.RoyalBlue;
            this.mediaTypeCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.mediaTypeCheckBox.ForeColor = System.Drawing.Color.White;
            this.mediaTypeCheckBox.Location = new System.Drawing.Point(8, 0);
            this.mediaTypeCheckBox.Name = "mediaTypeCheckBox";
            this.mediaTypeCheckBox.Size = new System.Drawing.Size(144, 24);
            this.mediaTypeCheckBox.TabIndex = 5;
            this.mediaTypeCheckBox.Text = "Include All Media Types";
            this.mediaTypeCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.mediaTypeCheckBox.CheckStateChanged += new System.EventHandler(this.mediaTypeCheckBox_CheckStateChanged);
            this.mediaTypeCheckBox.CheckedChanged += new System.EventHandler(this.mediaTypeCheckBox_CheckedChanged);
            // 
            // header_back_media_type
            // 
            this.header_back_media_type.BackColor = System.Drawing.Color.RoyalBlue;
            this.header_back_media_type.Location = new System.Drawing.Point(0, 0);
            this.header_back_media_type.Name = "header_back_media_type";
            this.header_back_media_type.Size = new System.Drawing.Size(176, 24);
            this.header_back_media_type.TabIndex = 7;
            // 
            // dimensionTypePanel
            // 
            this.dimensionTypePanel.BackColor = System.Drawing.SystemColors.Control;
            this.dimensionTypePanel.Controls.Add(this.dimensionTypeChooser);
            this.dimensionTypePanel.Controls.Add(this.dimensionTypeClose);
            this.dimensionTypePanel.Controls.Add(this.dimensionTypeCheckBox);
            this.dimensionTypePanel.Controls.Add(this.header_back_dimension_type);
            this.dimensionTypePanel.Location = new System.Drawing.Point(8, 224);
            this.dimensionTypePanel.Name = "dimensionTypePanel";
            this.dimensionTypePanel.Size = new System.Drawing.Size(168, 96);
            this.dimensionTypePanel.TabIndex = 18;
            this.dimensionTypePanel.Resize += new System.EventHandler(this.dimensionTypePanel_Resize);
            // 
            // dimensionTypeChooser
            // 
            this.dimensionTypeChooser.Location = new System.Drawing.Point(0, 24);
            this.dimensionTypeChooser.Name = "dimensionTypeChooser";
            this.dimensionTypeChooser.Size = new System.Drawing.Size(120, 48);
            this.dimensionTypeChooser.TabIndex = 8;
            // 
            // dimensionTypeClose
            // 
            this.dimensionTypeClose.BackColor = System.Drawing.Color.RoyalBlue;
            this.dimensionTypeClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.dimensionTypeClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.dimensionTypeClose.ForeColor = System.Drawing.Color.White;
            this.dimensionTypeClose.Location = new System.Drawing.Point(147, 3);
            this.dimensionTypeClose.Name = "dimensionTypeClose";
            this.dimensionTypeClose.Size = new System.Drawing.Size(16, 16);
            this.dimensionTypeClose.TabIndex = 6;
            this.dimensionTypeClose.Tag = "open";
            this.dimensionTypeClose.Text = "X";
            this.dimensionTypeClose.Click += new System.EventHandler(this.dimensionTypeClose_Click);
            // 
            // dimensionTypeCheckBox
            // 
            this.dimensionTypeCheckBox.BackColor = System.Drawing.Color.RoyalBlue;
            this.dimensionTypeCheckBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.dimensionTypeCheckBox.ForeColor = System.Drawing.Color.White;
            this.dimensionTypeCheckBox.Location = new System.Drawing.Point(8, 0);
            this.dimensionTypeCheckBox.Name = "dimensionTypeCheckBox";
            this.dimensionTypeCheckBox.Size = new System.Drawing.Size(144, 24);
            this.dimensionTypeCheckBox.TabIndex = 5;
            this.dimensionTypeCheckBox.Text = "Include All Dimensions";
            this.dimensionTypeCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.dimensionTypeCheckBox.CheckStateChanged += new System.EventHandler(this.dimensionTypeCheckBox_CheckStateChanged);
            // 
            // header_back_dimension_type
            // 
            this.header_back_dimension_type.BackColor = System.Drawing.Color.RoyalBlue;
            this.header_back_dimension_type.Location = new System.Drawing.Point(0, 0);
            this.header_back_dimension_type.Name = "header_back_dimension_type";
            this.header_back_dimension_type.Size = new System.Drawing.Size(176, 24);
            this.header_back_dimension_type.TabIndex = 7;
            // 
            // WebMediaSearchBar
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.dimensionTypePanel);
            this.Controls.Add(this.mediaTypePanel);
            this.Controls.Add(this.domainTypePanel);
            this.Controls.Add(this.optionsPanel);
            this.Controls.Add(this.yahoo);
            this.Controls.Add(this.queryLabel);
            this.Controls.Add(this.textQuery);
            this.Name = "WebMediaSearchBar";
            this.Size = new System.Drawing.Size(200, 480);
            this.Resize += new System.EventHandler(this.WebMediaSearchBar_Resize);
            this.Load += new System.EventHandler(this.WebMediaSearchBar_Load);
            ((System.ComponentModel.ISupportInitialize)(this.typingTimer)).EndInit();
            this.optionsPanel.ResumeLayout(false);
            this.domainTypePanel.ResumeLayout(false);
            this.mediaTypePanel.ResumeLayout(false);
            this.dimensionTypePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Saves each panel's Tag string under the plugin's registry key so loadSettings can
        /// restore the open/closed layout.
        /// </summary>
        public override void closingNow(){
            RegistryAccess reg = new RegistryAccess();
            if(reg.openRegistry(thisPlugin.pluginName)){
                reg.writeSetting("mediaOpen",mediaTypeClose.Tag.ToString());
                reg.writeSetting("dimensionsOpen",dimensionTypeClose.Tag.ToString());
                reg.writeSetting("domainOpen",domainTypeClose.Tag.ToString());
                reg.writeSetting("optionsOpen",optionsPanelClose.Tag.ToString());
                reg.closeRegistry();
            }
        }
        
        private void typingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e){
            // Stops the timer so it fires only once per burst of typing; the next text change
            // starts it again.
            typingTimer.Enabled = false;
            typingTimer.Stop();
            
            if(searchComponent!=null){
                // Aborting the previous thread lets only the latest query run; a slower earlier
                // search cannot finish after it.
                thisPlugin.invokeSearchStartedHandler();
                if(currentSearchThread!=null){
                    currentSearchThread.Abort();
                }
                currentSearchThread = new Thread(new ThreadStart(performSearch));
                currentSearchThread.Start();
            }
        }
       

        /// <summary>
        /// Runs on the worker thread, so the controls are read on the UI thread. The handler is
        /// only created here, so call_threaded_updateAndArrangeFilters does nothing until a search
        /// has run.
        /// </summary>
        public void performSearch(){
            updateAndArrangeFiltersHandler = new UpdateAndArrangeFiltersHandler(updateAndArrangeFilters);
            string query = null;
            // Invoke blocks the worker until the UI thread has copied the checkbox and text, so
            // query is set before the search runs.
            Invoke(new MethodInvoker(delegate{
                searchComponent.excludeAdult = checkAdult.Checked;
                query = textQuery.Text;
            }));
            // Runs on the worker thread, so the search itself does not block the UI.
            searchComponent.performSearch(query);
        }


        public void call_threaded_updateAndArrangeFilters(){
            if(updateAndArrangeFiltersHandler!=null){
                // BeginInvoke queues the update on the UI thread and returns at once, so it may be
                // called from a non-UI thread.
                BeginInvoke(updateAndArrangeFiltersHandler);
            }
        }
      
        public void updateAndArrangeFilters(){
            // Halting keeps each of the three update calls from refiltering; the lists come from
            // the component as they stand.
            haltFiltering();
            updateMediaFilters();
            updateDimensionFilters();
            updateDomainFilters();
            // No filtering here; only the flag is cleared before the panels are restacked to fit
            // the new chooser heights.
            resumeFiltering(false,false);
            arrangeFilters();
        }

        private void textQuery_TextChanged_1(object sender, System.EventArgs e)
        {
            // Stop then Start restarts the countdown, so a new keystroke before the second elapses
            // delays the search again.
            typingTimer.Enabled = true;
            typingTimer.Stop();
            typingTimer.Start();
        }

        private void WebMediaSearchBar_Resize(object sender, System.EventArgs e)
        {
            // Keeps the left margin of the query box on the right as well; with width 200 and X of
            // 8, the child controls become 184 wide.
            int sideSpacing = textQuery.Location.X;
            int width = this.Width - 2*sideSpacing;
            textQuery.Width = width;
            optionsPanel.Width = width;
            domainTypePanel.Width = width;
            mediaTypePanel.Width = width;
            dimensionTypePanel.Width = width;
            header_back.Width = this.Width;


        }

        public void loadSettings(){
            RegistryAccess reg = new RegistryAccess();
            if(reg.openRegistry(thisPlugin.pluginName)){
                string domainOpen = (string)reg.getSetting("domainOpen");
                if(domainOpen!=null){
                    // The Tag is set to the opposite of the saved state because the click handler
                    // below flips it. Saved "closed": Tag becomes "open", the click collapses the
                    // panel and sets "closed". Any other saved value ends with the panel open.
                    if(domainOpen.Equals("closed")){
                        domainTypeClose.Tag = "open";
                    }else{
                        domainTypeClose.Tag = "closed";
                    }
                    domainTypeClose_Click(null,null);
                }
                string optionsOpen = (string)reg.getSetting("optionsOpen");
                if(optionsOpen!=null){
                    if(optionsOpen.Equals("closed")){
                        optionsPanelClose.Tag = "open";
                    }else{
                        optionsPanelClose.Tag = "closed";
                    }
                    optionsPanelClose_Click(null,null);
                }
                string dimensionsOpen = (string)reg.getSetting("dimensionsOpen");
                if(dimensionsOpen!=null){
                    if(dimensionsOpen.Equals("closed")){
                        dimensionTypeClose.Tag = "open";
                    }else{
                        dimensionTypeClose.Tag = "closed";
                    }
                    dimensionTypeClose_Click(null,null);
                }
                string mediaOpen = (string)reg.getSetting("mediaOpen");
                if(mediaOpen!=null){
                    if(mediaOpen.Equals("closed")){
                        mediaTypeClose.Tag = "open";
                    }else{
                        mediaTypeClose.Tag = "closed";
                    }
                    mediaTypeClose_Click(null,null);
                }
                reg.closeRegistry();
            }

            // Restores the adult option from the component so the checkbox matches the value the
            // next search will send.
            if(searchComponent!=null){
                checkAdult.Checked = searchComponent.excludeAdult;
            }
        }

        private void WebMediaSearchBar_Load(object sender, System.EventArgs e)
        {
            // Settings are applied on Load, after the constructor has built and arranged the
            // panels.
            loadSettings();
        }

        public void updateDomainFilters(){
            domainTypeChooser.setFilterTypes(searchComponent.domainTypes);
            // Rebuilding the chooser can change which entries are allowed, so the "Include All"
            // checkbox is resynced.
            domainTypesChanged();
        }

        public void updateMediaFilters(){
            mediaTypeChooser.setFilterTypes(searchComponent.mediaTypes);
            mediaTypesChanged();
        }
        
        public void updateDimensionFilters(){
            dimensionTypeChooser.setFilterTypes(searchComponent.dimensionTypes);
            dimensionTypesChanged();
        }

        public void mediaTypesChanged(){
            // Tri-state check: allin stays true only if every type is allowed, allout only if none
            // is. With 3 types and 2 allowed, both end false and the checkbox becomes
            // Indeterminate. An empty list leaves both true and also gives Indeterminate.
            bool allin = true;
            bool allout = true;
            
            for(int i=0;i<searchComponent.mediaTypes.Count;i++){
                if(((FilterType)searchComponent.mediaTypes[i]).allowed){
                    allout = false;
                }else{
                    allin = false;
                }
            }
            if(allin && !allout){
                
                // The state is assigned only when it differs, because assigning raises
                // CheckStateChanged, whose handler calls setAll and filters again.
                if(!mediaTypeCheckBox.CheckState.Equals(CheckState.Checked)){
                    mediaTypeCheckBox.CheckState = CheckState.Checked;
                }
            }else if(allout && !allin){
              
                if(!mediaTypeCheckBox.CheckState.Equals(CheckState.Unchecked)){
                    mediaTypeCheckBox.CheckState = CheckState.Unchecked;
                }
            }else{
                if(!mediaTypeCheckBox.CheckState.Equals(CheckState.Indeterminate)){
                    mediaTypeCheckBox.CheckState = CheckState.Indeterminate;
                }
            }
            // A media type change passes true, so the domain list is rebuilt from the filtered
            // results, as for dimensions.
            filterResults(true);
        }

        public void dimensionTypesChanged(){
            bool allin = true;
            bool allout = true;
            
            for(int i=0;i<searchComponent.dimensionTypes.Count;i++){
                if(((FilterType)searchComponent.dimensionTypes[i]).allowed){
                    allout = false;
                }else{
                    allin = false;
                }
            }
            if(allin && !allout){
                
                if(!dimensionTypeCheckBox.CheckState.Equals(CheckState.Checked)){
                    dimensionTypeCheckBox.CheckState = CheckState.Checked;
                }
            }else if(allout && !allin){
              
                if(!dimensionTypeCheckBox.CheckState.Equals(CheckState.Unchecked)){
                    dimensionTypeCheckBox.CheckState = CheckState.Unchecked;
                }
            }else{
                if(!dimensionTypeCheckBox.CheckState.Equals(CheckState.Indeterminate)){
                    dimensionTypeCheckBox.CheckState = CheckState.Indeterminate;
                }
            }
            // Passes true like the media filter: the domain list is rebuilt from the filtered
            // results.
            filterResults(true);
        }

        public void domainTypesChanged(){
            bool allin = true;
            bool allout = true;
            
            for(int i=0;i<searchComponent.domainTypes.Count;i++){
                if(((FilterType)searchComponent.domainTypes[i]).allowed){
                    allout = false;
                }else{
                    allin = false;
                }
            }
            if(allin && !allout){
                
                if(!domainTypeCheckBox.CheckState.Equals(CheckState.Checked)){
                    domainTypeCheckBox.CheckState = CheckState.Checked;
                }
            }else if(allout && !allin){
              
                if(!domainTypeCheckBox.CheckState.Equals(CheckState.Unchecked)){
                    domainTypeCheckBox.CheckState = CheckState.Unchecked;
                }
            }else{
                if(!domainTypeCheckBox.CheckState.Equals(CheckState.Indeterminate)){
                    domainTypeCheckBox.CheckState = CheckState.Indeterminate;
                }
            }
            // Passes false: a domain change must not rebuild the domain list the user is choosing
            // from.
            filterResults(false);
        }

        private void filterResults(bool updateDomains){
            if(!dontFilter){
                // The component filters first, then results are resorted by its current sort key.
                searchComponent.filterResults(updateDomains);
                searchComponent.sortResultsBy(searchComponent.getSortBy());
                if(updateDomains){
                    // The domain list may change after filtering, so the chooser is reloaded and
                    // the panels restacked for its new height.
                    domainTypeChooser.setFilterTypes(searchComponent.domainTypes);
                    arrangeFilters();
                }
                // Counts are refreshed on every chooser, including ones whose filter did not
                // change.
                mediaTypeChooser.updateTypeCounts();
                dimensionTypeChooser.updateTypeCounts();
                domainTypeChooser.updateTypeCounts();
            }
        }

        private void optionsPanelClose_Click(object sender, System.EventArgs e)
        {
            // A Tag other than "closed" counts as open, so the click collapses the panel to its
            // 24-pixel header.
            if(optionsPanelClose.Tag is string){
                string state = (string)optionsPanelClose.Tag;
                if(state.Equals("closed")){
                    optionsPanel.Height = openOptionsPanelHeight;
                    optionsPanelClose.Tag = "open";
                    optionsPanelClose.Text = "X";
                }else{
                    optionsPanel.Height = header_back.Height;
                    optionsPanelClose.Tag = "closed";
                    optionsPanelClose.Text = "^";
                }

            }
            // Runs even if the Tag is not a string, so the layout is refreshed on every click.
            arrangeFilters();
        }
        
        /// <summary>
        /// Stacks the panels top to bottom with 12 pixels between them. With the designer sizes:
        /// query box top 24 and height 20 give the options panel top 56; an open options panel of
        /// 56 puts the media panel at 124.
        /// </summary>
        public void arrangeFilters(){
            int spacing = 12;
            optionsPanel.Top = textQuery.Top + textQuery.Height+spacing;   
            int y = optionsPanel.Top + optionsPanel.Height+spacing;
            
            //Media Type
            mediaTypePanel.Top = y;
            // Open panels are resized to header plus chooser, since a chooser's height can change
            // after its filter list is rebuilt; closed panels keep their header-only height.
            if(mediaTypeClose.Tag!=null && mediaTypeClose.Tag.Equals("open")){
                mediaTypePanel.Height = header_back_media_type.Height + mediaTypeChooser.Height;
            }
            
            //dimensionType
            dimensionTypePanel.Top = mediaTypePanel.Location.Y + mediaTypePanel.Height + spacing;
            if(dimensionTypeClose.Tag!=null && dimensionTypeClose.Tag.Equals("open")){
                dimensionTypePanel.Height = header_back_dimension_type.Height + dimensionTypeChooser.Height;
            }
            
            //Domain
            domainTypePanel.Top = dimensionTypePanel.Location.Y + dimensionTypePanel.Height + spacing;
            if(domainTypeClose.Tag!=null && domainTypeClose.Tag.Equals("open")){
                domainTypePanel.Height = header_back_domain.Height + domainTypeChooser.Height;
            }           
                       
            //Final Bit of Branding
            yahoo.Top = domainTypePanel.Top+domainTypePanel.Height+spacing;
            
            //Final bottom panel adjustments
            this.Height = yahoo.Top + yahoo.Height + spacing;
        }

        private void optionsPanel_Resize(object sender, System.EventArgs e)
        {
            // Right-aligns the close button with the same margin as the label's left edge. Width
            // 184: button left is 184-16-3 = 165 and the label is 162 wide.
            int sideSpacing = searchLabel.Left;
            optionsPanelClose.Left = optionsPanel.Width - optionsPanelClose.Width - sideSpacing;
            searchLabel.Width = (optionsPanelClose.Left) - sideSpacing;
        }

        private void checkSimilar_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            typingTimer_Elapsed(null,null);
        }

        private void checkAdult_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Starts a search at once without the typing delay, so the new adult setting is read
            // by performSearch.
            typingTimer_Elapsed(null,null);
        }

        private void countryBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            typingTimer_Elapsed(null,null);
        }

        private void countryBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            typingTimer_Elapsed(null,null);
        }

        private void domainTypePanel_Resize(object sender, System.EventArgs e)
        {
            int spacing = 3;
            // Right-aligns the close button 3 pixels from the edge. Width 184: x is 165 and the
            // checkbox, starting at 8, gets 165-3-8 = 154.
            int x = domainTypePanel.Width - domainTypeClose.Width-spacing;
            domainTypeClose.Location = new Point(x,domainTypeClose.Location.Y);
            domainTypeCheckBox.Width = x-spacing - domainTypeCheckBox.Location.X;
            header_back_domain.Width = domainTypePanel.Width;
            domainTypeChooser.Width = domainTypePanel.Width;
        }

        private void domainTypeClose_Click(object sender, System.EventArgs e)
        {
            if(domainTypeClose.Tag is string){
                string state = (string)domainTypeClose.Tag;
                if(state.Equals("closed")){
                    // Reopening restores header plus chooser height; closing leaves only the
                    // header showing.
                    domainTypePanel.Height = header_back_domain.Height + domainTypeChooser.Height;
                    domainTypeClose.Tag = "open";
                    domainTypeClose.Text = "X";
                }else{
                    domainTypePanel.Height = header_back_domain.Height;
                    domainTypeClose.Tag = "closed";
                    domainTypeClose.Text = "^";
                }
                // Restacks the panels below this one after its height changes.
                arrangeFilters();
            }
        }

        private void domainTypeCheckBox_CheckStateChanged(object sender, System.EventArgs e)
        {
            // Indeterminate is only set by domainTypesChanged to show a mixed selection, so it
            // does not change the entries.
            if(!domainTypeCheckBox.CheckState.Equals(CheckState.Indeterminate)) {
                // Halting means state-change callbacks raised while setAll updates the entries do
                // not filter; filtering runs once afterwards.
                haltFiltering();
                domainTypeChooser.setAll(domainTypeCheckBox.Checked);
                resumeFiltering(true,false);
            }
        }

        public void haltFiltering(){
            // Must be paired with resumeFiltering; until then every filterResults call is skipped.
            dontFilter = true;
        }
        
        public void resumeFiltering(bool filterNow,bool updateDomains){
            dontFilter = false;
            // With filterNow false only the flag is cleared; results are not refiltered.
            if(filterNow){
                filterResults(updateDomains);
            }
        }

        private void domainTypeCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
        
        }

        private void mediaTypeCheckBox_CheckStateChanged(object sender, System.EventArgs e)
        {
            // Same pattern as the domain checkbox, but resumes with updateDomains true so the
            // domain list follows the new media selection.
            if(!mediaTypeCheckBox.CheckState.Equals(CheckState.Indeterminate)) {
                haltFiltering();
                mediaTypeChooser.setAll(mediaTypeCheckBox.Checked);
                resumeFiltering(true,true);
            }
        }

        private void mediaTypeClose_Click(object sender, System.EventArgs e)
        {
            // Toggles between header plus chooser height and header-only height; the Text shows
            // "X" when open and "^" when closed.
            if(mediaTypeClose.Tag is string){
                string state = (string)mediaTypeClose.Tag;
                if(state.Equals("closed")){
                    mediaTypePanel.Height = header_back_media_type.Height + mediaTypeChooser.Height;
                    mediaTypeClose.Tag = "open";
                    mediaTypeClose.Text = "X";
                }else{
                    mediaTypePanel.Height = header_back_media_type.Height;
                    mediaTypeClose.Tag = "closed";
                    mediaTypeClose.Text = "^";
                }
                arrangeFilters();
            }
        }

        private void mediaTypePanel_Resize(object sender, System.EventArgs e)
        {
            int spacing = 3;
            // Same right-alignment rule as the domain panel, with a 3-pixel gap.
            int x = mediaTypePanel.Width - mediaTypeClose.Width-spacing;
            mediaTypeClose.Location = new Point(x,mediaTypeClose.Location.Y);
            mediaTypeCheckBox.Width = x-spacing - mediaTypeCheckBox.Location.X;
            header_back_media_type.Width = mediaTypePanel.Width;
            mediaTypeChooser.Width = mediaTypePanel.Width;
        }

        private void mediaTypeCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
        
        }

        private void dimensionTypeCheckBox_CheckStateChanged(object sender, System.EventArgs e)
        {
            // Only Checked or Unchecked set all dimensions; the refilter then rebuilds the domain
            // list.
            if(!dimensionTypeCheckBox.CheckState.Equals(CheckState.Indeterminate)) {
                haltFiltering();
                dimensionTypeChooser.setAll(dimensionTypeCheckBox.Checked);
                resumeFiltering(true,true);
            }
        }

        private void dimensionTypeClose_Click(object sender, System.EventArgs e)
        {
            // Same toggle as the media and domain panels; loadSettings also calls it with null
            // arguments.
            if(dimensionTypeClose.Tag is string){
                string state = (string)dimensionTypeClose.Tag;
                if(state.Equals("closed")){
                    dimensionTypePanel.Height = header_back_dimension_type.Height + dimensionTypeChooser.Height;
                    dimensionTypeClose.Tag = "open";
                    dimensionTypeClose.Text = "X";
                }else{
                    dimensionTypePanel.Height = header_back_dimension_type.Height;
                    dimensionTypeClose.Tag = "closed";
                    dimensionTypeClose.Text = "^";
                }
                arrangeFilters();
            }
        }

        private void dimensionTypePanel_Resize(object sender, System.EventArgs e)
        {
            int spacing = 3;
            // Same right-alignment rule as the other filter panels; the chooser and header fill
            // the panel's width.
            int x = dimensionTypePanel.Width - dimensionTypeClose.Width-spacing;
            dimensionTypeClose.Location = new Point(x,dimensionTypeClose.Location.Y);
            dimensionTypeCheckBox.Width = x-spacing - dimensionTypeCheckBox.Location.X;
            header_back_dimension_type.Width = dimensionTypePanel.Width;
            dimensionTypeChooser.Width = dimensionTypePanel.Width;
        }

    }
}
