/*
 * Checks the call graph window's printing from start to end. The page setup dialog widens the left
 * margin. The preview's first page image is then scanned for ink in the margin, header, body and
 * footer bands. Finally the print job's PostScript output file is polled until it is complete and
 * searched for the file name. Preview and print come after page setup because both read the
 * margins it left behind. The finally block resets the shared default page setup so that later
 * tests start from fresh settings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SeqEdit.SequenceCallGraph;
using Xunit;

namespace SeqEdit.Tests
{
    public partial class CallGraphTests
    {
        // Whether any pixel in the rows and columns given of the page image is dark (text or rules drawn there).
        static bool Inked(Bitmap page, int top, int bottom, int left = 0, int right = int.MaxValue)
        {
            // The bounds are clamped to the image, so a right edge of int.MaxValue or a negative
            // top is allowed and GetPixel never goes out of range. Bottom and right are exclusive,
            // and a pixel counts as ink when its brightness is below 0.5 (white is 1.0).
            for (int y = System.Math.Max(0, top); y < System.Math.Min(page.Height, bottom); y++)
                for (int x = System.Math.Max(0, left); x < System.Math.Min(page.Width, right); x++)
                    if (page.GetPixel(x, y).GetBrightness() < 0.5f)
                        return true;
            // An empty band, where top is at or below bottom, finds nothing and returns false.
            return false;
        }

        // PAGE_SETUP: a left margin three times as wide, set in the page setup dialog, applies to what follows. PRINT_PREVIEW
        // draws the graph right of it, with the header (file name, date, rule) in the top margin and the footer in the bottom one. PRINT,
        // answered OK in the print dialog, sends the graph and its legend to the default printer: a PostScript job lands.
        [Fact]
        public void PageSetupPrintPreviewAndPrintWithHeaderAndFooter()
        {
            // The test expects the default printer to write its PostScript job to this fixed path.
            const string printout = "/tmp/seqedit-printout/out.ps";
            // The graph8- prefix keeps these files apart from the ones other tests write.
            SequenceFileDocument fileDoc = mForm.OpenSequenceFileDoc(WriteFiles("graph8-", false));
            SequenceCallGraphDocument graphDoc = ShowHierarchy(fileDoc);
            try
            {
                WithDialogs(() => DocTool(graphDoc, "PAGE_SETUP"), form =>
                {
                    // Only the form hosting the page setup dialog, found through its owner field,
                    // is answered; every other form passed in is ignored.
                    if (form.GetType().Name == "DialogForm" && MainFormHarness.Get(form, "owner") is PageSetupDialog dlg)
                    {
                        var left = (TextBox)MainFormHarness.Get(dlg, "textbox_left");
                        // Tripling the default value puts the margin near 300, which is the range
                        // asserted after the preview; for example, 100 becomes 300.
                        left.Text = (double.Parse(left.Text) * 3).ToString();
                        ((Button)MainFormHarness.Get(dlg, "button_ok")).PerformClick();
                    }
                });

                // These are filled by the callback and stay null and empty if no preview page ever
                // appears.
                Bitmap page = null;
                Rectangle margins = Rectangle.Empty;
                WithDialogs(() => DocTool(graphDoc, "PRINT_PREVIEW"), form =>
                {
                    var preview = form as PrintPreviewDialog;
                    var pages = preview == null ? null : (PreviewPageInfo[])MainFormHarness.Get(preview.PrintPreviewControl, "page_infos");
                    // The callback can run more than once, so it waits for a rendered page and
                    // keeps only the first one it sees.
                    if (pages == null || pages.Length == 0 || page != null)
                        return;
                    // The image is copied so the test still has its own bitmap after the preview
                    // is closed.
                    page = new Bitmap(pages[0].Image);
                    PageSettings settings = preview.Document.DefaultPageSettings;
                    // This is the area inside the margins. For example, with an 850 by 1100 page
                    // and margins of 300, 100, 100 and 100, it is (300, 100, 450, 900) with Bottom
                    // 1000. The asserts below compare these values directly with pixel positions
                    // in the preview image.
                    margins = new Rectangle(settings.Margins.Left, settings.Margins.Top, settings.Bounds.Width - settings.Margins.Left - settings.Margins.Right, settings.Bounds.Height - settings.Margins.Top - settings.Margins.Bottom);
                    preview.Close();
                });
                Assert.NotNull(page);
                Assert.InRange(margins.Left, 290, 310);
                // Stopping one column short of the margin leaves a pixel of slack at the edge of
                // the graph.
                Assert.False(Inked(page, 0, page.Height, 0, margins.Left - 1), "left of the margin");
                Assert.True(Inked(page, 0, margins.Top), "header");
                // The two pixel insets keep the header and footer rules at the margin lines out of
                // the graph band.
                Assert.True(Inked(page, margins.Top + 2, margins.Bottom - 2), "graph");
                Assert.True(Inked(page, margins.Bottom + 2, page.Height), "footer");

                // The earlier timestamp is recorded so that an output file left by a previous run
                // is not taken for this job; MinValue stands in when there is no file.
                System.DateTime before = System.IO.File.Exists(printout) ? System.IO.File.GetLastWriteTimeUtc(printout) : System.DateTime.MinValue;
                var answered = new List<string>();
                WithDialogs(() => DocTool(graphDoc, "PRINT"), form =>
                {
                    // The answered list makes sure the print dialog is accepted only once, even if
                    // the callback sees it again.
                    if (form.GetType().Name == "DialogForm" && MainFormHarness.Get(form, "owner") is PrintDialog dlg && !answered.Contains("print"))
                    {
                        answered.Add("print");
                        ((Button)MainFormHarness.Get(dlg, "accept_button")).PerformClick();
                    }
                });
                // This proves the print dialog came up and was accepted exactly once.
                Assert.Equal(new[] { "print" }, answered);
                System.Func<string> job = () =>
                {
                    // The lambda returns "" until the file is newer than before; an IOException
                    // while the spooler is still writing also counts as not ready.
                    try { return System.IO.File.GetLastWriteTimeUtc(printout) > before ? System.IO.File.ReadAllText(printout) : ""; }
                    catch (System.IO.IOException) { return ""; }
                };
                System.DateTime end = System.DateTime.Now.AddSeconds(20);
                string ps;
                // The loop polls every 50 ms until the PostScript end marker %%EOF appears or 20
                // seconds pass, and DoEvents keeps the form's messages running meanwhile.
                while (!(ps = job()).Contains("%%EOF") && System.DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                // A PostScript file begins with %!PS, so a job that never arrived, leaving "",
                // fails here.
                Assert.StartsWith("%!PS", ps);
                // The page's text runs, glyph by glyph in the PostScript's TJ arrays, hold the header's file name.
                string text = string.Concat(Regex.Matches(ps, @"\[(.*?)\]\s*TJ", RegexOptions.Singleline).Cast<Match>()
                    .SelectMany(m => Regex.Matches(m.Groups[1].Value, @"\(((?:\\.|[^\\)])*)\)").Cast<Match>().Select(g => g.Groups[1].Value)));
                // Each TJ array's parenthesised strings, with backslash escapes kept, are joined
                // in order. For example, [(gra) 12 (ph8-a.seq)] TJ gives graph8-a.seq.
                Assert.Contains("graph8-a.seq", text);
                // No modal dialog may still be open once printing ends.
                Assert.Empty(Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal));
            }
            finally
            {
                // DefaultPageSetupInfo is static, so the tripled margin would otherwise carry into
                // the next graph window; it is reset to a new PrintDocument's settings.
                SequenceCallGraphDocument.DefaultPageSetupInfo = new PageSetupInfo(new PrintDocument());
                Close(graphDoc, fileDoc);
            }
        }
    }
}
