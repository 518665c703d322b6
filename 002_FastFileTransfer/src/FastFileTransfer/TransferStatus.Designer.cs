namespace FastFileTransfer
{
    partial class TransferStatus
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
            this.components = new System.ComponentModel.Container();
            this.labelFile = new System.Windows.Forms.Label();
            this.labelFileBytes = new System.Windows.Forms.Label();
            this.progressBarFile = new System.Windows.Forms.ProgressBar();
            this.labelTotalBytes = new System.Windows.Forms.Label();
            this.progressBarTotal = new System.Windows.Forms.ProgressBar();
            this.labelFiles = new System.Windows.Forms.Label();
            this.labelSpeed = new System.Windows.Forms.Label();
            this.labelBuffer = new System.Windows.Forms.Label();
            this.progressBarBuffer = new System.Windows.Forms.ProgressBar();
            this.buttonAbort = new System.Windows.Forms.Button();
            this.timerAbort = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelFile
            // 
            this.labelFile.AutoEllipsis = true;
            this.labelFile.Location = new System.Drawing.Point(12, 9);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(360, 13);
            this.labelFile.TabIndex = 0;
            this.labelFile.Text = "File:";
            // 
            // labelFileBytes
            // 
            this.labelFileBytes.Location = new System.Drawing.Point(12, 27);
            this.labelFileBytes.Name = "labelFileBytes";
            this.labelFileBytes.Size = new System.Drawing.Size(360, 13);
            this.labelFileBytes.TabIndex = 1;
            // 
            // progressBarFile
            // 
            this.progressBarFile.Location = new System.Drawing.Point(12, 43);
            this.progressBarFile.Name = "progressBarFile";
            this.progressBarFile.Size = new System.Drawing.Size(360, 17);
            this.progressBarFile.TabIndex = 2;
            // 
            // labelTotalBytes
            // 
            this.labelTotalBytes.Location = new System.Drawing.Point(12, 68);
            this.labelTotalBytes.Name = "labelTotalBytes";
            this.labelTotalBytes.Size = new System.Drawing.Size(360, 13);
            this.labelTotalBytes.TabIndex = 3;
            // 
            // progressBarTotal
            // 
            this.progressBarTotal.Location = new System.Drawing.Point(12, 84);
            this.progressBarTotal.Name = "progressBarTotal";
            this.progressBarTotal.Size = new System.Drawing.Size(360, 17);
            this.progressBarTotal.TabIndex = 4;
            // 
            // labelFiles
            // 
            this.labelFiles.Location = new System.Drawing.Point(12, 109);
            this.labelFiles.Name = "labelFiles";
            this.labelFiles.Size = new System.Drawing.Size(175, 13);
            this.labelFiles.TabIndex = 5;
            // 
            // labelSpeed
            // 
            this.labelSpeed.Location = new System.Drawing.Point(197, 109);
            this.labelSpeed.Name = "labelSpeed";
            this.labelSpeed.Size = new System.Drawing.Size(175, 13);
            this.labelSpeed.TabIndex = 6;
            this.labelSpeed.Text = "Speed:";
            // 
            // labelBuffer
            // 
            this.labelBuffer.Location = new System.Drawing.Point(12, 130);
            this.labelBuffer.Name = "labelBuffer";
            this.labelBuffer.Size = new System.Drawing.Size(360, 13);
            this.labelBuffer.TabIndex = 7;
            // 
            // progressBarBuffer
            // 
            this.progressBarBuffer.Location = new System.Drawing.Point(12, 146);
            this.progressBarBuffer.Name = "progressBarBuffer";
            this.progressBarBuffer.Size = new System.Drawing.Size(360, 17);
            this.progressBarBuffer.TabIndex = 8;
            // 
            // buttonAbort
            // 
            this.buttonAbort.Location = new System.Drawing.Point(297, 173);
            this.buttonAbort.Name = "buttonAbort";
            this.buttonAbort.Size = new System.Drawing.Size(75, 23);
            this.buttonAbort.TabIndex = 9;
            this.buttonAbort.Text = "&Abort";
            this.buttonAbort.UseVisualStyleBackColor = true;
            this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
            // 
            // timerAbort
            // 
            this.timerAbort.Interval = 100;
            this.timerAbort.Tick += new System.EventHandler(this.timerAbort_Tick);
            // 
            // TransferStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 208);
            this.ControlBox = false;
            this.Controls.Add(this.buttonAbort);
            this.Controls.Add(this.progressBarBuffer);
            this.Controls.Add(this.labelBuffer);
            this.Controls.Add(this.labelSpeed);
            this.Controls.Add(this.labelFiles);
            this.Controls.Add(this.progressBarTotal);
            this.Controls.Add(this.labelTotalBytes);
            this.Controls.Add(this.progressBarFile);
            this.Controls.Add(this.labelFileBytes);
            this.Controls.Add(this.labelFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TransferStatus";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Transfer status";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelFile;
        private System.Windows.Forms.Label labelFileBytes;
        private System.Windows.Forms.ProgressBar progressBarFile;
        private System.Windows.Forms.Label labelTotalBytes;
        private System.Windows.Forms.ProgressBar progressBarTotal;
        private System.Windows.Forms.Label labelFiles;
        private System.Windows.Forms.Label labelSpeed;
        private System.Windows.Forms.Label labelBuffer;
        private System.Windows.Forms.ProgressBar progressBarBuffer;
        private System.Windows.Forms.Button buttonAbort;
        private System.Windows.Forms.Timer timerAbort;
    }
}
