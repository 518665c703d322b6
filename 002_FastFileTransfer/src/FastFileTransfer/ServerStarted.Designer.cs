namespace FastFileTransfer
{
    partial class ServerStarted
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelServerStarted = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelServerStarted
            // 
            this.labelServerStarted.Location = new System.Drawing.Point(12, 9);
            this.labelServerStarted.Name = "labelServerStarted";
            this.labelServerStarted.Size = new System.Drawing.Size(260, 40);
            this.labelServerStarted.TabIndex = 0;
            // 
            // ServerStarted
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 58);
            this.ControlBox = false;
            this.Controls.Add(this.labelServerStarted);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ServerStarted";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Server started";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelServerStarted;
    }
}
