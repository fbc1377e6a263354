// Stand-in for the host program's plug-in library SearchLibrary, which cannot be had:
// column headers, groupings, the filter chooser and the result row, with only the members the
// plug-ins and the example host call.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace SearchLibrary.GUI
{
	/// <summary>
	/// A result column: provideMatch gives what the row shows, provideComparatorMatch what it sorts by.
	/// </summary>
	public abstract class Header
	{
		public string name;
		public int width;
		public bool visible;
		public bool providesString = true;

		public abstract object provideMatch(Result inResult);

		public virtual object provideComparatorMatch(Result inResult)
		{
			return provideMatch(inResult);
		}

		public bool isString()
		{
			return providesString;
		}
	}

	/// <summary>
	/// The rank column: shows the relevance as text and sorts by it as a number.
	/// </summary>
	public class HeaderRelevance : Header
	{
		public HeaderRelevance(string inName, int inWidth, bool inVis)
		{
			name = inName;
			width = inWidth;
			visible = inVis;
		}

		public override object provideMatch(Result inResult)
		{
			return inResult.relevance.ToString();
		}

		public override object provideComparatorMatch(Result inResult)
		{
			return inResult.relevance;
		}
	}

	public class Grouping
	{
		public string groupingName;
		public Image icon;
		public ArrayList results;
		public bool showGroup;

		public Grouping(string inName, Image inIcon, ArrayList inResults, bool inShown)
		{
			groupingName = inName;
			icon = inIcon;
			results = inResults;
			showGroup = inShown;
		}
	}

	/// <summary>
	/// A check box for each filter type, ticked while the type is allowed.
	/// </summary>
	public class FilterChooser : UserControl
	{
		public delegate void StateChangeHandler();

		private StateChangeHandler stateChangeHandler;
		private ArrayList boxes = new ArrayList();

		public void setStateChangeHandler(StateChangeHandler inHandler)
		{
			stateChangeHandler = inHandler;
		}

		public void setFilterTypes(ArrayList inTypes)
		{
			SuspendLayout();
			foreach (CheckBox box in boxes)
			{
				Controls.Remove(box);
				box.Dispose();
			}
			boxes.Clear();
			int y = 0;
			foreach (FilterType ft in inTypes)
			{
				CheckBox box = new CheckBox();
				box.Tag = ft;
				box.Checked = ft.allowed;
				box.SetBounds(8, y, Width - 8, 20);
				box.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
				box.CheckedChanged += new EventHandler(boxChanged);
				Controls.Add(box);
				boxes.Add(box);
				y += box.Height;
			}
			Height = y;
			updateTypeCounts();
			ResumeLayout();
		}

		public void setAll(bool inAllowed)
		{
			foreach (CheckBox box in boxes)
				box.Checked = inAllowed;
		}

		public void updateTypeCounts()
		{
			foreach (CheckBox box in boxes)
			{
				FilterType ft = (FilterType) box.Tag;
				box.Text = ft.name + " (" + ft.count + ")";
			}
		}

		private void boxChanged(object sender, EventArgs e)
		{
			CheckBox box = (CheckBox) sender;
			((FilterType) box.Tag).setAllowed(box.Checked);
			if (stateChangeHandler != null)
				stateChangeHandler();
		}
	}

	/// <summary>
	/// A result row; the plug-in's own row lays out the columns.
	/// </summary>
	public class Row : UserControl
	{
		public delegate void ItemSelectedHandler(Result inResult);

		public Result currentResult;
		public int splitterWidth = 3;
		public Color normalColour = Color.White;
		public ItemSelectedHandler itemSelectedHandler;

		public virtual void setResult(Result inResult)
		{
			currentResult = inResult;
		}

		public virtual void headersResized()
		{
		}

		public virtual void setRowHeight1(int inHeight)
		{
		}

		public virtual void setHeaders(ArrayList inHeaders)
		{
		}

		public virtual bool equals(object inResult)
		{
			return inResult == currentResult;
		}

		protected void Row_MouseMove_1(object sender, MouseEventArgs e)
		{
			BackColor = Color.FromArgb(198, 236, 255);
		}

		protected void Row_MouseLeave(object sender, EventArgs e)
		{
			BackColor = normalColour;
		}
	}
}
