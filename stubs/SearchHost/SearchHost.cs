// Stand-in for the host program the plug-ins are made for, which cannot be had: one short example
// that loads a plug-in dll, shows its search bar and details panel, and lists its results in
// groups of rows under a header strip, with the plug-in's options and info panels in a menu.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SearchLibrary;
using SearchLibrary.GUI;
using SearchLibrary.Plugin;

public class SearchHost : Form
{
	private PluginInterface pluginInterface;
	private SearchPluginWrapper plugin;
	private SearchComponent component;
	private SearchBar bar;
	private SearchDetails details;
	private Panel leftPanel = new Panel();
	private ComboBox groupBox = new ComboBox();
	private Panel headerStrip = new Panel();
	private FlowLayoutPanel resultsPanel = new FlowLayoutPanel();
	private Label status = new Label();
	private ArrayList rows = new ArrayList();

	[STAThread]
	public static void Main(string[] args)
	{
		string dll = Path.GetFullPath(args[0]);
		Type type = Assembly.LoadFrom(dll).GetType("ThisPluginInterface");
		PluginInterface pi = (PluginInterface)Activator.CreateInstance(type);
		pi.setDirectory(Path.GetDirectoryName(dll));
		Application.Run(new SearchHost(pi));
	}

	public SearchHost(PluginInterface inPluginInterface)
	{
		pluginInterface = inPluginInterface;
		Text = pluginInterface.getPluginTitle();
		Size = new Size(1100, 760);
		plugin = pluginInterface.getPlugin();
		component = plugin.getSearchComponent();
		bar = plugin.getSearchBar();
		details = plugin.getSearchDetails();

		leftPanel.Dock = DockStyle.Left;
		leftPanel.Width = 220;
		leftPanel.AutoScroll = true;
		bar.SetBounds(0, 0, 200, bar.Height);
		bar.Resize += delegate { layoutLeft(); };
		leftPanel.Controls.Add(bar);
		if (details != null)
		{
			details.Width = 200;
			details.changeHeightHandler = new SearchDetails.ChangeHeightHandler(layoutLeft);
			leftPanel.Controls.Add(details);
		}
		layoutLeft();

		Panel top = new Panel();
		top.Dock = DockStyle.Top;
		top.Height = 56;
		Label groupLabel = new Label();
		groupLabel.Text = "Group by";
		groupLabel.SetBounds(4, 8, 60, 20);
		groupBox.DropDownStyle = ComboBoxStyle.DropDownList;
		groupBox.SetBounds(64, 4, 160, 20);
		foreach (string grouping in component.getGroupings())
			groupBox.Items.Add(grouping);
		groupBox.SelectedIndexChanged += delegate { component.setGrouping((string)groupBox.SelectedItem); };
		groupBox.SelectedItem = component.groupingByStr;
		headerStrip.SetBounds(0, 32, 2000, 24);
		headerStrip.ContextMenu = new ContextMenu();
		headerStrip.ContextMenu.Popup += new EventHandler(headerMenuPopup);
		top.Controls.Add(groupLabel);
		top.Controls.Add(groupBox);
		top.Controls.Add(headerStrip);

		resultsPanel.Dock = DockStyle.Fill;
		resultsPanel.FlowDirection = FlowDirection.TopDown;
		resultsPanel.WrapContents = false;
		resultsPanel.AutoScroll = true;
		resultsPanel.BackColor = Color.White;
		resultsPanel.Resize += delegate { foreach (Control c in resultsPanel.Controls) c.Width = rowWidth(); };
		status.Dock = DockStyle.Bottom;
		status.Height = 20;

		MenuItem options = new MenuItem("Options...", new EventHandler(showOptions));
		options.Enabled = pluginInterface.getOptionsPanel() != null;
		MenuItem info = new MenuItem("Info...", new EventHandler(showInfo));
		info.Enabled = pluginInterface.getInfoPanel() != null;
		Menu = new MainMenu(new MenuItem[] { new MenuItem("Plug-in", new MenuItem[] { options, info }) });

		Controls.Add(resultsPanel);
		Controls.Add(top);
		Controls.Add(status);
		Controls.Add(leftPanel);
		buildHeaders();

		Load += delegate
		{
			// The plug-in raises these from its search thread, so each moves to the UI thread.
			plugin.setResultsChangedHandler(delegate { BeginInvoke(new MethodInvoker(showResults)); });
			plugin.setSearchStartedHandler(delegate { BeginInvoke(new MethodInvoker(delegate { status.Text = "Searching..."; })); });
			plugin.setSearchFinishedHandler(delegate { BeginInvoke(new MethodInvoker(searchFinished)); });
		};
		FormClosing += delegate
		{
			bar.closingNow();
			component.closingNow();
		};
	}

