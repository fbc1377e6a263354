// Stand-in for the host program's plug-in library SearchLibrary, which cannot be had:
// web access, the settings store and the download window, with only the members the plug-ins call.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SearchLibrary.Common
{
	public class Internet
	{
		/// <summary>
		/// Reads the whole answer of an HTTP GET into memory; null when the request fails.
		/// </summary>
		public static Stream getOnlineStream(string url)
		{
			try
			{
				using (WebResponse response = WebRequest.Create(url).GetResponse())
				using (Stream stream = response.GetResponseStream())
				{
					MemoryStream copy = new MemoryStream();
					stream.CopyTo(copy);
					copy.Position = 0;
					return copy;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Stands in for the user's browser: names the address on standard output.
		/// </summary>
		public static void OpenBrowser(string url)
		{
			Console.WriteLine("OpenBrowser: " + url);
		}
	}

	/// <summary>
	/// Settings of one plug-in under HKCU\Software\SearchLibrary\name; ints stay ints, any other
	/// value is stored as its string.
	/// </summary>
	public class RegistryAccess
	{
		private RegistryKey key;

		public bool openRegistry(string name)
		{
			try
			{
				key = Registry.CurrentUser.CreateSubKey(@"Software\SearchLibrary\" + name);
			}
			catch (Exception)
			{
				key = null;
			}
			return key != null;
		}

		public object getSetting(string setting)
		{
			return key.GetValue(setting);
		}

		public void writeSetting(string setting, object value)
		{
			key.SetValue(setting, value is int ? value : value.ToString());
		}

		public void closeRegistry()
		{
			key.Close();
			key = null;
		}
	}

	/// <summary>
	/// Saves a file from the web where the user chooses and, once shown, says where it went.
	/// </summary>
	public class DownloadFile : Form
	{
		private Label savedLabel = new Label();

		public DownloadFile()
		{
			Text = "Download Finished";
			Size = new Size(400, 100);
			savedLabel.Dock = DockStyle.Fill;
			Controls.Add(savedLabel);
		}

		public bool downloadFile(string url)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.FileName = Path.GetFileName(new Uri(url).LocalPath);
			if (dialog.ShowDialog() != DialogResult.OK)
				return false;
			Stream stream = Internet.getOnlineStream(url);
			if (stream == null)
				return false;
			using (FileStream file = File.Create(dialog.FileName))
				stream.CopyTo(file);
			savedLabel.Text = "Saved to " + dialog.FileName;
			return true;
		}
	}

	public class WordCount
	{
		public string word;
		public int count;

		public WordCount(string inWord, int inCount)
		{
			word = inWord;
			count = inCount;
		}
	}
}
