/*
 * Drives the form through its private fields and event handlers as its user would, with a fresh
 * form for each test. Each test writes files with chosen last-write times under its own folder,
 * picks that folder through the browse dialog, types a period into the four fields and raises
 * their Validated handlers, then clicks Find. It waits for the summary line that ends the search.
 * Controls are read through Ui.Get and changed through Ui.Do, and every wait polls through
 * Ui.WaitUntil.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RENNOVIO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives Find Files Time's Form1 as its user does.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets an empty folder of its
        /// own.
        /// </summary>
        readonly string tree = KTest.NewFolder();
        readonly Form1 form;

        public Form1Tests()
        {
            form = Ui.Start(() => new Form1());
        }

        public void Dispose()
        {
            Ui.StopAll();
        }

        string Text(string name)
        {
            return Ui.Get(form, () => Ui.Field<Control>(form, name).Text);
        }

        /// <summary>
        /// Setting Text does not validate a field, so each Validated handler is raised by hand;
        /// those handlers check the values and reset bad ones.
        /// </summary>
        void Period(string days, string hours, string minutes, string seconds)
        {
            Ui.Do(form, () =>
            {
                Ui.Field<TextBox>(form, "textBox_Jours").Text = days;
                Ui.Field<TextBox>(form, "textBox_Heures").Text = hours;
                Ui.Field<TextBox>(form, "textBox_Minutes").Text = minutes;
                Ui.Field<TextBox>(form, "textBox_Secondes").Text = seconds;
            });
            foreach (string handler in new[] { "textBox_Jours_Validated", "textBox_Heures_Validated", "textBox_Minutes_Validated", "textBox_Secondes_Validated" })
                Ui.Raise(form, handler);
        }

        /// <summary>
        /// The file holds its own relative path, and its last-write time is set to now less age,
        /// which decides whether a search period takes it in.
        /// </summary>
        string File(string path, TimeSpan age)
        {
            string full = Path.Combine(tree, path);
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(full));
            System.IO.File.WriteAllText(full, path);
            System.IO.File.SetLastWriteTime(full, DateTime.Now - age);
            return full;
        }

        /// <summary>
        /// SelectedPath is set first so that pressing OK returns the test folder; Find is only
        /// checked as enabled once the folder is shown.
        /// </summary>
        void ChooseTree()
        {
            Ui.Field<FolderBrowserDialog>(form, "folderBrowserDialog1").SelectedPath = tree;
            Ui.Raise(form, "rep_button_Click");
            Ui.Press(Ui.WaitForForm(f => f.Text == "Browse For Folder", "the folder dialog"), DialogResult.OK);
            Ui.WaitUntil(() => Text("find_textBox") == tree + "\r\n", "the folder is chosen");
            Assert.True(Ui.Get(form, () => Ui.Field<Button>(form, "find_button").Enabled));
        }

        string Find()
        {
            Ui.Do(form, () => Ui.Field<Button>(form, "find_button").PerformClick());
            // The search is over once the summary line, such as "4 files found among 5", appears.
            Ui.WaitUntil(() => Text("find_textBox").Contains(" among "), "the search ends");
            return Text("find_textBox");
        }

        [Fact]
        public void StartsWithTheVersionThatAboutShows()
        {
            Assert.StartsWith("RENNOVIO 1.3.", Form1.version);
            Assert.Equal("Find Files Time", Ui.Get(form, () => form.Text));
            Ui.Raise(form, "button_Apropos_Click");
            Form about = Ui.WaitForForm(f => f is Apropos, "the about box");
            Assert.Contains(Form1.version, string.Join("\n", Ui.AllControls(about).Select(c => c.Text)));
            Ui.Press(about, DialogResult.OK);
            Ui.WaitUntil(() => !about.Visible, "the about box closes");
        }

        [Fact]
        public void FindListsTheFilesChangedWithinThePeriodSortedByTime()
        {
            // Within one hour: a at 10 min, b at 30, c at 5 and d at 50; old.txt at 3 h is left
            // out, but still counts among the 5 files looked at.
            string a = File("a.txt", TimeSpan.FromMinutes(10));
            File("old.txt", TimeSpan.FromHours(3));
            string b = File(Path.Combine("sub", "b.txt"), TimeSpan.FromMinutes(30));
            string c = File(Path.Combine("sub", "deeper", "c.txt"), TimeSpan.FromMinutes(5));
            string d = File(Path.Combine("sub", "d.txt"), TimeSpan.FromMinutes(50));
            ChooseTree();
            Period("0", "1", "0", "0");
            string text = Find();

            Assert.StartsWith(tree + "\r\nModified files since: ", text);
            Assert.EndsWith("\r\n\r\n4 files found among 5\r\n", text);
            Assert.DoesNotContain("old.txt", text);
            // Each match is listed as found, then again, after an empty line, sorted by time.
            DateTime time = System.IO.File.GetLastWriteTime(c);
            // Each line is the time, four spaces and then the full path.
            Assert.Contains("\r\n" + time.ToString("yyyy/MM/dd    HH:mm:ss") + "    " + c, text);
            // The first blank line after the found list starts the sorted one.
            int split = text.IndexOf("\r\n\r\n\r\n");
            string found = text.Substring(0, split), sorted = text.Substring(split);
            Assert.All(new[] { a, b, c, d }, path => Assert.Contains(path, found));
            // Sorted oldest first: d (50 min), b (30), a (10), c (5).
            int[] order = new[] { d, b, a, c }.Select(path => sorted.IndexOf(path)).ToArray();
            Assert.Equal(order.OrderBy(i => i), order);
            Assert.DoesNotContain(-1, order);
        }

        [Fact]
        public void PeriodFieldsFallBackToZero()
        {
            // Each value is out of range here (100 days, 24 hours, 60 minutes, -1 seconds), so
            // each falls back to 0.
            Period("100", "24", "60", "-1");
            // The seconds handler is raised last, so its reset means the others have run.
            Ui.WaitUntil(() => Text("textBox_Secondes") == "0", "the fields are checked");
            Assert.Equal(new[] { "0", "0", "0", "0" }, new[] { Text("textBox_Jours"), Text("textBox_Heures"), Text("textBox_Minutes"), Text("textBox_Secondes") });
            // 99 days stays, "abc" is no number and becomes 0, and "007" is read as 7.
            Period("99", "abc", "007", "59");
            Ui.WaitUntil(() => Text("textBox_Minutes") == "7", "the fields are checked");
            Assert.Equal(new[] { "99", "0", "7", "59" }, new[] { Text("textBox_Jours"), Text("textBox_Heures"), Text("textBox_Minutes"), Text("textBox_Secondes") });

            // The period of the search follows the fields: 0 h 0 m 0 s finds nothing older than now.
            File("a.txt", TimeSpan.FromMinutes(1));
            ChooseTree();
            // 1 min 30 s takes in the file written a minute ago, and 30 s does not.
            Period("0", "0", "1", "30");
            Assert.EndsWith("\r\n\r\n1 file found among 1\r\n", Find());
            Period("0", "0", "0", "30");
            Assert.EndsWith("\r\n\r\n0 file found among 1\r\n", Find());
        }

        [Fact]
        public void StopEndsARunningSearch()
        {
            // 300 folders make the search long enough to be stopped while it runs.
            for (int n = 0; n < 300; n++)
                File(Path.Combine("d" + n, "e", "f.txt"), TimeSpan.Zero);
            ChooseTree();
            Period("0", "1", "0", "0");
            Ui.Do(form, () => Ui.Field<Button>(form, "find_button").PerformClick());
            // The search is under way once it shows its first folder.
            Ui.WaitUntil(() => Ui.Get(form, () => Ui.Field<Button>(form, "button_Stop").Enabled) && Text("find_textBox").Contains("Files found: "), "the search runs");
            Ui.Do(form, () => Ui.Field<Button>(form, "button_Stop").PerformClick());
            Ui.WaitUntil(() => Text("find_textBox").Contains(" among "), "the search ends");
            string text = Text("find_textBox");
            Assert.Contains("Search stopped", text);
            // The number after " among " counts the files looked at; fewer than 300 shows that the
            // search ended early.
            int among = int.Parse(text.Substring(text.LastIndexOf(" among ") + 7).Trim());
            Assert.True(among < 300, among.ToString());
        }

        [Fact]
        public void DoubleClickSelectsTheLineUnderTheCaret()
        {
            File("a.txt", TimeSpan.FromMinutes(1));
            ChooseTree();
            Period("0", "1", "0", "0");
            string text = Find();
            // The line starts two characters past the last line break before the path.
            int line = text.LastIndexOf("\r\n", text.IndexOf("a.txt")) + 2;
            Ui.Do(form, () =>
            {
                TextBox box = Ui.Field<TextBox>(form, "find_textBox");
                // The caret sits three characters into the line, with nothing selected.
                box.SelectionStart = line + 3;
                box.SelectionLength = 0;
                // The handler is private, so it is found by reflection and given the box as
                // sender.
                typeof(Form1).GetMethod("Find_textBoxDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { box, EventArgs.Empty });
                // The line is selected; its path has no drive letter here, so no Explorer opens.
                Assert.Equal(text.Substring(line, text.IndexOf("\r\n", line) - line), box.SelectedText);
            });
            // Selecting the line leaves the text unchanged.
            Assert.Equal(text, Text("find_textBox"));
        }
    }
}
