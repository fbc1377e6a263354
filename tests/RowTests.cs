/*
 * Drives a media DisplayRow inside a shown form. row() wires it like the host does, with only the
 * visible headers and with selection passed to the details panel, then pumps messages so the
 * controls exist. The tests read the row's children by position: 1 is the blurb, 2 the thumbnail
 * label, 3 the title, 4 the dimensions and 5 the size. They stand in for the mouse by calling the
 * protected Control.OnMouseDown through reflection.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SearchLibrary;
using SearchLibrary.GUI;
using SearchLibrary.Plugin;
using WebMediaSearchPlugin;
using Xunit;

public class RowTests
{
    // Wires a row as the host does: visible headers, and selection into the details panel.
    internal static Row row(SearchPluginWrapper plugin, out Form form)
    {
        ArrayList visible = new ArrayList();
        foreach (Header h in plugin.getSearchComponent().getColumnHeaders())
            if (h.visible)
                visible.Add(h);
        Row r = plugin.getNewRow();
        r.Width = 900;
        r.setHeaders(visible);
        r.itemSelectedHandler = delegate(Result selected) { plugin.getSearchDetails().setResult(selected); };
        form = new Form();
        form.Controls.Add(r);
        form.Controls.Add(plugin.getSearchDetails());
        form.Show();
        // Processes the messages queued by Show so the row and details are laid out before any
        // assertion.
        Application.DoEvents();
        return r;
    }

    private static WebResult withThumbnail(string url)
    {
        WebResult r = MediaRuleTests.result(url, 640, 480, 2048, "Image");
        r.setThumbnailWidth("120");
        r.setThumbnailHeight("90");
        // The image is set directly, so the row has a thumbnail without any download.
        r.setThumbnailImage(new Bitmap(120, 90));
        return r;
    }

    [Fact]
    public void RowShowsColumnsAndThumbnailAlsoWhenReused()
    {
        PluginInterface pi;
        Form form;
        Row r = row(LoadTests.load(typeof(WebResult), out pi), out form);
        r.setResult(withThumbnail("http://a.example/first.png"));
        Label preview = (Label)r.Controls[2];
        Assert.Equal("title http://a.example/first.png", r.Controls[3].Text);
        Assert.Equal("640x480", r.Controls[4].Text);
        // 2048 bytes shows as 2 KB.
        Assert.Equal("2 KB", r.Controls[5].Text);
        Assert.True(preview.Visible);
        Assert.NotNull(preview.Image);

        // Reuses the same row, as the host does, and the thumbnail label must stay visible with an
        // image.
        r.setResult(withThumbnail("http://a.example/second.png"));
        Assert.Equal("title http://a.example/second.png", r.Controls[3].Text);
        Assert.True(preview.Visible);
        Assert.NotNull(preview.Image);
        form.Close();
    }

    [Fact]
    public void ClickSelectsIntoTheDetailsAndDoubleClickOpensTheUrl()
    {
        PluginInterface pi;
        Form form;
        SearchPluginWrapper plugin = LoadTests.load(typeof(WebResult), out pi);
        Row r = row(plugin, out form);
        WebResult result = withThumbnail("http://a.example/moon.png");
        r.setResult(result);
        MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
        // A single click (clicks = 1) only selects the result into the details panel.
        mouseDown.Invoke(r, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
        Assert.Same(result, plugin.getSearchDetails().selectedResult);
        // The details action label reads "Open " followed by the result's title.
        Assert.Equal("Open title http://a.example/moon.png", plugin.getSearchDetails().Controls.Find("action_filename", true)[0].Text);

        // Opening a URL writes an OpenBrowser line to standard output here, so the test captures
        // Console.Out. The finally block restores it even if an invocation throws.
        TextWriter stdout = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            mouseDown.Invoke(r, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) });
            // The blurb opens it too, once a double click.
            mouseDown.Invoke(r.Controls[1], new object[] { new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0) });
        }
        finally
        {
            Console.SetOut(stdout);
        }
        string opened = "OpenBrowser: http://a.example/moon.png" + Environment.NewLine;
        // Two double clicks, one on the row and one on the blurb, give exactly two identical
        // lines.
        Assert.Equal(opened + opened, output.ToString());
        form.Close();
    }
}
