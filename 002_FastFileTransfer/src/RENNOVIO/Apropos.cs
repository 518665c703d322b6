/*
 * A fixed-size dialog whose centered label shows a title line above Form1.version; OK, also the
 * accept button, closes it.
 */
using System;
using System.Windows.Forms;


namespace RENNOVIO
{
	/// <summary>
	/// Boîte "About": shows Form1.version and closes with OK.
	/// </summary>
	public class Apropos : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label_Version;
		private System.Windows.Forms.Button button_OK;

		public Apropos()
		{
			InitializeComponent();
			label_Version.Text = "Find Files Time\r\n" + Form1.version;
		}

		#region Code généré par le Concepteur Windows Form
		private void InitializeComponent()
		{
			this.label_Version = new System.Windows.Forms.Label();
			this.button_OK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label_Version
			// 
			this.label_Version.Location = new System.Drawing.Point(16, 16);
			this.label_Version.Name = "label_Version";
			this.label_Version.Size = new System.Drawing.Size(208, 32);
			this.label_Version.TabIndex = 0;
			this.label_Version.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// button_OK
			// 
			this.button_OK.BackColor = System.Drawing.Color.WhiteSmoke;
			this.button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_OK.Location = new System.Drawing.Point(83, 56);
			this.button_OK.Name = "button_OK";
			this.button_OK.Size = new System.Drawing.Size(75, 23);
			this.button_OK.TabIndex = 1;
			this.button_OK.Text = "OK";
			this.button_OK.UseVisualStyleBackColor = false;
			// 
			// Apropos
			// 
			this.AcceptButton = this.button_OK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(240, 92);
			this.Controls.Add(this.button_OK);
			this.Controls.Add(this.label_Version);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Apropos";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
