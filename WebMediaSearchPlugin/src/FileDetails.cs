/*
 * Shows a collapsible action panel for the selected search result. setResult stores the result;
 * for a non-web result or a group it shows "No Actions" and collapses the panel, otherwise it puts
 * the result's title on the open link and re-expands the panel if a previous result had collapsed
 * it. The close button toggles between a height of 96 and the header's height through
 * startAnimation, whose 25 ms timer moves Height by step each tick and calls changeHeightHandler.
 * The links open the result's URL or domain, or download the file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SearchLibrary.Common;
using SearchLibrary.Plugin;
using SearchLibrary.GUI;
using SearchLibrary;

namespace WebMediaSearchPlugin
{
	/// <summary>
	/// FileDetails displays the actions associated with the selected web result.
	/// </summary>
	public class FileDetails : SearchLibrary.Plugin.SearchDetails
	{
		//fields for animation for showing the detail boxes.
		private int targetHeight;
		/// <summary>
		/// Signed pixel change per timer tick: positive while expanding, negative while collapsing.
		/// </summary>
		private int step; 
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel details_panel;
		private System.Windows.Forms.Button details_close;
		private System.Windows.Forms.Label details_panel_header;
		private System.Windows.Forms.Timer expandTimer;
		private System.Windows.Forms.LinkLabel action_save;
		private System.Windows.Forms.LinkLabel action_opendomain;
		private System.Windows.Forms.LinkLabel action_filename;
		/// <summary>
		/// Null when the selected result is not a WebResult; the action links are hidden in that
		/// case.
		/// </summary>
		private WebResult selectedWebResult;

		public FileDetails()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Releases the resoources associated with the FileDetails.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}

		#region Component  Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.details_panel = new System.Windows.Forms.Panel();
			this.action_filename = new System.Windows.Forms.LinkLabel();
			this.action_save = new System.Windows.Forms.LinkLabel();
			this.action_opendomain = new System.Windows.Forms.LinkLabel();
			this.details_close = new System.Windows.Forms.Button();
			this.details_panel_header = new System.Windows.Forms.Label();
			this.expandTimer = new System.Windows.Forms.Timer(this.components);
			this.details_panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// details_panel
			// 
			this.details_panel.BackColor = System.Drawing.SystemColors.Control;
			this.details_panel.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.action_filename,
																						this.action_save,
																						this.action_opendomain,
																						this.details_close,
																						this.details_panel_header});
			this.details_panel.Location = new System.Drawing.Point(0, 0);
			this.details_panel.Name = "details_panel";
			this.details_panel.Size = new System.Drawing.Size(168, 96);
			this.details_panel.TabIndex = 8;
			this.details_panel.Resize += new System.EventHandler(this.details_panel_Resize);
			// 
			// action_filename
			// 
			this.action_filename.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.action_filename.Location = new System.Drawing.Point(8, 32);
			this.action_filename.Name = "action_filename";
			this.action_filename.Size = new System.Drawing.Size(152, 16);
			this.action_filename.TabIndex = 20;
			this.action_filename.TabStop = true;
			this.action_filename.Text = "Open File";
			this.action_filename.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.action_filename.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.action_filename_LinkClicked);
			// 
			// action_save
			// 
			this.action_save.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.action_save.Location = new System.Drawing.Point(16, 56);
			this.action_save.Name = "action_save";
			this.action_save.Size = new System.Drawing.Size(136, 16);
			this.action_save.TabIndex = 18;
			this.action_save.TabStop = true;
			this.action_save.Tag = "";
			this.action_save.Text = "Save To Computer...";
			this.action_save.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.action_save_LinkClicked);
			// 
			// action_opendomain
			// 
			this.action_opendomain.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.action_opendomain.Location = new System.Drawing.Point(16, 72);
			this.action_opendomain.Name = "action_opendomain";
			this.action_opendomain.Size = new System.Drawing.Size(96, 16);
			this.action_opendomain.TabIndex = 14;
			this.action_opendomain.TabStop = true;
			this.action_opendomain.Text = "Open Domain";
			this.action_opendomain.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.action_opendomain_LinkClicked);
			// 
			// details_close
			// 
			this.details_close.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(255)));
			this.details_close.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.details_close.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.details_close.ForeColor = System.Drawing.Color.Black;
			this.details_close.Location = new System.Drawing.Point(147, 3);
			this.details_close.Name = "details_close";
			this.details_close.Size = new System.Drawing.Size(16, 16);
			this.details_close.TabIndex = 7;
			this.details_close.Tag = "open";
			this.details_close.Text = "X";
			this.details_close.Click += new System.EventHandler(this.details_close_Click);
			// 
			// details_panel_header
			// 
			this.details_panel_header.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(255)));
			this.details_panel_header.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.details_panel_header.ForeColor = System.Drawing.Color.Black;
			this.details_panel_header.Location = new System.Drawing.Point(0, 0);
			this.details_panel_header.Name = "details_panel_header";
			this.details_panel_header.Size = new System.Drawing.Size(176, 24);
			this.details_panel_header.TabIndex = 0;
			this.details_panel_header.Text = "Perform Action";
			this.details_panel_header.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// expandTimer
			// 
			this.expandTimer.Interval = 25;
			this.expandTimer.Tick += new System.EventHandler(this.expandTimer_Tick);
			// 
			// FileDetails
			// 
			this.Controls.Add(this.details_panel);
			this.Name = "FileDetails";
			this.Size = new System.Drawing.Size(168, 96);
			this.Resize += new System.EventHandler(this.FileDetails_Resize);
			this.Load += new System.EventHandler(this.FileDetails_Load);
			this.details_panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private void FileDetails_Resize(object sender, System.EventArgs e)
		{
			details_panel.Size = Size;
		}

		private void details_panel_Resize(object sender, System.EventArgs e)
		{
			int pad = 3;
			// Keeps the close button pad pixels from the right edge; a 168 wide panel with a 16
			// wide button gives left 149.
			int left = details_panel.Width - details_close.Width - pad;
			details_close.Location = new Point(left, details_close.Location.Y);
			
			details_panel_header.Width = details_panel.Width;
			
			// Gives the filename link equal margins on both sides: 168 - 2 * 8 = 152.
			action_filename.Width = details_panel.Width - 2 *
					action_filename.Location.X;
		}
		
		private void startAnimation(int target)
		{
			int steps = 10;
			targetHeight = target;
			// Integer division; collapsed 24 to 96 gives step 7. A gap under 10 gives step 0,
			// which the tick handler treats as done and snaps to the target.
			step = (target - Height) / steps;
			expandTimer.Enabled = true;
			expandTimer.Start();
		}

		private void details_close_Click(object sender, System.EventArgs e)
		{
			if (details_close.Tag is string)
			{
				string state = (string) details_close.Tag;
				// The Tag holds the current state: "closed" expands, and anything else collapses
				// to the header's height.
				if (state.Equals("closed"))
				{
					startAnimation(96);
					details_close.Tag = "open";
					details_close.Text = "X";
				}
				else
				{
					startAnimation(details_panel_header.Height);
					details_close.Tag =	"closed";
					details_close.Text = "^";
				}
				// Runs at once, before any timer tick, so the control takes the panel's current
				// size while the timer changes Height afterwards.
				Size = details_panel.Size;
			}
		}

		private void action_filename_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Internet.OpenBrowser(selectedWebResult.getURL());
		}

		private void action_opendomain_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			string urlString = selectedWebResult.getDomain();
			Internet.OpenBrowser(urlString);
		}

		private void action_save_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			//save the file from the internet to the computer.
			DownloadFile download = new DownloadFile();


			//if the user chose a file location and we downloaded to it
			if (download.downloadFile(selectedWebResult.getURL()))
			{
				//show the screen, and return to where we are
				download.Show();
			}
		}
			
		private void action_print_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		private void action_similar_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
		}

		/// <summary>
		/// Method <c>setResult<c/> determines the result to be displayed in the details preview panel.
		/// </summary>
		/// <param name="inGenericResult"> the selected search result. </param>
		public override void setResult(Result inGenericResult)
		{
			selectedResult = inGenericResult;
			if (inGenericResult is WebResult)
			{
				selectedWebResult = (WebResult) inGenericResult;
			}
			else 
				selectedWebResult = null;
			
			bool hideActions = true;
			//make sure that it is a single web result and not a group
			if (selectedWebResult != null && selectedWebResult.isGroup() == false)
			{
				hideActions = false;
			}
			if (hideActions)
			{
				details_panel_header.Text = "No Actions";
				// Forcing "open" makes the following click always take the collapse branch,
				// whatever state the panel was in.
				details_close.Tag = "open";
				
				//then just close the panel since we won't have anything to show.
				details_close.Visible = false;
				details_close_Click(null, null);
			}
			else
			{
				details_panel_header.Text = "Perform Action";
				action_filename.Text = "Open " + selectedWebResult.getTitle();
				
				// The button is hidden only after a result with no actions, which left the panel
				// collapsed, so this click expands it back to 96.
				if (details_close.Visible == false)
					details_close_Click(null, null);

				details_close.Visible = true;
			}
			
		}

		private void FileDetails_Load(object sender, System.EventArgs e)
		{
		
		}

		private void expandTimer_Tick(object sender, System.EventArgs e)
		{
			bool done = false;
			
			//if moving down and the height has reached the target, then we are done
			if (step >= 0 && Height >= targetHeight)
			{
				done = true;		
			}
			//if moving up and the height is less than the target, then we're done.
			else if (step <= 0 && Height <= targetHeight)
			{
				done = true; 
			}
			
			if (done)
			{
				Height = targetHeight;
				expandTimer.Enabled = false;
				expandTimer.Stop();
			}
			else
			{
				//check if we will overrun by adjusting by step
				//we will set the height to exact target
				
				//if moving down
				if (step >= 0 && (Height + step) >= targetHeight)
				{
					Height = targetHeight;
				}
					//if moving up
					//it's okay if the step is zero,
					//because that means we won't move anyway
				else if (step <= 0 && (Height + step) <= targetHeight)
				{
					Height = targetHeight; 
				}
				else
				{
					Height += step;
				}

			}
			
			// Fires on every tick, the last one included, so the host can lay out again around the
			// new height.
			if (changeHeightHandler != null)
				changeHeightHandler();
			
		}
	}
}
