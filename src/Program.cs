using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuanLyNganHangDe.DAL;

namespace MarkDocuments
{
    public static class Program
    {
        /// <summary>
        /// The tag texts both windows insert.
        /// </summary>
        public static TagOption TagOptions = new TagOption();

        /// <summary>
        /// With no arguments the main window opens. With .docx paths the tagging dialog opens on
        /// them, and each task's result is written to standard output after it closes.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args.Length == 0)
            {
                Application.Run(new FormTest());
                return;
            }

            List<TagTask> lstTasks = new List<TagTask>();
            foreach (string stFilename in args)
                lstTasks.Add(new TagTask(stFilename));

            Application.Run(new FormDoTagging(lstTasks));

            foreach (TagTask oTTask in lstTasks)
            {
                Console.WriteLine("{0} -> {1}: {2}", oTTask.InputFilename, oTTask.OutputFilename, oTTask.Status);
                if (!string.IsNullOrEmpty(oTTask.StatusDetail))
                    Console.WriteLine(oTTask.StatusDetail);
            }
        }
    }
}
