/*
 * Each test runs the whole main window through Ui.Run on its own UI thread, logs in through a
 * dialog answer, and then works the window's controls by name, checking rows, labels and written
 * files. The answers after the script are used in turn, one for each dialog that opens, so their
 * order must match the dialogs the script brings up, and every answer must be used. The tests
 * share the state of the service at ServiceUrl, so each test that uploads files also deletes them,
 * and the others still see twelve.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace RapMan.Tests
{
    /// <summary>
    /// One test a job of the main window, against the stand-in in stubs/ with its twelve files.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Logs in as demo with the accepted password; most tests pass it as the answer to the
        /// first Login dialog.
        /// </summary>
        static readonly Action<Form> LogIn = Ui.LogIn("secret");

        /// <summary>
        /// Found by name anywhere under the form; Single requires exactly one match.
        /// </summary>
        static ListView List(Form main) => Ui.Get<ListView>(main, "lstFiles");

        /// <summary>
        /// Column 0 is the item's own text, the file id, and column 1 is the file name; values come
        /// in the current display order.
        /// </summary>
        static string[] Column(Form main, int column) => List(main).Items.Cast<ListViewItem>().Select(li => li.SubItems[column].Text).ToArray();

        /// <summary>
        /// li.Text is column 0, so this returns file ids, not names.
        /// </summary>
        static string[] Checked(Form main) => List(main).CheckedItems.Cast<ListViewItem>().Select(li => li.Text).ToArray();

        /// <summary>
        /// Matches rows by file name in column 1 and only ever checks them. Setting Checked raises
        /// the list's check events just as a click does, and the auto-select test depends on that.
        /// </summary>
        static void Check(Form main, params string[] names)
        {
            foreach (ListViewItem li in List(main).Items)
                if (names.Contains(li.SubItems[1].Text)) li.Checked = true;
        }

        [Fact]
        public void LoginIsAskedUntilTheServiceAcceptsIt()
        {
            string refusal = null;
            // The answers go in order: the first Login dialog is closed unanswered and must
            // reappear, a wrong password brings a message box, and the Login dialog still open
            // behind it then gets the right password.
            Ui.Run(main => Assert.Equal(12, List(main).Items.Count),
                dialog => dialog.Close(), Ui.LogIn("wrong"), box => refusal = Ui.Answer(box, "OK"), LogIn);
            // The box shows the service's refusal text with the "ERROR: " prefix removed.
            Assert.Contains("Login failed", refusal);
        }

        [Fact]
        public void ListShowsTheAccountsFilesByName()
        {
            Ui.Run(main =>
            {
                // The rows are in file-name order ignoring case, not id order: holiday_photos.zip
                // comes first, and the Night_of_the_Living_Dead ids 1001 to 1003 follow
                // Metropolis's 1004.
                Assert.Equal(new[] { "holiday_photos.zip", "Metropolis.part1.rar", "Metropolis.part2.rar",
                    "Night_of_the_Living_Dead.part1.rar", "Night_of_the_Living_Dead.part2.rar", "Night_of_the_Living_Dead.part3.rar",
                    "Nosferatu.part1.rar", "Nosferatu.part2.rar", "readme.txt",
                    "The_General.part1.rar", "The_General.part2.rar", "The_General.part3.rar" }, Column(main, 1));
                ListViewItem row = List(main).Items[1];
                // The first nine columns are the HostedFile fields in declared order, from fileid
                // through killcode. The two empty columns that follow are the IMDB title and URL,
                // columns 9 and 10.
                Assert.Equal(new[] { "1004", "Metropolis.part1.rar", "b1", "1", "7", "204800", "0", "2026-12-01 09:10", "k1004", "", "" },
                    row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
                // No IMDB URL is filled before a lookup.
                Assert.All(Column(main, 10), Assert.Empty);
                // This wording is pinned; after a search the label reads "Total Files: n" instead.
                Assert.Equal("Total File(s): 12", Ui.Get<Label>(main, "lblTotalFiles").Text);
            }, LogIn);
        }

        [Fact]
        public void HeaderClickSortsAscendingThenDescending()
        {
            Ui.Run(main =>
            {
                // OnColumnClick is protected, so it is called through reflection to raise
                // ColumnClick as a header click would.
                MethodInfo click = typeof(ListView).GetMethod("OnColumnClick", BindingFlags.Instance | BindingFlags.NonPublic);
                click.Invoke(List(main), new object[] { new ColumnClickEventArgs(5) });
                // Column 5 is sizekb. As text "51200" would sort before "850";
                // ListViewColumnSorter parses both as numbers, so 850 comes before 51200.
                Assert.Equal(new[] { "2", "850", "51200" }, Column(main, 5).Take(3));
                // A second click on the same column turns the order to descending.
                click.Invoke(List(main), new object[] { new ColumnClickEventArgs(5) });
                // The three 512000 rows tie, so only their values are checked, not which rows they
                // are.
                Assert.Equal(new[] { "512000", "512000", "512000", "204800" }, Column(main, 5).Take(4));
            }, LogIn);
        }

        [Fact]
        public void FindKeepsMatchingRowsAndColoursTheBox()
        {
            Ui.Run(main =>
            {
                TextBox find = Ui.Get<TextBox>(main, "txtSearch");
                // Setting Text raises TextChanged, so the filter runs before the next line.
                // "NIGHT" matches the three lower-case Night parts, so matching ignores case.
                find.Text = "NIGHT";
                Assert.Equal(3, List(main).Items.Count);
                Assert.Equal(Color.White, find.BackColor);
                // The count is of the rows shown.
                Assert.Equal("Total Files: 3", Ui.Get<Label>(main, "lblTotalFiles").Text);
                // No file name contains "zzz", so the list empties and the box turns DeepPink.
                find.Text = "zzz";
                Assert.Empty(List(main).Items);
                Assert.Equal(Color.DeepPink, find.BackColor);
            }, LogIn);
        }

        [Fact]
        public void SelectAllThenClearSelection()
        {
            Ui.Run(main =>
            {
                // One button does both jobs; its text names the action of its next click.
                Button button = Ui.Get<Button>(main, "btnSelectClear");
                button.PerformClick();
                Assert.Equal(12, List(main).CheckedItems.Count);
                Assert.Equal("Clear Selection", button.Text);
                button.PerformClick();
                Assert.Empty(List(main).CheckedItems);
                Assert.Equal("Select All", button.Text);
            }, LogIn);
        }

        [Fact]
        public void CheckingOnePartChecksItsOtherPartsWhileAutoSelectIsOn()
        {
            Ui.Run(main =>
            {
                // Checking part 2 checks every part with the same name before ".partN", ids 1001
                // to 1003.
                Check(main, "Night_of_the_Living_Dead.part2.rar");
                Assert.Equal(new[] { "1001", "1002", "1003" }, Checked(main));
                // Row 3 is Night part 1; unchecking any one part unchecks the whole group.
                List(main).Items[3].Checked = false;
                Assert.Empty(Checked(main));
                // Auto-select starts on, so this click turns it off.
                Ui.Menu(main, "mnuAutoSelectParts");
                Check(main, "Metropolis.part1.rar");
                // Metropolis part 2, id 1005, now stays unchecked.
                Assert.Equal(new[] { "1004" }, Checked(main));
            }, LogIn);
        }
    
        [Fact]
        public void DeleteSelectedDeletesTheCheckedFilesAtTheService()
        {
            // Uploaded before the run, so the list holds 14 rows at login.
            Ui.Service("upload", "filename", "Trash.part1.rar", "sizekb", "10");
            Ui.Service("upload", "filename", "Trash.part2.rar", "sizekb", "10");
            Ui.Run(main =>
            {
                // Auto-select adds part 2, which gives two checked rows.
                Check(main, "Trash.part1.rar");
                Assert.Equal(2, Checked(main).Length);
                // The queue has no answer left after login, so the delete must open no dialog;
                // otherwise the run would block until the 60-second limit.
                Ui.Get<Button>(main, "btnDeleteSelected").PerformClick();
                Assert.Equal(12, List(main).Items.Count);
                Assert.DoesNotContain(Column(main, 1), name => name.StartsWith("Trash"));
            }, LogIn);
            // Asked directly after the run, to show the files are gone at the service and not just
            // from the window.
            Assert.DoesNotContain("Trash", Ui.Service("listfiles"));
        }

        [Fact]
        public void RefreshListShowsChangesMadeAtTheService()
        {
            Ui.Run(main =>
            {
                // The upload answers the new file's id and kill code, separated by a tab; Trim
                // drops the line end.
                string[] added = Ui.Service("upload", "filename", "New_Upload.rar", "sizekb", "5").Trim().Split('\t');
                // The window shows changes made at the service only after Refresh.
                Ui.Get<Button>(main, "btnRefresh").PerformClick();
                Assert.Contains("New_Upload.rar", Column(main, 1));
                // Deleting the upload at the service brings it back to the twelve files the other
                // tests expect.
                Ui.Service("deletefile", "fileid", added[0], "killcode", added[1]);
                Ui.Get<Button>(main, "btnRefresh").PerformClick();
                Assert.Equal(12, List(main).Items.Count);
            }, LogIn);
        }

        [Fact]
        public void ImdbResolveFillsTheCheckedGroupsColumns()
        {
            Ui.Run(main =>
            {
                Check(main, "Metropolis.part1.rar");
                // The IMDB button asks a question, which the "Yes" answer after LogIn answers.
                Ui.Get<Button>(main, "btnIMDB").PerformClick();
                string url = System.Configuration.ConfigurationManager.AppSettings["ImdbUrl"] + "title/tt9000004/";
                // Only rows 1 and 2, the checked Metropolis group, get the title, built as title
                // plus the year in brackets.
                Assert.Equal(new[] { "", "Metropolis (1927)", "Metropolis (1927)", "" }, Column(main, 9).Take(4));
                Assert.Equal(new[] { "", url, url, "" }, Column(main, 10).Take(4));
            }, LogIn, box => Ui.Answer(box, "Yes"));
        }

        [Fact]
        public void ExportWritesEachGroupThroughTheTemplate()
        {
            // Two output paths, one per export, typed into the save dialogs by the SaveAs answers.
            string text = Path.GetTempFileName() + ".txt", html = Path.GetTempFileName() + ".htm";
            string imdb = System.Configuration.ConfigurationManager.AppSettings["ImdbUrl"] + "title/";
            Ui.Run(main =>
            {
                // One IMDB run resolves both checked groups and takes the single "Yes" answer.
                Check(main, "Metropolis.part1.rar", "Nosferatu.part1.rar");
                Ui.Get<Button>(main, "btnIMDB").PerformClick();
                // The General has no IMDB values yet: the export looks it up itself.
                Check(main, "The_General.part1.rar", "readme.txt");
                // The answers run in order: the editor gets a plain-text template, and the first
                // export's save dialog gets the text path. The second round uses the HTML template
                // and the HTML path.
                Ui.Menu(main, "exportTemplateEditorToolStripMenuItem");
                Ui.Get<Button>(main, "btnExport").PerformClick();
                Ui.Menu(main, "exportTemplateEditorToolStripMenuItem");
                Ui.Get<Button>(main, "btnExport").PerformClick();
            }, LogIn, box => Ui.Answer(box, "Yes"),
                Ui.Edit("%FILENAME% | %IMDB_TITLE% | %IMDB_URL% (%SIZE%)\n%URL%", false), f => Ui.SaveAs(f, text),
                Ui.Edit("%FILENAME% | %IMDB_TITLE% (%SIZE%)\n%URL%", true), f => Ui.SaveAs(f, html));

            // Groups come out in list order, not check order, and the unchecked holiday_photos.zip
            // is left out. %FILENAME% is the group name, without ".partN.rar" and with spaces for
            // underscores, and %SIZE% is given in KB, MB or GB. %URL% becomes each part's link on
            // its own line, and a blank line ends each group. readme.txt has no IMDB values, so
            // both placeholders are empty.
            Assert.Equal("Metropolis | Metropolis (1927) | " + imdb + "tt9000004/ (350MB)\n" +
                "http://rapidshare.com/files/1004/Metropolis.part1.rar\nhttp://rapidshare.com/files/1005/Metropolis.part2.rar\n\n" +
                "Nosferatu | Nosferatu (1922) | " + imdb + "tt9000008/ (192MB)\n" +
                "http://rapidshare.com/files/1009/Nosferatu.part1.rar\nhttp://rapidshare.com/files/1010/Nosferatu.part2.rar\n\n" +
                "readme.txt |  |  (2KB)\nhttp://rapidshare.com/files/1012/readme.txt\n\n" +
                "The General | The General (1926) | " + imdb + "tt9000006/ (1GB)\n" +
                "http://rapidshare.com/files/1006/The_General.part1.rar\nhttp://rapidshare.com/files/1007/The_General.part2.rar\n" +
                "http://rapidshare.com/files/1008/The_General.part3.rar\n\n", File.ReadAllText(text));
            string page = File.ReadAllText(html);
            // Four groups make four DIV openings; splitting on the opening gives one more piece
            // than there are openings.
            Assert.Equal(4, page.Split(new[] { "<DIV style=\"font-family:verdana;\">\n" }, StringSplitOptions.None).Length - 1);
            // In HTML each line ends with <BR>, and each link sits in an anchor whose text is the
            // URL itself.
            Assert.Contains("<DIV style=\"font-family:verdana;\">\nNosferatu | Nosferatu (1922) (192MB)<BR>\n" +
                "<a href=\"http://rapidshare.com/files/1009/Nosferatu.part1.rar\">http://rapidshare.com/files/1009/Nosferatu.part1.rar</a><BR>\n", page);
        }

        [Fact]
        public void TemplateEditorStoresTheTemplateOnOkOnly()
        {
            string text = Path.GetTempFileName() + ".txt";
            // Ui.Run restores the stored template and the HTML flag afterwards, so these edits do
            // not carry over to other tests.
            Ui.Run(main =>
            {
                // The first opening is answered by the cancelling action, the second by Edit.
                Ui.Menu(main, "exportTemplateEditorToolStripMenuItem");
                Ui.Menu(main, "exportTemplateEditorToolStripMenuItem");
                Check(main, "readme.txt");
                Ui.Get<Button>(main, "btnExport").PerformClick();
            }, LogIn, editor =>
            {
                // The editor opens showing the template currently stored.
                Assert.Equal(Program.strExportTemplate, Ui.Get<TextBox>(editor, "txtTemplate").Text);
                Ui.Get<TextBox>(editor, "txtTemplate").Text = "cancelled";
                // Cancel must leave the stored template alone; the expected output has no
                // "cancelled", so the export used the second editor's value.
                Ui.Get<Button>(editor, "btnCancel").PerformClick();
            }, Ui.Edit("%FILENAME%=%SIZE%", false), f => Ui.SaveAs(f, text));
            // Without %URL% the links follow the filled template.
            Assert.Equal("readme.txt=2KB\nhttp://rapidshare.com/files/1012/readme.txt\n\n", File.ReadAllText(text));
        }

        [Fact]
        public void AccountInformationShowsTheAccountsDetails()
        {
            string said = null;
            // Answer reads the box's text before pressing OK.
            Ui.Run(main => Ui.Menu(main, "accountInformationToolStripMenuItem"), LogIn, box => said = Ui.Answer(box, "OK"));
            // These lines come from the Account fields that the login answer filled.
            Assert.Contains("Overview of the Account: 4711\n\nLogin: demo\nExpiration date: 2027-06-30", said);
            // Files matches the twelve rows in the list.
            Assert.Contains("Used Storage: 2347860 KB\nTraffic Share Left: 0\nFiles: 12", said);
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            Ui.Run(main =>
            {
                Ui.Menu(main, "exitToolStripMenuItem");
                // Ui.Run checks IsDisposed before closing, so the window closing inside the script
                // is fine.
                Assert.False(main.Visible);
            }, LogIn);
        }

        [Fact]
        public void ResizeLaysTheControlsOutAgain()
        {
            Ui.Run(main =>
            {
                // Setting ClientSize raises Resize, and the layout is redone before the next line.
                main.ClientSize = new Size(1000, 700);
                TabControl tabs = Ui.Get<TabControl>(main, "tabControl1");
                // The tab control leaves 10 pixels of the 1000-pixel client width unused.
                Assert.Equal(1000 - 10, tabs.Width);
                Assert.Equal(Ui.Get<TabPage>(main, "tabMyFiles").Width, List(main).Width);
                // The delete button sits 5 pixels inside the list's right edge, and the refresh
                // button 5 pixels to its left.
                Assert.Equal(List(main).Width - 5, Ui.Get<Button>(main, "btnDeleteSelected").Right);
                Assert.Equal(Ui.Get<Button>(main, "btnDeleteSelected").Left - 5, Ui.Get<Button>(main, "btnRefresh").Right);
            }, LogIn);
        }
    }
}
