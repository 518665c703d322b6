/*
 * Lists the files under a chosen folder whose last-write time falls within a span the user sets
 * before now. The folder button stores the start folder and enables Find, which fixes the cutoff
 * time and starts a worker thread on Find_Run. Find_Run walks the folder tree through the
 * recursive Find_Rep, then returns to the window's thread to sort and show the matches with their
 * counts. The static counters and text buffers are shared by the worker and the window, and are
 * reset at the start or end of each run. Stop aborts the worker, and double-clicking a result line
 * opens that file's folder.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;


namespace RENNOVIO
{
	/// <summary>
	/// Description résumée de Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Button rep_button;
		private System.Windows.Forms.Button find_button;
		private System.Windows.Forms.TextBox find_textBox;
		private System.Windows.Forms.Button button_Stop;
		/// <summary>
		/// Worker thread running Find_Run; button_Stop_Click aborts it.
		/// </summary>
		private System.Threading.Thread t;

		/// <summary>
		/// The constructor replaces this with the version read from the assembly, if that load
		/// succeeds.
		/// </summary>
		public static string version = "RENNOVIO 1.3.0000";
		/// <summary>
		/// Folder the walk is listing: Find_Run sets it to the selected path, and Find_Rep sets it
		/// to each subfolder before recursing into it.
		/// </summary>
		private static string s_dir = "C:\\Windows";
		private static string start_rep = "C:\\Windows";
		/// <summary>
		/// max is the moment Find was clicked and min is max minus diff; a file matches when its
		/// LastWriteTime is at or after min.
		/// </summary>
		private DateTime max = new DateTime();
		private DateTime min = new DateTime();
		/// <summary>
		/// One hour, matching heures = 1 and the "1" shown in the hours box at start-up.
		/// </summary>
		private static TimeSpan diff = new TimeSpan(0, 1, 0, 0);
		/// <summary>
		/// count is the number of matching files and count_total the number of files examined; both
		/// return to zero at the end of Find_Run.
		/// </summary>
		private static int count = 0;
		private static int count_total = 0;

		/// <summary>
		/// Kept in range by the Validated handlers: days 0-99, hours 0-23, minutes and seconds
		/// 0-59.
		/// </summary>
		private static int jours = 0;
		private static int heures = 1;
		private static int minutes = 0;
		private static int secondes = 0;

		/// <summary>
		/// Each entry is a year-first, fixed-width timestamp followed by the path, so sorting the
		/// strings puts them in time order.
		/// </summary>
		private StringCollection myCol = new System.Collections.Specialized.StringCollection();
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox_Jours;
		private System.Windows.Forms.TextBox textBox_Heures;
		private System.Windows.Forms.TextBox textBox_Minutes;
		private System.Windows.Forms.TextBox textBox_Secondes;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button button_Apropos;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;

		private static string results = "";
		private static string str_pi = "";


		public Form1()
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();
			toolTip1.SetToolTip(this.rep_button, "Selects a folder");
			toolTip1.SetToolTip(this.find_button, "Runs search");
			toolTip1.SetToolTip(this.button_Stop, "Stops search");
			toolTip1.SetToolTip(this.textBox_Jours, "Days");
			toolTip1.SetToolTip(this.textBox_Heures, "Hours");
			toolTip1.SetToolTip(this.textBox_Minutes, "Minutes");
			toolTip1.SetToolTip(this.textBox_Secondes, "Seconds");
			toolTip1.SetToolTip(this.label2, "Days");
			toolTip1.SetToolTip(this.label3, "Hours");
			toolTip1.SetToolTip(this.label4, "Minutes");
			toolTip1.SetToolTip(this.label5, "Seconds");

			try 
			{
				System.Reflection.Assembly ass = System.Reflection.Assembly.LoadFrom("RENNOVIO.exe");
				String s = ass.FullName;
				// The first '=' in the full name ends the "Version" key, so the 8 characters after
				// it are taken as the version text; any failure leaves the literal unchanged.
				int i = ass.FullName.IndexOf("=");
				version = "RENNOVIO " + s.Substring(i+1, 8);
			}
			catch{}
		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.rep_button = new System.Windows.Forms.Button();
			this.find_textBox = new System.Windows.Forms.TextBox();
			this.find_button = new System.Windows.Forms.Button();
			this.button_Stop = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox_Jours = new System.Windows.Forms.TextBox();
			this.textBox_Heures = new System.Windows.Forms.TextBox();
			this.textBox_Minutes = new System.Windows.Forms.TextBox();
			this.textBox_Secondes = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.button_Apropos = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// folderBrowserDialog1
			// 
			this.folderBrowserDialog1.SelectedPath = "C:\\WINDOWS";
			this.folderBrowserDialog1.ShowNewFolderButton = false;
			// 
			// rep_button
			// 
			this.rep_button.BackColor = System.Drawing.Color.WhiteSmoke;
			this.rep_button.Location = new System.Drawing.Point(16, 24);
			this.rep_button.Name = "rep_button";
			this.rep_button.Size = new System.Drawing.Size(75, 23);
			this.rep_button.TabIndex = 0;
			this.rep_button.Text = "Folder";
			this.rep_button.UseVisualStyleBackColor = false;
			this.rep_button.Click += new System.EventHandler(this.rep_button_Click);
			// 
			// find_textBox
			// 
			this.find_textBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.find_textBox.BackColor = System.Drawing.Color.White;
			this.find_textBox.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.find_textBox.Location = new System.Drawing.Point(0, 64);
			this.find_textBox.Multiline = true;
			this.find_textBox.Name = "find_textBox";
			this.find_textBox.ReadOnly = true;
			this.find_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.find_textBox.Size = new System.Drawing.Size(664, 336);
			this.find_textBox.TabIndex = 12;
			this.find_textBox.WordWrap = false;
			this.find_textBox.DoubleClick += new System.EventHandler(this.Find_textBoxDoubleClick);
			// 
			// find_button
			// 
			this.find_button.BackColor = System.Drawing.Color.WhiteSmoke;
			this.find_button.Enabled = false;
			this.find_button.Location = new System.Drawing.Point(128, 24);
			this.find_button.Name = "find_button";
			this.find_button.Size = new System.Drawing.Size(75, 23);
			this.find_button.TabIndex = 1;
			this.find_button.Text = "Find";
			this.find_button.UseVisualStyleBackColor = false;
			this.find_button.Click += new System.EventHandler(this.find_button_Click);
			// 
			// button_Stop
			// 
			this.button_Stop.BackColor = System.Drawing.Color.WhiteSmoke;
			this.button_Stop.Enabled = false;
			this.button_Stop.Location = new System.Drawing.Point(456, 24);
			this.button_Stop.Name = "button_Stop";
			this.button_Stop.Size = new System.Drawing.Size(75, 23);
			this.button_Stop.TabIndex = 13;
			this.button_Stop.Text = "Stop";
			this.button_Stop.UseVisualStyleBackColor = false;
			this.button_Stop.Click += new System.EventHandler(this.button_Stop_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(272, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(117, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "Modified files since:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// textBox_Jours
			// 
			this.textBox_Jours.Location = new System.Drawing.Point(248, 24);
			this.textBox_Jours.Name = "textBox_Jours";
			this.textBox_Jours.Size = new System.Drawing.Size(20, 20);
			this.textBox_Jours.TabIndex = 3;
			this.textBox_Jours.Text = "0";
			this.textBox_Jours.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBox_Jours.Validated += new System.EventHandler(this.textBox_Jours_Validated);
			// 
			// textBox_Heures
			// 
			this.textBox_Heures.Location = new System.Drawing.Point(296, 24);
			this.textBox_Heures.Name = "textBox_Heures";
			this.textBox_Heures.Size = new System.Drawing.Size(20, 20);
			this.textBox_Heures.TabIndex = 5;
			this.textBox_Heures.Text = "1";
			this.textBox_Heures.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBox_Heures.Validated += new System.EventHandler(this.textBox_Heures_Validated);
			// 
			// textBox_Minutes
			// 
			this.textBox_Minutes.Location = new System.Drawing.Point(344, 24);
			this.textBox_Minutes.Name = "textBox_Minutes";
			this.textBox_Minutes.Size = new System.Drawing.Size(20, 20);
			this.textBox_Minutes.TabIndex = 7;
			this.textBox_Minutes.Text = "0";
			this.textBox_Minutes.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBox_Minutes.Validated += new System.EventHandler(this.textBox_Minutes_Validated);
			// 
			// textBox_Secondes
			// 
			this.textBox_Secondes.Location = new System.Drawing.Point(392, 24);
			this.textBox_Secondes.Name = "textBox_Secondes";
			this.textBox_Secondes.Size = new System.Drawing.Size(20, 20);
			this.textBox_Secondes.TabIndex = 9;
			this.textBox_Secondes.Text = "0";
			this.textBox_Secondes.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.textBox_Secondes.Validated += new System.EventHandler(this.textBox_Secondes_Validated);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(250, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(20, 12);
			this.label2.TabIndex = 4;
			this.label2.Text = "D";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(302, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(10, 12);
			this.label3.TabIndex = 6;
			this.label3.Text = "H";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(350, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(10, 12);
			this.label4.TabIndex = 8;
			this.label4.Text = "m";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(398, 48);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(10, 12);
			this.label5.TabIndex = 10;
			this.label5.Text = "s";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button_Apropos
			// 
			this.button_Apropos.BackColor = System.Drawing.Color.WhiteSmoke;
			this.button_Apropos.Location = new System.Drawing.Point(568, 24);
			this.button_Apropos.Name = "button_Apropos";
			this.button_Apropos.Size = new System.Drawing.Size(75, 23);
			this.button_Apropos.TabIndex = 11;
			this.button_Apropos.Text = "About";
			this.button_Apropos.UseVisualStyleBackColor = false;
			this.button_Apropos.Click += new System.EventHandler(this.button_Apropos_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(664, 406);
			this.Controls.Add(this.button_Apropos);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBox_Secondes);
			this.Controls.Add(this.textBox_Minutes);
			this.Controls.Add(this.textBox_Heures);
			this.Controls.Add(this.textBox_Jours);
			this.Controls.Add(this.find_textBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button_Stop);
			this.Controls.Add(this.find_button);
			this.Controls.Add(this.rep_button);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(672, 300);
			this.Name = "Form1";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Find Files Time";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}

		private void rep_button_Click(object sender, System.EventArgs e)
		{
			try
			{
				// OK stores the folder and enables Find; Cancel disables Find only when no folder
				// has ever been picked.
				DialogResult result = folderBrowserDialog1.ShowDialog();

				if(result == DialogResult.OK)
				{
					find_button.Enabled = true;
					find_textBox.Text = "";
					find_textBox.Text = folderBrowserDialog1.SelectedPath + "\r\n";
					start_rep = folderBrowserDialog1.SelectedPath;
					folderBrowserDialog1.Dispose();
				}
				else if(result == DialogResult.Cancel)
				{
					if(folderBrowserDialog1.SelectedPath == "")
						find_button.Enabled = false;
					
					folderBrowserDialog1.Dispose();
					return;
				}
			}
			catch(Exception ex)
			{
				find_textBox.Text = "";
				find_textBox.Text += ex.Message + "\r\n";
			}
		}

		private void find_button_Click(object sender, System.EventArgs e)
		{
			results = "";
			if(find_textBox.Text != start_rep) 
			{
				find_textBox.Text = "";
				find_textBox.Text = start_rep;
			}
			// The span is rebuilt from the four fields at click time. For example, 0 days, 1 hour,
			// 30 minutes and 0 seconds, clicked at 10:00:00, gives a min of 08:30:00.
			diff = new TimeSpan(jours,heures,minutes,secondes);
			max = DateTime.Now;
			min = max.Subtract(diff);
			find_textBox.Text = start_rep + String.Format("\r\nModified files since: {0} - {1} ---->\r\n", min.ToShortDateString(),min.ToLongTimeString()) + "\r\nSearch in progress: ";
			find_textBox.Refresh();
			// min is fixed before the thread starts, so the worker reads a settled cutoff while
			// the window stays responsive.
			t = new Thread(new ThreadStart(this.Find_Run));
			t.Start();
		}

		public void Find_Run()
		{
			str_pi = "";
			myCol.Clear();
			// The window's controls are changed on the window's own thread only: under Mono a
			// change made from this thread can meet a repaint and break the text box.
			Invoke(new MethodInvoker(delegate {
			rep_button.Enabled = false;
			find_button.Enabled = false;
			button_Stop.Enabled = true;   
			}));

			try
			{
				// With no folder picked, the walk starts from whatever s_dir already holds.
				if (folderBrowserDialog1.SelectedPath != "")
				{
					s_dir = folderBrowserDialog1.SelectedPath;
				}

				Find_Rep(s_dir);
			}
			catch
			{
				str_pi = String.Format("\r\nSearch stopped");
				results += "\r\n" + str_pi;
			}
			finally
			{
				// Runs after both a finished and an aborted walk, so the listing is always shown
				// and the buttons restored.
				Invoke(new MethodInvoker(delegate {
				rep_button.Enabled = false;
				button_Stop.Enabled = false;
				
				find_textBox.Text = start_rep + String.Format("\r\nModified files since: {0} - {1} ---->\r\n", min.ToShortDateString(),min.ToLongTimeString()) + "\r\nSort in progress ...";
				find_textBox.Refresh();

				// With four or more matches, the sorted copy of myCol is appended below the lines
				// already collected in results.
				if(count >= 4)
				{
					results += "\r\n\r\n";
					String[] arr = new String[myCol.Count];
					myCol.CopyTo(arr, 0);

					System.Array.Sort(arr);
					for(int i=0;i < myCol.Count;i++)
						results += arr[i];

					if(str_pi != "")
						results += "\r\n" + str_pi;
				}

				find_textBox.Text = start_rep + String.Format("\r\nModified files since: {0} - {1} ---->\r\n", min.ToShortDateString(),min.ToLongTimeString());
				find_textBox.Refresh();

				find_textBox.Text += results;
				find_textBox.Refresh();

				if(count <= 1)
					find_textBox.Text += String.Format("\r\n\r\n{0} file found among {1}\r\n", count, count_total);
				else
					find_textBox.Text += String.Format("\r\n\r\n{0} files found among {1}\r\n", count, count_total);

				find_textBox.Focus();
				// Moves the caret to the end so the counts line is scrolled into view.
				find_textBox.SelectionStart = find_textBox.TextLength;
				find_textBox.ScrollToCaret();
				find_textBox.Refresh();
				count = 0;
				count_total = 0;

				rep_button.Enabled = true;
				find_button.Enabled = true;
				}));
			}
		}

		private void Find_Rep(string rep)
		{
			string line = rep;
			// The path shown is broken every Width/9 characters, at most three times. At the
			// minimum width of 672, that is after characters 74, 148 and 222.
			int line_length = this.Width/9;
			if(line.Length > line_length)
				line = line.Insert(line_length, "\r\n");
			if(line.Length > 2*line_length)
				line = line.Insert(2*line_length, "\r\n");
			if(line.Length > 3*line_length)
				line = line.Insert(3*line_length, "\r\n");

			// Controls belong to the window's thread, so the progress text, with the count so far,
			// is set through Invoke.
			Invoke(new MethodInvoker(delegate { find_textBox.Text = start_rep + String.Format("\r\nModified files since: {0} - {1} ---->\r\n", min.ToShortDateString(),min.ToLongTimeString()) + "\r\nFiles found: " + count.ToString() + "\r\n\r\nSearch in progress: \r\n" + line; }));

			try
			{
				DirectoryInfo di = new DirectoryInfo(rep);

				foreach(FileInfo f in di.GetFiles())
				{
					count_total++;
					if(DateTime.Compare(f.LastWriteTime, min) >= 0)
					{
						count++;
						// Both formats put a 26-character date-and-time prefix before the path,
						// and Find_textBoxDoubleClick relies on that length.
						results += "\r\n" + String.Format("{0, -10}{1, 12}", f.LastWriteTime.ToShortDateString(),f.LastWriteTime.ToLongTimeString()) + "    " + f.FullName;
						myCol.Add("\r\n" + f.LastWriteTime.ToString("yyyy/MM/dd    HH:mm:ss") + "    " + f.FullName);
					}
				}
				String[] Tabs = Directory.GetDirectories(s_dir);
				foreach(string t in Tabs)
				{
					s_dir = t;
					// Each subfolder has its own try, so an unreadable folder does not stop its
					// siblings from being listed.
					try
					{
						Find_Rep(t);
					}
					catch{}
				}
			}
			catch{}
		}

		private void button_Stop_Click(object sender, System.EventArgs e)
		{
			// Find stays disabled here and is only re-enabled by Find_Run's finally block once the
			// aborted thread unwinds.
			t.Abort();
			rep_button.Enabled = true;
			button_Stop.Enabled = false;
		}

		/// <summary>
		/// Parses the field and writes back the parsed number, so "07" becomes "7". A value that is
		/// not a number or is outside 0-99, such as 150, becomes 0. The span is then rebuilt from
		/// all four fields.
		/// </summary>
		private void textBox_Jours_Validated(object sender, System.EventArgs e)
		{
			try
			{
				jours = int.Parse(textBox_Jours.Text);
				textBox_Jours.Text = jours.ToString();
				
				if(jours > 99 || jours < 0)
				{
					textBox_Jours.Text = "0";
					jours = 0;
				}
			}
			catch
			{
				textBox_Jours.Text = "0";
				jours = 0; 
			}
			finally
			{
				diff = new TimeSpan(jours,heures,minutes,secondes);
			}
		}
	
		/// <summary>
		/// Same rule as the days field, with a range of 0-23.
		/// </summary>
		private void textBox_Heures_Validated(object sender, System.EventArgs e)
		{
			try
			{
				heures = int.Parse(textBox_Heures.Text);
				textBox_Heures.Text = heures.ToString();

				if(heures > 23 || heures < 0)
				{
					textBox_Heures.Text = "0";
					heures = 0;
				}
			}
			catch
			{
				textBox_Heures.Text = "0";
				heures = 0;
			}
			finally
			{
				diff = new TimeSpan(jours,heures,minutes,secondes);
			}
		}

		/// <summary>
		/// Same rule as the days field, with a range of 0-59.
		/// </summary>
		private void textBox_Minutes_Validated(object sender, System.EventArgs e)
		{
			try
			{
				minutes = int.Parse(textBox_Minutes.Text);
				textBox_Minutes.Text = minutes.ToString();

				if(minutes > 59 || minutes <0)
				{
					textBox_Minutes.Text = "0";
					minutes = 0;
				}
			}
			catch
			{
				textBox_Minutes.Text = "0";
				minutes = 0;
			}
			finally
			{
				diff = new TimeSpan(jours,heures,minutes,secondes);
			}
		}

		/// <summary>
		/// Same rule as the days field, with a range of 0-59.
		/// </summary>
		private void textBox_Secondes_Validated(object sender, System.EventArgs e)
		{
			try
			{
				secondes = int.Parse(textBox_Secondes.Text);
				textBox_Secondes.Text = secondes.ToString();

				if(secondes > 59 || secondes <0)
				{
					textBox_Secondes.Text = "0";
					secondes = 0;
				}
			}
			catch
			{
				textBox_Secondes.Text = "0";
				secondes = 0;
			}
			finally
			{
				diff = new TimeSpan(jours,heures,minutes,secondes);
			}
		}

		private void button_Apropos_Click(object sender, System.EventArgs e)
		{
			Apropos ap = new Apropos();
			ap.ShowDialog();
		}
		

		private void Find_textBoxDoubleClick(object sender, System.EventArgs e)
		{
			try
			{
				// Acts only when Find is enabled, that is, when no search is running.
				if(find_button.Enabled == true)
				{
					int i = find_textBox.GetFirstCharIndexOfCurrentLine();
					find_textBox.SelectionStart = i;
					// A line with no "\r\n" after it gives -1 here, and the catch absorbs the
					// error that follows.
					int j = find_textBox.Text.IndexOf("\r\n",i);
					find_textBox.SelectionLength = j - i;
					string line =  find_textBox.Text.Substring(i,j - i);
					// Result lines contain ":\" but have no ':' at index 1, which excludes heading
					// lines that start with a drive such as "C:\".
					if(line.IndexOf(":\\") != -1 && line[1] != ':')
					{
						// Removes the 26-character date-and-time prefix (10 + 12 + 4 spaces), then
						// cuts at the last backslash to keep the file's folder, which is opened in
						// Explorer.
						line = line.Remove(0,26);
						int u = line.LastIndexOf("\\");
						line = line.Remove(u,(line.Length - u));
						System.Diagnostics.Process.Start("explorer.exe", "\"" + line + "\"");
					}
					else
						return;
						
				}
			}
			catch{}
		}
	}
}
