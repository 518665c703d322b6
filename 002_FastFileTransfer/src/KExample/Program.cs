using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using K;

namespace KExample
{
    /// <summary>
    /// Reads the DICOM series in the folder named on the command line and shows all its slices on
    /// a grid, as a caller of the K library does.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Form form = new Form();
            form.Text = "K example: " + args[0];
            PictureBox picbox = new PictureBox();
            picbox.Dock = DockStyle.Fill;
            picbox.SizeMode = PictureBoxSizeMode.AutoSize;
            ProgressBar prog = new ProgressBar();
            prog.Dock = DockStyle.Bottom;
            form.Controls.Add(picbox);
            form.Controls.Add(prog);

            Data data = new Data();
            data.prog = prog;
            FileSystemInfo[] files = new DirectoryInfo(args[0]).GetFiles().OrderBy(f => f.Name).ToArray();
            DICOM.CheckInfo(files, data);
            float[] image = new float[data.width * data.height * data.slice];
            DICOM.ReadStatic3DImage(files, data, ref image);

            data.xn = (int)Math.Ceiling(Math.Sqrt(data.slice));
            data.yn = (data.slice + data.xn - 1) / data.xn;
            Disp.Images(image, picbox, data);
            form.ClientSize = new System.Drawing.Size(Math.Max(200, data.width * data.xn), data.height * data.yn + prog.Height);

            Application.Run(form);
        }
    }
}
