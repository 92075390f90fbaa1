/*
 * Tags .docx documents in the background. The form takes a list of TagTask entries and works out
 * each output path from the chosen folder mode. A BackgroundWorker then loads each file with DocX,
 * finds block (KHỐI) and question (CÂU) heading paragraphs, inserts begin/end marker strings from
 * Program.TagOptions around them and around the answer section, and saves a "-TAG" copy. The Start
 * button doubles as Stop: its Tag holds the running worker, the stop click and FormClosing both
 * check it, and RunWorkerCompleted clears it. Each file's outcome is recorded on its TagTask and
 * summed into a count summary shown at the end.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using Novacode;
using QuanLyNganHangDe.DAL;

#endregion

namespace MarkDocuments
{
    public class FormDoTagging : Form
    {
        #region Private attributes

        /// <summary>
        /// Supplied by the caller. The UI thread resets these tasks and fills their output paths
        /// before a run; bw_DoWork then reads them and records each outcome on the worker thread.
        /// </summary>
        private List<TagTask> m_TTaskList;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radWriteOutputAtTheSameInputFolder;
        private System.Windows.Forms.RadioButton radWriteOutputAtCustomFolder;
        private System.Windows.Forms.TextBox tbxOutputFolder;
        private System.Windows.Forms.LinkLabel lnkSelectOutputFolder;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.PictureBox picBusy;
        private System.Windows.Forms.Label lblProgress;
        private System.ComponentModel.IContainer components = null;

        #endregion // Private attributes

        #region Public interface

        /// <summary>
        /// Runs after InitializeComponent because it needs the controls to exist. Neither radio
        /// starts checked, so the folder textbox and link start disabled.
        /// </summary>
        public FormDoTagging(List<TagTask> lst)
        {
            InitializeComponent();
            UpdateGuiByOutputFolderModeChanged();
            this.lblProgress.Text = "";
            m_TTaskList = lst;
        }

        #endregion // Public interface

        #region Helpers

        private void lnkSelectOutputFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The chosen path only lands in the textbox. Whether it exists is checked when Start
            // is clicked.
            FolderBrowserDialog folderBrowser = new FolderBrowserDialog();
            if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                this.tbxOutputFolder.Text = folderBrowser.SelectedPath;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Both radio buttons are wired to this handler, so a change on either re-runs the enable
        /// logic.
        /// </summary>
        private void radWriteOutputAtTheSameInputFolder_CheckedChanged(object sender, EventArgs e)
        {
            UpdateGuiByOutputFolderModeChanged();
        }

        /// <summary>
        /// Enables the folder textbox and picker only in custom-folder mode. In every other state,
        /// including neither radio checked, they are disabled.
        /// </summary>
        private void UpdateGuiByOutputFolderModeChanged()
        {
            if (this.radWriteOutputAtCustomFolder.Checked)
            {
                this.tbxOutputFolder.Enabled = true;
                this.lnkSelectOutputFolder.Enabled = true;
            }
            else
            {
                this.tbxOutputFolder.Enabled = false;
                this.lnkSelectOutputFolder.Enabled = false;
            }
        }

        /// <summary>
        /// Characters that end the leading heading token in laBatDauKhoi and laBatDauCau: space,
        /// '(', carriage return, line feed and tab.
        /// </summary>
        private static string SEP = " ( \r\n\t";
        private static string KHOI = "KHỐI ";
        /// <summary>
        /// Every character allowed in a block heading token: the prefix letters, space, digits, '.'
        /// and ':'.
        /// </summary>
        private static string KHOI_CHARS = "KHỐI 0123456789.:";

        /// <summary>
        /// Decides whether a text is a block heading. After trimming tabs and spaces, the text must
        /// start with KHOI. The token that runs up to the first SEP character after the prefix may
        /// then hold only KHOI_CHARS. For example, "KHỐI 2. ĐỀ" is cut at the space after "2." to
        /// give "KHỐI 2.", which passes, while "KHỐI A" fails on "A". A bare "KHỐI" fails because
        /// trimming drops the space the prefix needs. The comparison is case-sensitive, so both
        /// callers upper-case the text first.
        /// </summary>
        private static bool laBatDauKhoi(String stText)
        {
            stText = stText.Trim('\t', ' ');

            //
            // Qualify beginning word
            //

            if (!stText.StartsWith(KHOI))
                return false;

            //
            // Should format as a sentence. No more additional text behind.
            //
            int iIndex = -1;
            // The scan starts after the prefix so that the prefix's own trailing space does not
            // end the token.
            for (int i = KHOI.Length; i < stText.Length; i++)
            {
                if (SEP.Contains(stText[i]))
                {
                    iIndex = i;
                    break;
                }
            }

            // With no separator found, the whole trimmed text is the token.
            if (iIndex < 0)
            {
                iIndex = stText.Length;
            }

            stText = stText.Substring(0, iIndex);
            for (int i = 0; i < stText.Length; i++)
            {
                if (!KHOI_CHARS.Contains(stText[i]))
                    return false;
            }

            return true;
        }

        // End of laBatDauKhoi()
        // ================================================

        private static string CAU = "CÂU ";
        /// <summary>
        /// Plays the same role as KHOI_CHARS, but for question headings.
        /// </summary>
        private static string CAU_CHARS = "CÂU 0123456789.:";

        /// <summary>
        /// Question-heading counterpart of laBatDauKhoi, using the CAU prefix. For example, "CÂU
        /// 12: ..." is cut to "CÂU 12:" and passes, while "CÂU HỎI" fails on "H".
        /// </summary>
        private static bool laBatDauCau(String stText)
        {
            stText = stText.Trim('\t', ' ');

            //
            // Qualify beginning word
            //

            if (!stText.StartsWith(CAU))
                return false;

            //
            // Should format as a sentence. No more additional text behind.
            //
            int iIndex = -1;
            for (int i = CAU.Length; i < stText.Length; i++)
            {
                if (SEP.Contains(stText[i]))
                {
                    iIndex = i;
                    break;
                }
            }

            if (iIndex < 0)
            {
                iIndex = stText.Length;
            }

            stText = stText.Substring(0, iIndex);
            for (int i = 0; i < stText.Length; i++)
            {
                if (!CAU_CHARS.Contains(stText[i]))
                    return false;
            }

            return true;
        }

        // End of laBatDauCau
        // ================================================

        #endregion // Helpers

        #region Event handlers

        private static string PHAN_DAP_AN = "II. PHẦN ĐÁP ÁN";
        /// <summary>
        /// Goes between consecutive tags inside one inserted string: a space followed by a line
        /// feed.
        /// </summary>
        private static string NEWLINE = " \n";

        /// <summary>
        /// Acts as Start or Stop, depending on whether btnStart.Tag holds a running worker.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // Stop path: request cancellation and disable the button. The completed handler reads
            // the disabled button as the stopped marker and re-enables it.
            if (this.btnStart.Tag != null)
            {
                BackgroundWorker objBw = this.btnStart.Tag as BackgroundWorker;
                objBw.CancelAsync();
                btnStart.Enabled = false;
                return;
            }

            // If neither radio is checked, this is false and the run takes the custom-folder path.
            // The textbox must then still name an existing folder.
            bool bWriteOutputAtTheSameInputFolder = this.radWriteOutputAtTheSameInputFolder.Checked;
            string stOutputFolder = this.tbxOutputFolder.Text.Trim();
            if (!bWriteOutputAtTheSameInputFolder)
            {
                // Returning here leaves every task untouched, because nothing has been reset yet.
                if (string.IsNullOrEmpty(stOutputFolder) || !Directory.Exists(stOutputFolder))
                {
                    MessageBox.Show("Đường dẫn thư mục chứa tệp đánh dấu là không hợp lệ!");
                    return;
                }
            }


            //
            // Calculate output filenames for all tasks
            //

            foreach (TagTask oTTask in this.m_TTaskList)
            {
                // Every task is reset before any work starts. The worker later sets OK, warnings
                // or error on each task it reaches.
                oTTask.SetNotTaggedYet();

                FileInfo finfo = new FileInfo(oTTask.InputFilename);
                string stFilenameNoExtension = Path.GetFileNameWithoutExtension(finfo.Name);
                string stFileExtension = Path.GetExtension(finfo.Name);
                // For example, input "D:\de\bai1.docx" gives "bai1-TAG.docx", placed beside the
                // input or in the chosen folder.
                string stOutputFilenameOnly = string.Format("{0}-TAG{1}", stFilenameNoExtension, stFileExtension);
                if (bWriteOutputAtTheSameInputFolder)
                    oTTask.OutputFilename = Path.Combine(finfo.Directory.FullName, stOutputFilenameOnly);
                else
                    oTTask.OutputFilename = Path.Combine(stOutputFolder, stOutputFilenameOnly);
            }

            //
            // Perform tagging
            //

            BackgroundWorker bw = new BackgroundWorker();
            // Both flags must be set before CancelAsync and ReportProgress are used;
            // BackgroundWorker throws InvalidOperationException otherwise.
            bw.WorkerSupportsCancellation = true;
            bw.WorkerReportsProgress = true;
            bw.DoWork += bw_DoWork;
            // Raised on the UI thread because the worker is started from it, so the label can be
            // set directly. UserState is the "n/total: path" string built in bw_DoWork.
            bw.ProgressChanged += delegate(object oSender, ProgressChangedEventArgs oE)
            {
                this.lblProgress.Text = oE.UserState.ToString();
            };
            bw.RunWorkerCompleted += delegate(object oSender, RunWorkerCompletedEventArgs oE)
            {
                // The stop click disabled btnStart, so that marks a stopped run. CancellationPending
                // is already cleared when this event is raised.
                bool bStopped = !this.btnStart.Enabled;
                this.picBusy.Visible = false;
                this.lblProgress.Visible = false;
                this.btnStart.Enabled = true;
                this.btnStart.Text = "Bắt đầu";
                this.btnStart.Tag = null;
                this.btnClose.Enabled = true;

                // DoWork breaks out of its loop without setting Cancel, so Cancelled stays false
                // and bStopped is what marks a cancelled run. Result still holds the counts of the
                // files finished before the stop.
                if (bStopped || oE.Cancelled)
                {
                    if (oE.Result == null)
                        MessageBox.Show("Đã huỷ ngang bởi người dùng");
                    else
                        MessageBox.Show("Đã huỷ ngang bởi người dùng. Kết quả:\n" + oE.Result.ToString());
                }
                else
                {
                    MessageBox.Show("Đã thực hiện chuyển đổi xong. Kết quả:\n" + oE.Result.ToString());
                }
            };
            // Puts the form into its busy state: Close is disabled, and Tag makes the next Start
            // click a Stop and blocks FormClosing. RunWorkerCompleted undoes each of these.
            this.btnClose.Enabled = false;
            this.btnStart.Tag = bw;
            this.btnStart.Text = "Dừng lại";
            this.picBusy.Visible = true;
            this.lblProgress.Text = "";
            this.lblProgress.Visible = true;
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. Each file is processed inside its own try, so a failure
        /// counts that file as an error and the loop moves on to the next. A failed tag insertion
        /// only adds a warning and does not fail the file.
        /// </summary>
        private void bw_DoWork(object oSender, DoWorkEventArgs oE)
        {
            int result_success = 0;
            int result_warnings = 0;
            int result_errors = 0;
            for (int i = 0; i < this.m_TTaskList.Count; i++)
            {
                // Cancellation is checked only between files, so a file already in progress is
                // finished and saved.
                if (((BackgroundWorker)oSender).CancellationPending)
                {
                    break;
                }

                TagTask oTTask = this.m_TTaskList[i];

                // For example "3/10: D:\de\bai3.docx", shown in lblProgress.
                string stStatusMessage = string.Format("{0}/{1}: {2}", i + 1, this.m_TTaskList.Count, oTTask.InputFilename);
                ((BackgroundWorker)oSender).ReportProgress(0, stStatusMessage);

                try
                {
                    List<Exception> warnings = new List<Exception>();

                    string stInputFilename = oTTask.InputFilename;
                    // Thrown into the per-file catch, so a missing input counts as an error for
                    // that file.
                    if (!File.Exists(stInputFilename))
                        throw new Exception("Tệp đầu vào không tồn tại");

                    string stOutputFilename = oTTask.OutputFilename;

                    // The tag strings come from shared program options and are read once per file.
                    TagOption oTagOption = MarkDocuments.Program.TagOptions;

                    using (DocX document = DocX.Load(stInputFilename))
                    {
                        //
                        // Collect paragraphs from the beginning to answer section.
                        // The one in the answer section will be ignored.
                        //

                        List<Paragraph> Paragraphs = document.Paragraphs;
                        // First pass: keep only the block and question heading paragraphs that
                        // appear before the answer heading; all other paragraphs in the question
                        // part are left untouched. The loop stops at the first paragraph whose
                        // trimmed, upper-cased text equals PHAN_DAP_AN exactly, so a heading
                        // carrying extra text is not recognised.
                        int cParagraphs = Paragraphs.Count;

                        List<Paragraph> lstDeQues = new List<Paragraph>();
                        int detach_answer_section_at = -1;
                        for (int i0 = 0; i0 < cParagraphs; i0++)
                        {
                            Paragraph paragraph = Paragraphs[i0];
                            string stText = paragraph.Text.Trim('\r', '\n', '\t', ' ').ToUpper();

                            //
                            // Answer section, stop collecting since here
                            //

                            if (stText == PHAN_DAP_AN)
                            {
                                detach_answer_section_at = i0;
                                break;
                            }

                            // Only block and question headings are kept for tagging.
                            if (laBatDauCau(stText) || laBatDauKhoi(stText))
                            {
                                //
                                // Collect to be tagged paragraphs
                                //

                                lstDeQues.Add(paragraph);
                            }
                        } // end for

                        //
                        // Collect the paragraphs of the answers
                        //

                        List<Paragraph> lstAnswers = new List<Paragraph>();

                        // The answer list starts with the answer heading paragraph itself, and the
                        // answer loop relies on that entry to close the question part. Without the
                        // heading, the list stays empty and no answer tagging is done.
                        if (detach_answer_section_at >= 0)
                        {
                            for (int i0 = detach_answer_section_at; i0 < cParagraphs; i0++)
                            {
                                lstAnswers.Add(Paragraphs[i0]);
                            }
                        }

                        //
                        // Remove empty items at the tail
                        //

                        for (int i0 = lstAnswers.Count - 1; i0 >= 0; )
                        {
                            // Empty paragraphs at the end are dropped so that the fixed offset
                            // used for the last answer's end tag counts only paragraphs with text.
                            // Removal stops at the first non-empty paragraph from the end.
                            Paragraph paragraph = lstAnswers[i0];
                            string stText = paragraph.Text.Trim(' ', '\t', '\n', '\r');
                            if (string.Empty == stText)
                            {
                                lstAnswers.RemoveAt(i0);
                                // The for has no increment; after each removal, i0 is reset to the
                                // new last index.
                                i0 = lstAnswers.Count - 1;
                                if (i0 < 0)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }


                        //
                        // Do the exam tagging
                        //

                        bool is_first_question_in_the_block = true;
                        // Cleared only in the block branch. It tracks whether the first block
                        // heading has been seen, which decides whether the section-begin tag is
                        // emitted.
                        bool is_first_question = true;

                        for (int i0 = 0; i0 < lstDeQues.Count; i0++)
                        {
                            Paragraph paragraph = lstDeQues[i0];
                            // Only leading whitespace is trimmed here; the heading checks trim
                            // tabs and spaces at both ends themselves.
                            string stText = paragraph.Text.TrimStart('\t', '\r', '\n', ' ').ToUpper();

                            // Example: headings KHỐI 1, CÂU 1, CÂU 2, KHỐI 2, CÂU 1 receive, in
                            // order: section plus block begin; question begin; question end plus
                            // begin; question end, block end and block begin; question begin. The
                            // last open question, block and section are closed later, at the
                            // answer heading.
                            bool isBeginKhoi = laBatDauKhoi(stText);
                            if (isBeginKhoi)
                            {
                                is_first_question_in_the_block = true;
                                if (is_first_question)
                                {
                                    //
                                    // Must be the correct knowledge block
                                    //
                                    string newTextAdded = oTagOption.PhanCauHoi_Begin + NEWLINE + oTagOption.KhoiCauHoi_Begin;
                                    try
                                    {
                                        #region Add knowledge block btag to the first block
                                        paragraph.InsertTextBeforeFirstVisibleChar(newTextAdded);
                                        #endregion // Add knowledge block btag to the first block
                                    }
                                    catch (Exception ex)
                                    {
                                        warnings.Add(new Exception(string.Format("Lỗi khi thêm thẻ cho khối câu hỏi đầu tiên [{0}]", paragraph.Text), ex));
                                    }

                                    is_first_question = false;
                                }
                                else
                                {
                                    try
                                    {
                                        paragraph.InsertTextBeforeFirstVisibleChar(oTagOption.CauHoi_End + NEWLINE + oTagOption.KhoiCauHoi_End + NEWLINE + oTagOption.KhoiCauHoi_Begin);
                                    }
                                    catch (Exception ex)
                                    {
                                        warnings.Add(new Exception(string.Format("Thêm thẻ cho khối câu hỏi [{0}]", paragraph.Text), ex));
                                    }
                                }
                            }
                            else
                            {
                                //
                                // CHECK IS BEGIN QUESTION
                                //
                                bool isBeginQuestion = laBatDauCau(stText);
                                // A question heading closes the previous question only if a
                                // question was already opened in the current block.
                                if (isBeginQuestion)  //new question among the block
                                {
                                    if (is_first_question_in_the_block)
                                    {
                                        try
                                        {
                                            paragraph.InsertTextBeforeFirstVisibleChar(oTagOption.CauHoi_Begin);
                                        }
                                        catch (Exception ex)
                                        {
                                            warnings.Add(new Exception(string.Format("Lỗi khi thêm thẻ cho câu hỏi đầu tiên của khối [{0}]", paragraph.Text), ex));
                                        }
                                        
                                        is_first_question_in_the_block = false;
                                    }
                                    else
                                    {
                                        try
                                        {
                                            paragraph.InsertTextBeforeFirstVisibleChar(oTagOption.CauHoi_End + NEWLINE + oTagOption.CauHoi_Begin);
                                        }
                                        catch (Exception ex)
                                        {
                                            warnings.Add(new Exception(string.Format("Lỗi khi thêm thẻ cho câu hỏi trong khối [{0}]", paragraph.Text), ex));
                                        }
                                        
                                    } 
                                }
                            }
                        }

                        //
                        // Đánh dấu đáp án
                        //

                        bool is_first_block_of_answers = true;
                        // Tracks whether the next answer heading is the first in its block. When
                        // it is not, the paragraph before that heading gets the previous answer's
                        // end tag.
                        bool p_first_answer_of_block = true;
                        int p_nQuestionsFound = 0;

                        for (int i0 = 0; i0 < lstAnswers.Count; i0++) //for every p in answers section
                        {
                            Paragraph paragraph = lstAnswers[i0];
                            string stText = paragraph.Text.Trim('\t', '\r', '\n', ' ').ToUpper();

                            // Cuối cùng cũng gặp phần đáp án
                            if (stText == PHAN_DAP_AN)
                            {
                                // Closes the last open question, block and question section in
                                // front of the answer heading, then appends the answer-section
                                // begin tag on a new line. The answer heading is the list's first
                                // entry, so this runs before any answer tag.
                                try
                                {
                                    paragraph.InsertTextBeforeFirstVisibleChar(string.Format("{0}\r\n{1}\r\n{2}\r\n",
                                        oTagOption.CauHoi_End, 
                                        oTagOption.KhoiCauHoi_End, 
                                        oTagOption.PhanCauHoi_End));
                                    paragraph.AppendLine(oTagOption.PhanDapAn_Begin);
                                }
                                catch (Exception ex)
                                {
                                    warnings.Add(new Exception(string.Format("Lỗi khi thêm thẻ bắt đầu phần đáp án cho [{0}]", paragraph.Text), ex));
                                }
                            }
                            else //else phan khac phan PHAN_DAP_AN
                            {
                                //
                                // Đúng là khối câu hỏi
                                //
                                bool mayBeBeginKhoi = laBatDauKhoi(stText);

                                if (mayBeBeginKhoi)
                                {
                                    p_first_answer_of_block = true;

                                    if (!is_first_block_of_answers)
                                    {
                                        // The previous block's last answer is closed on the
                                        // paragraph three positions above this block heading; for
                                        // example, a heading at 12 puts the end tag on paragraph
                                        // 9. The offset is fixed, and the step is skipped while no
                                        // answer heading has been seen.
                                        int indx = i0 - 3;

                                        if (indx >= 0 && p_nQuestionsFound > 0)
                                        {
                                            Paragraph pAbove3 = lstAnswers[indx];
                                            try
                                            {
                                                pAbove3.Append(oTagOption.DapAn_End);
                                            }
                                            catch (Exception ex)
                                            {
                                                warnings.Add(new Exception(string.Format("Lỗi khi thêm thẻ kết thúc cho đáp án trước khối [{0}]", paragraph.Text), ex));
                                            }
                                            
                                        }
                                    }

                                    is_first_block_of_answers = false;
                                }
                                else
                                {
                                    //
                                    // Là câu trả lời
                                    //
                                    bool mayBeBeginCau = laBatDauCau(stText);
                                    if (mayBeBeginCau)
                                    {
                                        try
                                        {
                                            paragraph.InsertTextBeforeFirstVisibleChar(oTagOption.DapAn_Begin);
                                        }
                                        catch (Exception ex)
                                        {
                                            warnings.Add(new Exception(string.Format("Lỗi khi thêm thẻ bắt đầu đáp án cho câu [{0}]", paragraph.Text), ex));
                                        }

                                        p_nQuestionsFound++;

                                        // From the second answer in a block onward, the paragraph
                                        // just before this heading gets the previous answer's end
                                        // tag.
                                        if (!p_first_answer_of_block)
                                        {
                                            int index = i0 - 1;
                                            if (0 <= index && index <= lstAnswers.Count - 1)
                                            {
                                                try
                                                {
                                                    Paragraph paragraphPrev = lstAnswers[index];
                                                    paragraphPrev.Append(oTagOption.DapAn_End);
                                                }
                                                catch (Exception ex)
                                                {
                                                    warnings.Add(new Exception(string.Format("Lỗi khi thêm thẻ kết thúc đáp án cho câu hỏi [{0}]", paragraph.Text), ex));
                                                }
                                            }
                                        }

                                        p_first_answer_of_block = false;
                                    }
                                }
                            }
                        }

                        //PRINT TAG FOR THE LAST
                        int indexOfLastAnswerParagraph = lstAnswers.Count - 3;
                        if (0 <= indexOfLastAnswerParagraph && indexOfLastAnswerParagraph <= lstAnswers.Count - 1)
                        {
                            Paragraph p = lstAnswers[indexOfLastAnswerParagraph];
                            p.Append(oTagOption.DapAn_End);
                        }

                        if (lstAnswers.Count > 0)
                        {
                            // The answer-section end tag goes into a new paragraph after the
                            // document's last table. With no tables, the index is out of range and
                            // the file is recorded as an error.
                            document.Tables[document.Tables.Count - 1].InsertParagraphAfterSelf(oTagOption.PhanDapAn_End);
                        }

                        //
                        // Save the document at the specified output filename
                        //
                        document.SaveAs(stOutputFilename);
                    }

                    //
                    // Ghi nhận thành công
                    //

                    StringBuilder oBuilder = new StringBuilder();
                    // Each warning adds a non-empty "message:full exception text" line, so the
                    // string is empty exactly when no warnings were raised.
                    for (int i0 = 0; i0 < warnings.Count; i0++)
                        oBuilder.AppendFormat("{0}:{1}\r\n", warnings[i0].Message, warnings[i0].ToString());
                    
                    string strWarnings = oBuilder.ToString();

                    if (string.IsNullOrEmpty(strWarnings))
                    {
                        oTTask.SetOK();
                        result_success++;
                    }
                    else
                    {
                        oTTask.SetWarnings(warnings.Count, strWarnings);
                        result_warnings++;
                    }
                }
                catch (Exception ex)
                {
                    //
                    // Ghi nhận lỗi xảy ra
                    //
                    oTTask.SetError(ex);
                    result_errors++;
                }
            }

            //
            // Báo cáo kết quả
            //
            oE.Result = string.Format("   - Số tệp thành công: {0}\n   - Số tệp có cảnh báo: {1}\n   - Số tệp lỗi: {2}", result_success, result_warnings, result_errors);
        }

        /// <summary>
        /// Refuses to close while a run is active (Tag is set), because the worker still reads the
        /// task list and reports to the form's label.
        /// </summary>
        private void FormDoTagging_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.btnStart.Tag != null)
                e.Cancel = true;
        }
        #endregion // Event handlers

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer-created components when called with disposing true, then lets Form
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: builds the controls, wires the click, change and FormClosing handlers,
        /// and loads the busy image from the form's resources. picBusy and lblProgress start hidden
        /// and are shown only during a run.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormDoTagging));
            this.label1 = new System.Windows.Forms.Label();
            this.radWriteOutputAtTheSameInputFolder = new System.Windows.Forms.RadioButton();
            this.radWriteOutputAtCustomFolder = new System.Windows.Forms.RadioButton();
            this.tbxOutputFolder = new System.Windows.Forms.TextBox();
            this.lnkSelectOutputFolder = new System.Windows.Forms.LinkLabel();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.picBusy = new System.Windows.Forms.PictureBox();
            this.lblProgress = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picBusy)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(176, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Nơi lưu trữ tệp được đánh dấu:";
            // 
            // radWriteOutputAtTheSameInputFolder
            // 
            this.radWriteOutputAtTheSameInputFolder.AutoSize = true;
            this.radWriteOutputAtTheSameInputFolder.Location = new System.Drawing.Point(40, 34);
            this.radWriteOutputAtTheSameInputFolder.Name = "radWriteOutputAtTheSameInputFolder";
            this.radWriteOutputAtTheSameInputFolder.Size = new System.Drawing.Size(251, 19);
            this.radWriteOutputAtTheSameInputFolder.TabIndex = 1;
            this.radWriteOutputAtTheSameInputFolder.TabStop = true;
            this.radWriteOutputAtTheSameInputFolder.Text = "Cùng thư mục của tệp ngân hàng câu hỏi";
            this.radWriteOutputAtTheSameInputFolder.UseVisualStyleBackColor = true;
            this.radWriteOutputAtTheSameInputFolder.CheckedChanged += new System.EventHandler(this.radWriteOutputAtTheSameInputFolder_CheckedChanged);
            // 
            // radWriteOutputAtCustomFolder
            // 
            this.radWriteOutputAtCustomFolder.AutoSize = true;
            this.radWriteOutputAtCustomFolder.Location = new System.Drawing.Point(40, 59);
            this.radWriteOutputAtCustomFolder.Name = "radWriteOutputAtCustomFolder";
            this.radWriteOutputAtCustomFolder.Size = new System.Drawing.Size(109, 19);
            this.radWriteOutputAtCustomFolder.TabIndex = 1;
            this.radWriteOutputAtCustomFolder.TabStop = true;
            this.radWriteOutputAtCustomFolder.Text = "Lưu ra thư mục";
            this.radWriteOutputAtCustomFolder.UseVisualStyleBackColor = true;
            this.radWriteOutputAtCustomFolder.CheckedChanged += new System.EventHandler(this.radWriteOutputAtTheSameInputFolder_CheckedChanged);
            // 
            // tbxOutputFolder
            // 
            this.tbxOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxOutputFolder.Location = new System.Drawing.Point(155, 58);
            this.tbxOutputFolder.Name = "tbxOutputFolder";
            this.tbxOutputFolder.Size = new System.Drawing.Size(390, 21);
            this.tbxOutputFolder.TabIndex = 2;
            // 
            // lnkSelectOutputFolder
            // 
            this.lnkSelectOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkSelectOutputFolder.AutoSize = true;
            this.lnkSelectOutputFolder.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.lnkSelectOutputFolder.Location = new System.Drawing.Point(551, 61);
            this.lnkSelectOutputFolder.Name = "lnkSelectOutputFolder";
            this.lnkSelectOutputFolder.Size = new System.Drawing.Size(94, 15);
            this.lnkSelectOutputFolder.TabIndex = 3;
            this.lnkSelectOutputFolder.TabStop = true;
            this.lnkSelectOutputFolder.Text = "Chọn thư mục...";
            this.lnkSelectOutputFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSelectOutputFolder_LinkClicked);
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.Location = new System.Drawing.Point(466, 102);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(87, 30);
            this.btnStart.TabIndex = 4;
            this.btnStart.Text = "Bắt đầu";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(559, 102);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(85, 30);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "Đóng lại";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // picBusy
            // 
            this.picBusy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.picBusy.Image = ((System.Drawing.Image)(resources.GetObject("picBusy.Image")));
            this.picBusy.Location = new System.Drawing.Point(15, 109);
            this.picBusy.Name = "picBusy";
            this.picBusy.Size = new System.Drawing.Size(16, 16);
            this.picBusy.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picBusy.TabIndex = 10;
            this.picBusy.TabStop = false;
            this.picBusy.Visible = false;
            // 
            // lblProgress
            // 
            this.lblProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProgress.AutoEllipsis = true;
            this.lblProgress.Location = new System.Drawing.Point(38, 109);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(422, 13);
            this.lblProgress.TabIndex = 11;
            this.lblProgress.Text = "label2";
            this.lblProgress.Visible = false;
            // 
            // FormDoTagging
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(659, 146);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.picBusy);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.lnkSelectOutputFolder);
            this.Controls.Add(this.tbxOutputFolder);
            this.Controls.Add(this.radWriteOutputAtCustomFolder);
            this.Controls.Add(this.radWriteOutputAtTheSameInputFolder);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDoTagging";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Thuc hien danh dau...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormDoTagging_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.picBusy)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Windows Form Designer generated code
    } // End of FormDoTagging
} // End of NameSpace
