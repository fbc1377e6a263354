using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Timers;
using SearchLibrary.Common;
using SearchLibrary.GUI;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// DisplayRow for the search plugin.
	/// </summary>
	public class DisplayRow : SearchLibrary.GUI.Row
	{
		private ArrayList headers;
		private ArrayList labels;
		private WebResult currentWebResult;
		private Label label_multiline;
		private Label border;
		private string preview_url;
		private int preview_height, preview_width;
		private int displayHeight = 80; //single line height.
		private int rowHeight1 = 50;
		private ThumbnailShowHandler showThumbnailHandler;
		private System.Windows.Forms.Label preview_label;
		private System.Windows.Forms.MenuItem menuOpenFile;
		private System.Windows.Forms.ContextMenu rightClickMenu;
		private System.Windows.Forms.MenuItem menuOpenDomain;

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.MenuItem menuSaveFile;
		private System.Windows.Forms.MenuItem menuSeparator;
		private System.Timers.Timer waitToDownloadThumb;
	
		
		/// <summary>
		/// a delegate to be called when the thumbnail image has finished being downloaded.
		/// </summary>
		public  delegate void ThumbnailShowHandler();

		/// <summary>
		/// <c>DisplayRow</c> constructor creates a new instance of the row.
		/// </summary>
		public DisplayRow()
		{
			InitializeComponent();
			Height = displayHeight;
			BackColor = normalColour;
		}
		
		/// <summary>
		/// <c>DisplayRow</c> constructor creates a new instance of the row from a given result.
		/// </summary>
		/// <param name="inResult">the generic result on which to base this row upon.</param>
		public DisplayRow(SearchLibrary.Result inResult)
		{
			InitializeComponent();

			Height = displayHeight;
			setResult(inResult);
		}
		
		/// <summary>
		/// Method <c>setResult</c> given a <c>Result</c> object, it will set the instance variables
		/// of the row to that result.
		/// </summary>
		/// <param name="inGenericResult">the generic result on which to base this row upon.</param>
		public override void setResult(SearchLibrary.Result inGenericResult)
		{
			//if we download really fast, then dont' even bother to download the thumbnail.
			waitToDownloadThumb.Enabled = false;
			waitToDownloadThumb.Stop();

			currentResult = inGenericResult;
			if (inGenericResult is WebResult) 
			{
				currentWebResult = (WebResult) inGenericResult;
			}
			else
				currentWebResult = null;
			
			if (currentWebResult != null && headers != null)
			{
				// Clear the old thumbnail so that it is not shown against the new result while the
				// new one loads.
				if (preview_label != null)
				{
					preview_label.Image = null;
					preview_label.Visible = false;
				}
				SuspendLayout();
				for (int i = 0; i < headers.Count; i++)
				{
					Label l = (Label) labels[i];
					object result = ((SearchLibrary.GUI.Header)headers[i]).provideMatch(currentResult);
					// A header that yields a non-string value marks the label that holds the
					// thumbnail instead of text.
					if (result is string)
						l.Text = (string) result;
					else
						preview_label = l;
				}

				preview_url = currentWebResult.getThumbnailURL();
				preview_width = currentWebResult.getThumbnailWidth();
				preview_height = currentWebResult.getThumbnailHeight();

				// When no image is cached yet, the row waits for the download-finished callback to
				// draw it.
				if (currentWebResult.getThumbnailImage() == null)
				{
					currentWebResult.setDownloadFinishedHandler(new WebResult.DownloadFinishedHandler(downloadFinished));

					//if we're at our our preferences settings where it should download all the thumbnails,
					if (currentWebResult.getThumbLevel() == 2)
					{
						//then start the timer to start showing the thumbnails.
						waitToDownloadThumb.Enabled = true;
						waitToDownloadThumb.Start();
					}
						
				}
				else
					showThumbnail();

				label_multiline.Text = currentWebResult.getBlurb();
				ResumeLayout();
			}
		}

		/// <summary>
		/// Method <c>Dispose</c> destroys the instance of the row.
		/// </summary>
		/// <param name="disposing">indicates whether the row is destroying itself since it is disposing.</param>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if( components != null )
					components.Dispose();

				// Stops the wait for a thumbnail, so no download starts for a row that is gone.
				waitToDownloadThumb.Dispose();

				if (currentWebResult != null)
					//cancel the thumbnail downloads since we should no longer
					//have to care about their completions.
					currentWebResult.cancelThumbnailDownload();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// <c>headersResized</c> indicates that the headings have been resized and the display should be updated.
		/// </summary>
		public override void headersResized()
		{
			positionControls();
		}

		/// <summary>
		/// Method <c>positionControls</c> positions and resizes the thumbnail to ensure that
		/// no components are overlayed.
		/// </summary>
		public void positionControls()
		{
			int leftMargin = 10;
			int interLine = 5;
			int yLevel = 3;

			if (headers != null)
			{
				int left = splitterWidth;

				if (labels != null)
				{
					for (int i = 0; i < labels.Count; i++)
					{
						Label label = (Label) labels[i];
						Header header = (SearchLibrary.GUI.Header) headers[i];
						// The label reaches from yLevel down to the bottom of the primary row.
						label.Height = rowHeight1 - yLevel;
						label.Top = yLevel;


						// The first column is indented by the margin and narrowed by the same
						// amount so that its right edge stays aligned with its header.
						if (i == 0)
						{
							label.Left = leftMargin;
							label.Width = header.width - leftMargin;
						}
						else
						{
							label.Width = header.width;
							label.Left = left;
						}
						label.Visible = true;
						// Each column starts one splitter width past the right edge of the one
						// before it.
						left = label.Left + label.Width + splitterWidth;
					}
				}

				int blurbspace = 3;
				label_multiline.Width = Width - (interLine + leftMargin);
				// The blurb fills whatever height remains below the primary row, less the gap and
				// top offset.
				label_multiline.Height = Height - rowHeight1 - blurbspace - yLevel;
				label_multiline.Top = rowHeight1 + blurbspace;
				label_multiline.Left = leftMargin + interLine;
				if (label_multiline.Visible == false)
					label_multiline.Visible = true;

				border.Width = Width;
				// Keep the one-pixel separator on the bottom edge whatever the row height.
				border.Top = Height - border.Height;

				showThumbnail();
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label_multiline = new System.Windows.Forms.Label();
			this.border = new System.Windows.Forms.Label();
			this.waitToDownloadThumb = new System.Timers.Timer();
			this.rightClickMenu = new System.Windows.Forms.ContextMenu();
			this.menuOpenFile = new System.Windows.Forms.MenuItem();
			this.menuOpenDomain = new System.Windows.Forms.MenuItem();
			this.menuSaveFile = new System.Windows.Forms.MenuItem();
			this.menuSeparator = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.waitToDownloadThumb)).BeginInit();
			this.SuspendLayout();
			// 
			// label_multiline
			// 
			this.label_multiline.Location = new System.Drawing.Point(0, 16);
			this.label_multiline.Name = "label_multiline";
			this.label_multiline.Size = new System.Drawing.Size(608, 32);
			this.label_multiline.TabIndex = 3;
			this.label_multiline.Text = "multiline";
			this.label_multiline.Visible = false;
			this.label_multiline.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DisplayRow_MouseUp);
			this.label_multiline.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mouseClick);
			// 
			// border
			// 
			this.border.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.border.Location = new System.Drawing.Point(0, 49);
			this.border.Name = "border";
			this.border.Size = new System.Drawing.Size(800, 1);
			this.border.TabIndex = 7;
			//
			// waitToDownloadThumb
			//
			this.waitToDownloadThumb.Interval = 500;
			this.waitToDownloadThumb.SynchronizingObject = this.label_multiline;
			this.waitToDownloadThumb.Elapsed += new ElapsedEventHandler(this.waitToDownloadThumb_Elapsed);
            
			//
			// menu items for context menu.
			//
			this.rightClickMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuOpenFile,
																							this.menuSaveFile,
																							this.menuSeparator,
																							this.menuOpenDomain});
			// 
			// menuOpenFile
			// 
			this.menuOpenFile.Index = 0;
			this.menuOpenFile.Text = "Open File";
			this.menuOpenFile.Click += new System.EventHandler(this.menuOpenFile_Click);
			// 
			// menuOpenDomain
			// 
			this.menuOpenDomain.Index = 3;
			this.menuOpenDomain.Text = "Open Domain";
			this.menuOpenDomain.Click += new System.EventHandler(this.menuOpenDomain_Click);
			// 
			// menuSaveFile
			// 
			this.menuSaveFile.Index = 1;
			this.menuSaveFile.Text = "Save To Computer...";
			this.menuSaveFile.Click += new System.EventHandler(this.menuSaveFile_Click);
			// 
			// menuSeparator
			// 
			this.menuSeparator.Index = 2;
			this.menuSeparator.Text = "-";
			// 
			// DisplayRow
			// 
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(236)), ((System.Byte)(255)));
			this.Controls.Add(this.border);
			this.Controls.Add(this.label_multiline);
			this.Name = "DisplayRow";
			this.Size = new System.Drawing.Size(608, 112);
			this.Resize += new System.EventHandler(this.ResizeForm);
			this.Load += new System.EventHandler(this.DisplayRow_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DisplayRow_MouseUp);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mouseClick);
			((System.ComponentModel.ISupportInitialize)(this.waitToDownloadThumb)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Method <c>DisplayRow_Load<c/> initializes the behaviour of the row's labels.
		/// </summary>
		private void DisplayRow_Load(object sender, System.EventArgs e)
		{
			label_multiline.MouseMove += new MouseEventHandler(this.Row_MouseMove_1);
			label_multiline.MouseLeave += new EventHandler(this.Row_MouseLeave);
			positionControls();
		}

		/// <summary>
		/// Method <c>ResizeForm<c/> resizes the row according to the new size of the form containing the row.
		/// </summary>
		private void ResizeForm(object sender, System.EventArgs e)
		{
			positionControls();
		}

		/// <summary>
		/// Method <c>setRowHeight1<c/> sets the height of the primary row (all the fields which are in the headers)
		/// </summary>
		/// <param name="inHeight"> the height of the primary row.</param>
		public override void setRowHeight1(int inHeight)
		{
			rowHeight1 = inHeight;
			positionControls();
		}

		/// <summary>
		/// Method <c>setHeaders</c> sets the instance variable to determine what fields this row will display.
		/// </summary>
		/// <param name="inHeaders">the ArrayList containing the Headers which control, primarily, the display of the row.</param>
		public override void setHeaders(ArrayList inHeaders)
		{
			// Old labels are removed first so that changing the headers never leaves stale
			// controls behind.
			this.SuspendLayout();
			if (labels != null)
			{
				for (int i = 0; i < labels.Count; i++)
				{
					Controls.Remove((Label) labels[i]);
				}
				labels.Clear();
			}
			else
				labels = new ArrayList();

			headers = inHeaders;
			if (headers != null)
			{
				for (int i = 0; i < headers.Count; i++)
				{
					Label l;
					if (i == 0)
					{

						// A text first column becomes a link that opens the result; an image first
						// column is made clickable instead.
						if (((SearchLibrary.GUI.Header) headers[i]).isString())
						{
							l = new System.Windows.Forms.LinkLabel();
							l.Height = rowHeight1;
							((System.Windows.Forms.LinkLabel)l).LinkClicked += new LinkLabelLinkClickedEventHandler(linkClicked);
						}
						else
						{
							l = new System.Windows.Forms.Label();
							l.Cursor = System.Windows.Forms.Cursors.Hand;
							l.Click += new EventHandler(imageClicked);
						}
					}
					else
						l = new System.Windows.Forms.Label();

					Controls.Add(l);
					labels.Add(l);
					l.MouseDown += new MouseEventHandler(this.mouseClick);
					l.MouseMove += new MouseEventHandler(this.Row_MouseMove_1);
					l.MouseLeave += new EventHandler(this.Row_MouseLeave);
					//so that the right-/left- click works on the label components as well
					l.MouseUp += new MouseEventHandler(this.DisplayRow_MouseUp);
				}
				// Refill the new labels from the current result; this does nothing when there is
				// no web result.
				setResult(currentWebResult);
			}
			positionControls();
			ResumeLayout();
		}

		/// <summary>
		/// Method <c>linkClicked<c/> handles the event when the user clicks on a link label the will open a browser.
		/// </summary>
		private void linkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (currentWebResult != null)    
				Internet.OpenBrowser(currentWebResult.getURL());
		}

		/// <summary>
		/// Method <c>equals<c/> determines whether the result on the row is equal to the object provided.
		/// </summary>
		/// <param name="inRes"> the parameter to compare to.</param>
		/// <returns> whether the result on this row is the same as the <c>inRes</c> parameter.</returns>
		public override bool equals(object inRes)
		{
			// Compares by reference, so only the same result object counts as equal.
			return inRes == currentWebResult;
		}

		private void imageClicked(object sender, EventArgs e)
		{
			this.linkClicked(null, null);
		}

		///<summary>
		///<para>Method <c>mouseClick</c> handles the event when the mouse clicked the display row.  If the user
		/// double clicks, then it opens the web result.  If the user single clicks, it shows it in 
		/// the preview panel.</para>
		/// </summary> 
		protected virtual void mouseClick(object sender, MouseEventArgs e)
		{
			bool isSingleClick = true;
			// On a double click the result is opened and the selection handler is not called.
			if(e.Clicks == 2) //ie double click
			{
				this.linkClicked(null, null);
				isSingleClick = false;
			}
			if (isSingleClick && this.itemSelectedHandler != null)
				itemSelectedHandler(currentWebResult);

		}   

		///<summary>
		///<para>Method <c>downloadThumbnail</c> starts the thumbnail download.</para>
		/// </summary> 
		private void downloadThumbnail()
		{
		}
            
		///<summary>
		///<para>Method <c>downloadFinished</c> handles what to do when the thumb finished downloading.</para>
		/// </summary> 
		private void downloadFinished()
		{
			showThumbnailHandler = new ThumbnailShowHandler(this.showThumbnail);
			// The download callback may arrive on another thread, so the drawing is marshalled to
			// the UI thread.
			this.BeginInvoke(showThumbnailHandler);
		}

		///<summary>
		///<para>Method <c>showThumbnail</c> adjusts the size and positionss the thumbnail
		/// within the preview panel.</para>
		/// </summary> 
		private void showThumbnail()
		{

			if (currentWebResult == null)
				return;

			if (currentWebResult.getThumbnailImage() != null && preview_label != null)
			{
				int width = preview_label.Width;	
				int height = 0;
				// Scale the height to keep the aspect ratio, for example 120x90 shown at width 80
				// gives height 60; a zero source width leaves the height at 0.
				if (preview_width != 0)
					height = (int)(preview_height * ((double) width / (double) preview_width));

				preview_label.Image = currentWebResult.getThumbnailImage().GetThumbnailImage(width, height, null, System.IntPtr.Zero);
				preview_label.ImageAlign = ContentAlignment.TopLeft;
				preview_label.Visible = true;

			}
		}
        
		///<summary>
		///<para>Method <c>waitToDownloadThumb_Elapsed</c> starts the downloads when the timer is done.</para>
		/// </summary> 
		private void waitToDownloadThumb_Elapsed(object sender, ElapsedEventArgs e)
		{
			// One shot: the timer is stopped so the download is requested once per result.
			waitToDownloadThumb.Enabled = false;
			waitToDownloadThumb.Stop();
			currentWebResult.downloadThumbnail();
		}

		/// <summary>
		/// <para>Method <c>DisplayRow_MouseUp</c> handles the event when a the user right-clicks
		/// and the context menu needs to be displayed if the user right clicked on the row itself.</para>
		/// </summary>   
		private void DisplayRow_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				//if it was the row itself, then show the context menu here
				if (sender == this)
					rightClickMenu.Show(this, new Point(e.X, e.Y));
				else
					//then we must have clicked on a sub-control of the row, and therefore need to adjust
					//the coordinates, and use the sub-control to base the co-ordinates from.
					rightClickMenu.Show(this, new Point(((Control)sender).Left + e.X, 
						((Control)sender).Top + e.Y));

			}

		}

		/// <summary>
		/// <para>Method <c>menuOpenFile_Click</c> handles the "Open File" menu item clicked.</para>
		/// </summary>   
		private void menuOpenFile_Click(object sender, System.EventArgs e)
		{
			//open the url of the web file selected.
			Internet.OpenBrowser(currentWebResult.getURL());
		}
		
		/// <summary>
		/// <para>Method <c>menuOpenDomain_Click</c> handles the "Open Domain" menu item clicked.</para>
		/// </summary>   
		private void menuOpenDomain_Click(object sender, System.EventArgs e)
		{
			//open the url of the web domain.
			Internet.OpenBrowser(currentWebResult.getDomain());
		}
		/// <summary>
		/// <para>Method <c>menuSaveFile_Click</c> handles the Save To Computer menu item clicked</para>
		/// </summary>   
		private void menuSaveFile_Click(object sender, System.EventArgs e)

		{
			//save the file from the internet to the computer.
			DownloadFile download = new DownloadFile();


			//if the user chose a file location and we downloaded to it
			if (download.downloadFile(currentWebResult.getURL()))
			{
				//show the screen, and return to where we are
				download.Show();
			}
		}
	}
}