	private void layoutLeft()
	{
		if (details != null)
			details.Location = new Point(0, bar.Bottom);
	}

	private int rowWidth()
	{
		return resultsPanel.ClientSize.Width - 24;
	}

	private ArrayList visibleHeaders()
	{
		ArrayList visible = new ArrayList();
		foreach (Header h in component.getColumnHeaders())
		{
			if (h.visible)
				visible.Add(h);
		}
		return visible;
	}

	/// <summary>
	/// One button per visible header at its width; a click sorts by it, a second click flips the order.
	/// </summary>
	private void buildHeaders()
	{
		headerStrip.Controls.Clear();
		int left = 0;
		foreach (Header h in visibleHeaders())
		{
			Button button = new Button();
			button.Text = h.name;
			button.SetBounds(left, 0, h.width, 24);
			Header header = h;
			button.Click += delegate
			{
				if (component.getSortBy() == header)
					component.sortDesc = !component.sortDesc;
				component.sortResultsBy(header);
			};
			headerStrip.Controls.Add(button);
			left += h.width + 3;
		}
		foreach (Row row in rows)
			row.setHeaders(visibleHeaders());
	}

	private void headerMenuPopup(object sender, EventArgs e)
	{
		headerStrip.ContextMenu.MenuItems.Clear();
		foreach (Header h in component.getColumnHeaders())
		{
			Header header = h;
			MenuItem item = new MenuItem(h.name, delegate
			{
				header.visible = !header.visible;
				buildHeaders();
				showResults();
			});
			item.Checked = h.visible;
			headerStrip.ContextMenu.MenuItems.Add(item);
		}
	}

	/// <summary>
	/// A caption per group that shows or hides its rows; rows are reused, since disposing a row
	/// cancels its result's thumbnail download.
	/// </summary>
	private void showResults()
	{
		ArrayList groups = component.getLastResults();
		resultsPanel.SuspendLayout();
		foreach (Control c in resultsPanel.Controls)
		{
			if (!(c is Row))
				c.Dispose();
		}
		resultsPanel.Controls.Clear();
		int used = 0;
		if (groups != null)
		{
			foreach (Grouping g in groups)
			{
				Button caption = new Button();
				caption.Text = (g.showGroup ? "- " : "+ ") + g.groupingName + " (" + g.results.Count + ")";
				caption.TextAlign = ContentAlignment.MiddleLeft;
				caption.Size = new Size(rowWidth(), 24);
				Grouping grouping = g;
				caption.Click += delegate
				{
					grouping.showGroup = !grouping.showGroup;
					showResults();
				};
				resultsPanel.Controls.Add(caption);
				if (!g.showGroup)
					continue;
				foreach (Result r in g.results)
				{
					if (used == rows.Count)
						rows.Add(newRow());
					Row row = (Row)rows[used++];
					row.setResult(r);
					resultsPanel.Controls.Add(row);
				}
			}
		}
		resultsPanel.ResumeLayout();
	}

	private Row newRow()
	{
		Row row = plugin.getNewRow();
		row.Width = rowWidth();
		row.setHeaders(visibleHeaders());
		row.itemSelectedHandler = delegate(Result r)
		{
			if (details != null)
				details.setResult(r);
		};
		return row;
	}

	private void searchFinished()
	{
		int count = 0;
		if (component.getLastResults() != null)
		{
			foreach (Grouping g in component.getLastResults())
				count += g.results.Count;
		}
		status.Text = count + " results";
		showResults();
	}

	private void showPanel(UserControl panel, string title)
	{
		Form dialog = new Form();
		dialog.Text = title;
		Button close = new Button();
		close.Text = "Close";
		close.Dock = DockStyle.Bottom;
		close.DialogResult = DialogResult.OK;
		dialog.CancelButton = close;
		dialog.ClientSize = new Size(panel.Width, panel.Height + close.Height);
		panel.Dock = DockStyle.Fill;
		dialog.Controls.Add(panel);
		dialog.Controls.Add(close);
		dialog.ShowDialog(this);
	}

	private void showOptions(object sender, EventArgs e)
	{
		showPanel(pluginInterface.getOptionsPanel(), "Options");
		component.reloadOptions();
		buildHeaders();
	}

	private void showInfo(object sender, EventArgs e)
	{
		showPanel(pluginInterface.getInfoPanel(), "Info");
	}
}
