/*
 * Tags a Word exam document by inserting marker strings from a TagOption around its question
 * section, blocks, questions and answers, using the Novacode DocX library, and saves the result as
 * a new file. Paragraphs are sorted by two prefix tests: laBatDauKhoi finds block headings and
 * laBatDauCau finds question lines. The upper-cased heading PHAN_DAP_AN splits the paragraphs into
 * a question part and an answer part. btnProcess_Click runs the pass on a BackgroundWorker with
 * progress and cancellation. DoTaggingDocument runs the same pass synchronously and returns its
 * result or exception in a TaggerOutput, and ExportTaggedDocumentOf is a variant that matches raw
 * prefixes and writes to a temporary file. Each pass walks the paragraphs in order, keeps
 * first-block and first-question flags, and collects insertion failures as a text report instead
 * of stopping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using System.Xml.XPath;

using Novacode;
using QuanLyNganHangDe.DAL;

namespace MarkDocuments
{
    /// <summary>
    /// Window with input and output path boxes, start and cancel buttons, a progress label and a
    /// list/text split view; all tagging passes share the static constants and prefix tests below.
    /// </summary>
    public class FormTest : Form
    {
        /// <summary>
        /// Characters that end the number after a KHỐI or CÂU prefix. Because the space is one of
        /// them, "CÂU 1.1 (2 ĐIỂM)" is cut to "CÂU 1.1" before the character check.
        /// </summary>
        private static string SEP = " ( \r\n\t";
        private static string KHOI = "KHỐI ";
        /// <summary>
        /// The cut heading is checked from index 0, so the prefix's own letters must be in this set
        /// too. Digits, '.' and ':' let "KHỐI 2." or "KHỐI 1.3:" pass, while "KHỐI A" fails at 'A'.
        /// </summary>
        private static string KHOI_CHARS = "KHỐI 0123456789.:";
        /// <summary>
        /// Compared case-sensitively, so a paragraph written "Câu" only matches after its text has
        /// been upper-cased.
        /// </summary>
        private static string CAU = "CÂU ";
        /// <summary>
        /// Plays the same role for question lines as KHOI_CHARS does for blocks: "CÂU 12:" passes,
        /// while "CÂU HỎI" fails at 'H'.
        /// </summary>
        private static string CAU_CHARS = "CÂU 0123456789.:";
        /// <summary>
        /// Must equal the whole paragraph text after trimming and upper-casing. The first paragraph
        /// that does ends the question scan and becomes the first item of the answer list.
        /// </summary>
        private static string PHAN_DAP_AN = "II. PHẦN ĐÁP ÁN";
        /// <summary>
        /// Joins several tags inserted into the same paragraph, in the worker and in
        /// DoTaggingDocument; ExportTaggedDocumentOf uses "\r\n" instead.
        /// </summary>
        private static string NEWLINE = " \n";
        /// <summary>
        /// The worker reports every PROGRESS_STEP-th paragraph only. A report for each one floods
        /// the UI thread, so the window would neither repaint nor take a click until the run ends.
        /// </summary>
        private static int PROGRESS_STEP = 100;

        /// <summary>
        /// Read once, when the class is first initialized, on whichever thread touches it first. It
        /// is null if that thread has no synchronization context at that moment.
        /// </summary>
        public static SynchronizationContext MainContext = SynchronizationContext.Current;

        /// <summary>
        /// Immutable pair of paths handed to a run; btnProcess_Click builds it from the trimmed
        /// text box contents.
        /// </summary>
        public class TaggerInput
        {
            public string InputFileName { get; private set; }
            public string OutputFileName { get; private set; }

            public TaggerInput(string inputFileName, string outputFileName)
            {
                this.InputFileName = inputFileName;
                this.OutputFileName = outputFileName;
            }
        }

        /// <summary>
        /// Outcome of a run: either Error is set, or the elapsed milliseconds and the joined error
        /// report are.
        /// </summary>
        public class TaggerOutput
        {
            public Exception Error { get; private set; }
            public long TotalWorkingTime { get; private set; }
            /// <summary>
            /// Empty when every insertion succeeded. Otherwise it holds one "message:details" line
            /// per collected failure, separated by CRLF.
            /// </summary>
            public string TotalErrors { get; private set; }

            public TaggerOutput(long totalWorkingTime, string totalErrors)
            {
                this.Error = null;
                this.TotalWorkingTime = totalWorkingTime;
                this.TotalErrors = totalErrors;
            }

            /// <summary>
            /// Failure form: TotalWorkingTime stays 0 and TotalErrors stays null, so callers must
            /// test Error before reading the other two.
            /// </summary>
            public TaggerOutput(Exception exc)
            {
                this.Error = exc;
            }
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDocumentFileName;
        private System.Windows.Forms.TextBox txtOutputDocumentFileName;
        private System.Windows.Forms.Button btnProcess;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.BindingSource bindingSource1;
        private System.Windows.Forms.SplitContainer container;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.Button btnCancel;

        public FormTest()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Needs the text, trimmed of tabs and spaces only, to start with KHOI. Everything before
        /// the first SEP character after the prefix, or the whole text without one, must be in
        /// KHOI_CHARS. The comparison is case-sensitive, so callers upper-case first. Text shorter
        /// than the prefix returns false.
        /// </summary>
        static bool laBatDauKhoi(String stText)
        {
            stText = stText.Trim(new char[] { '\t', ' ' });
            if (stText.StartsWith(KHOI) == false)
                return false;
            int endOfLinePos = -1;
            for (int i = KHOI.Length; i < stText.Length; i++)
                if (SEP.Contains(stText[i])) { endOfLinePos = i; break; }
            if (endOfLinePos < 0)
                endOfLinePos = stText.Length;
            // Example: "KHỐI 2 (3 CÂU)" is cut at the space at index 6 to "KHỐI 2", which passes.
            // "KHỐI 2A" has no separator, so the whole text is checked and 'A' fails.
            stText = stText.Substring(0, endOfLinePos);
            for (int i = 0; i < stText.Length; i++)
                if (KHOI_CHARS.Contains(stText[i]) == false)
                    return false;
            return true;
        }

        /// <summary>
        /// Applies the same test as laBatDauKhoi, using CAU and CAU_CHARS. Example: "\tCÂU 3.2:
        /// ..." trims to "CÂU 3.2: ...", the scan from index 4 stops at the space after "3.2:", and
        /// "CÂU 3.2:" passes. A bare "CÂU" loses its trailing space to the trim, so it fails the
        /// prefix test.
        /// </summary>
        static bool laBatDauCau(String stText)
        {
            stText = stText.Trim(new char[] { '\t', ' ' });

            if (stText.StartsWith(CAU) == false)
                return false;
            int endOfLinePos = -1;
            for (int i = CAU.Length; i < stText.Length; i++)
                if (SEP.Contains(stText[i])) { endOfLinePos = i; break; }
            if (endOfLinePos < 0)
                endOfLinePos = stText.Length;
            stText = stText.Substring(0, endOfLinePos);
            for (int i = 0; i < stText.Length; i++)
                if (CAU_CHARS.Contains(stText[i]) == false)
                    return false;
            return true;
        }

        /// <summary>
        /// Starts one background tagging run per click. The three handlers are attached to a new
        /// worker each time, so nothing is carried over from an earlier run. The worker receives
        /// only the two paths and reads the tag strings itself from Program.TagOptions.
        /// </summary>
        private void btnProcess_Click(object sender, EventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            // Runs off the UI thread and touches no controls. It reaches the form only through
            // ReportProgress and oE.Result, and any exception thrown here arrives in
            // RunWorkerCompleted as oE.Error.
            worker.DoWork += (object oSender, DoWorkEventArgs oE) =>
            {
                #region Thực hiện thao tác nền

                // Danh sách các lỗi xuất hiện:
                List<Exception> exceptions = new List<Exception>();

                // Các thành phần đầu vào:
                TaggerInput input = oE.Argument as TaggerInput;
                // oSender is the worker that raised DoWork; it is needed both to poll
                // CancellationPending and to report progress.
                BackgroundWorker oWorker = oSender as BackgroundWorker;


                // Dùng để đo thời gian
                Stopwatch sw = new Stopwatch();
                // Timing covers loading, all three phases and the save, and the completion message
                // shows it.
                sw.Start();

                // Đường dẫn tệp đầu vào
                string stFilename = input.InputFileName;
                // A missing file throws before DocX is opened, and the completed handler then
                // shows this message through oE.Error.
                if (File.Exists(stFilename) == false)
                    throw new Exception("Tệp đầu vào không tồn tại");

                // Đường dẫn tệp đầu ra
                string stOutputFilename = input.OutputFileName;

                // Lấy tùy chọn đánh dấu thẻ
                TagOption option = MarkDocuments.Program.TagOptions;

                // Sử dụng thư viện docx
                using (DocX docx = DocX.Load(stFilename))
                {
                    #region Xác định vị trí câu hỏi/đáp án

                    // Lấy tất cả các đoạn
                    List<Paragraph> paragraphs = docx.Paragraphs;
                    int nTotalParagraph = paragraphs.Count;

                    // Selected Questions
                    List<Paragraph> selectedQuestionParagraphs = new List<Paragraph>();

                    // Tìm vị trí của các khối/câu hỏi
                    int dapAnStartIndex = -1;
                    for (int i = 0; i < nTotalParagraph; i++)
                    {
                        // Cancelling marks the run cancelled and returns without setting Result or
                        // saving the output.
                        if (oWorker.CancellationPending)
                        {
                            oE.Cancel = true;
                            return;
                        }

                        Paragraph paragraph = paragraphs[i];
                        // CR and LF are trimmed here as well, and the text is upper-cased so the
                        // headings can match the upper-case constants; the paragraph itself is not
                        // changed.
                        string stText = paragraph.Text
                            .Trim(new char[] { '\r', '\n', '\t', ' ' })
                            .ToUpper();

                        // With PROGRESS_STEP at 100, reports go out at i = 0, 100, 200 and so on,
                        // shown one-based as 1, 101, 201.
                        if (i % PROGRESS_STEP == 0)
                            oWorker.ReportProgress(0, String.Format("I/ Nhận diện câu hỏi/đáp án {0}/{1}.", i + 1, nTotalParagraph));

                        if (stText == PHAN_DAP_AN)
                        {
                            dapAnStartIndex = i;
                            break;
                        }
                        else if (laBatDauCau(stText) || laBatDauKhoi(stText))
                            selectedQuestionParagraphs.Add(paragraph);
                    }

                    // Lấy tất cả các đáp án:
                    List<Paragraph> selectedAnswerParagraphs = new List<Paragraph>();
                    // The answer list starts at the heading itself, so the heading is its first
                    // item and receives PhanDapAn_Begin in phase III.
                    for (int i = dapAnStartIndex; i < nTotalParagraph; i++)
                    {
                        if (oWorker.CancellationPending)
                        {
                            oE.Cancel = true;
                            return;
                        }
                        if (i % PROGRESS_STEP == 0)
                            oWorker.ReportProgress(0, String.Format("I/ Nhận diện câu hỏi/đáp án {0}/{1}.(*)", i + 1, nTotalParagraph));
                        selectedAnswerParagraphs.Add(paragraphs[i]);
                    }

                    // Trailing blank paragraphs are dropped from the list only; the document keeps
                    // them. This makes the "Count - 3" end-tag position below count back from the
                    // last non-blank line. The heading is never blank, so the loop stops at it at
                    // the latest.
                    int iLastEmptyParagraphIndex = selectedAnswerParagraphs.Count - 1;
                    while (true)
                    {
                        Paragraph paragraph = selectedAnswerParagraphs[iLastEmptyParagraphIndex];
                        string stText = paragraph.Text
                            .Trim(new char[] { ' ', '\t', '\n', '\r' });
                        if (stText == "")
                        {
                            selectedAnswerParagraphs.RemoveAt(iLastEmptyParagraphIndex);
                            iLastEmptyParagraphIndex = selectedAnswerParagraphs.Count - 1;
                            if (iLastEmptyParagraphIndex < 0)
                                break;
                        }
                        else
                            break;
                    }

                    #endregion


                    #region Xử lí các câu hỏi


                    // Số lượng câu hỏi
                    int numberOfSelectedQuestionParagraphs = selectedQuestionParagraphs.Count;

                    // Câu hỏi có phải đầu tiên không
                    bool bIsFirstGroup = true;

                    // Câu hỏi trước đó có phải câu hỏi đầu tiên của nhóm không
                    bool bIsFirstQuestion = true;
                    // Phase II uses two flags to choose the tags placed in front of each heading.
                    // Example for KHỐI 1, CÂU 1, CÂU 2, KHỐI 2, CÂU 3: [section begin, block
                    // begin], [question begin], [question end, question begin], [question end,
                    // block end, block begin], [question begin]. The tail after the loop closes
                    // the last question and block.
                    for (int i = 0; i < selectedQuestionParagraphs.Count; i++)
                    {

                        if (oWorker.CancellationPending)
                        {
                            oE.Cancel = true;
                            return;
                        }

                        // Progress here counts collected headings, not all paragraphs in the
                        // document.
                        if (i % PROGRESS_STEP == 0)
                            oWorker.ReportProgress(0, String.Format("II/ Bổ sung thẻ cho câu hỏi {0}/{1}.", i + 1, numberOfSelectedQuestionParagraphs));

                        // Lấy đoạn phù hợp
                        Paragraph paragraph = selectedQuestionParagraphs[i];

                        // Lấy chữ phù hợp
                        string stText = paragraph.Text
                            .TrimStart(new char[] { '\t', '\r', '\n', ' ' })
                            .ToUpper();

                        // Nếu bắt đầu khối câu hỏi:
                        if (laBatDauKhoi(stText))
                        {
                            // A new block resets this flag, so its first question gets only an
                            // opening tag; the previous question was already closed in front of
                            // this heading.
                            bIsFirstQuestion = true;
                            if (bIsFirstGroup)
                            {
                                // Phần đầu tiên thì thêm PhanCauHoi_Begin + KhoiCauHoi_Begin vào đằng trước
                                String stAddedValue = option.PhanCauHoi_Begin + NEWLINE +
                                                      option.KhoiCauHoi_Begin;

                                // Insertion failures are wrapped with the paragraph text and
                                // collected, so one bad paragraph does not stop the run. The flag
                                // below flips even after a failure, so every later block is
                                // treated as not the first.
                                try
                                {
                                    // Đánh dấu phần tiếp theo là không phải là phần đầu tiên nữa
                                    System.Diagnostics.Debug.WriteLine("Là khối câu hỏi đầu tiên: Insert " + stAddedValue);
                                    paragraph.InsertTextBeforeFirstVisibleChar(stAddedValue);
                                }
                                catch (Exception exc)
                                {
                                    exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ cho khối câu hỏi đầu tiên [{0}]", paragraph.Text), exc));
                                }
                                bIsFirstGroup = false;
                            }
                            else
                            {
                                try
                                {
                                    // In front of this heading, the tags close the previous
                                    // block's last question, then close that block, then open this
                                    // block.
                                    paragraph.InsertTextBeforeFirstVisibleChar(
                                        option.CauHoi_End + NEWLINE +
                                        option.KhoiCauHoi_End + NEWLINE +
                                        option.KhoiCauHoi_Begin);
                                }
                                catch (Exception exc)
                                {
                                    exceptions.Add(new Exception(String.Format("Thêm thẻ cho khối câu hỏi [{0}]", paragraph.Text), exc));
                                }
                            }
                        }
                        else if (laBatDauCau(stText))
                        {
                            // A question met before any block heading also takes this branch; it
                            // gets an opening question tag with no section or block tag before it.
                            if (bIsFirstQuestion)
                            {
                                // Nếu là câu đầu tiên của khối câu hỏi-> Thêm thẻ
                                try
                                {
                                    paragraph.InsertTextBeforeFirstVisibleChar(
                                        option.CauHoi_Begin);
                                }
                                catch (Exception exc)
                                {
                                    exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ cho câu hỏi đầu tiên của khối [{0}]", paragraph.Text), exc));
                                }
                                // Flips whether or not the insert succeeded, so the next question
                                // in the block always gets the close-then-open pair.
                                bIsFirstQuestion = false;
                            }
                            else
                            {
                                // Nếu không là câu hỏi đầu tiên, thêm thẻ kết thúc
                                // câu hỏi trước đó và thẻ bắt đầu cho câu hiện tại
                                try
                                {
                                    // The previous question's closing tag comes first and this
                                    // question's opening tag second, both in front of this line.
                                    paragraph.InsertTextBeforeFirstVisibleChar(
                                        option.CauHoi_End + NEWLINE +
                                        option.CauHoi_Begin);
                                }
                                catch (Exception exc)
                                {
                                    exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ cho câu hỏi trong khối [{0}]", paragraph.Text), exc));
                                }
                            }
                        }
                    }

                    // Chèn phần đuôi:
                    Paragraph beginOfAnswerParagraph = paragraphs[dapAnStartIndex - 1];
                    // Adds the same tail as in DoTaggingDocument. These three AppendLine calls are
                    // outside any try, so a failure here aborts the run instead of joining the
                    // error list.
                    beginOfAnswerParagraph.AppendLine(option.CauHoi_End);
                    beginOfAnswerParagraph.AppendLine(option.KhoiCauHoi_End);
                    beginOfAnswerParagraph.AppendLine(option.PhanCauHoi_End);
                    #endregion


                    #region Xử lí phần đáp án

                    // Kết thúc phần câu hỏi / bắt đầu phần đáp án
                    // Có phải phần đầu tiên trong phần đáp án không
                    bool bIsBeginAnswer = true;

                    // Có phải phần đáp án đầu tiên trong trang không
                    bool bIsFirstAnswer = true;

                    // Số thứ tự đáp án
                    int iNumberOfAnswers = 0;

                    int numberOfSelectedAnswerParagraphs = selectedAnswerParagraphs.Count;
                    // Phase III puts DapAn_Begin on each answer question line and appends the
                    // matching DapAn_End to an earlier paragraph. That is the paragraph just
                    // before the next question, or the one three before the next block heading.
                    // bIsBeginAnswer means the last heading seen was a block heading, so no
                    // earlier answer in this block needs closing. bIsFirstAnswer stays true until
                    // the first block heading.
                    for (int i = 0; i < selectedAnswerParagraphs.Count; i++)
                    {

                        if (oWorker.CancellationPending)
                        {
                            oE.Cancel = true;
                            return;
                        }

                        if (i % PROGRESS_STEP == 0)
                            oWorker.ReportProgress(0, String.Format("III/Bổ sung thẻ cho đáp án {0}/{1}.", i + 1, numberOfSelectedAnswerParagraphs));

                        // Lấy đoạn phù hợp
                        Paragraph paragraph = selectedAnswerParagraphs[i];

                        // Lấy chữ phù hợp
                        string stText = paragraph.Text
                                        .Trim(new char[] { ' ', '\t', '\r', '\n' })
                                        .ToUpper();


                        // Nếu tiêu đề phần đáp án:
                        if (stText == PHAN_DAP_AN)
                        {
                            // The heading is the list's first item, so this branch normally runs
                            // once, at i = 0.
                            try
                            {
                                paragraph.InsertTextBeforeFirstVisibleChar(
                                    option.PhanDapAn_Begin);
                            }
                            catch (Exception exc)
                            {
                                exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ bắt đầu phần đáp án cho [{0}]", paragraph.Text), exc));
                            }
                        }
                        else if (laBatDauKhoi(stText))
                        {
                            // Nếu bắt đầu khối:
                            bIsBeginAnswer = true;

                            // Nếu không phải là dòng đầu tiên:
                            if (!bIsFirstAnswer)
                            {
                                // -> Chèn kết thúc đáp án vào đáp án trước của đáp án trước
                                int iOfAnswerIndex = i - 3;
                                // Closes the previous block's last answer, which is assumed to sit
                                // three paragraphs above this heading with two paragraphs in
                                // between. Example: last answer text at 14, blank lines at 15 and
                                // 16, "KHỐI 2" at 17, so DapAn_End goes on 14. The step is skipped
                                // until at least one answer has been counted.
                                if (iOfAnswerIndex >= 0 && iNumberOfAnswers > 0)
                                {
                                    Paragraph oOtherAnswerParagraph = selectedAnswerParagraphs[iOfAnswerIndex];
                                    try
                                    {
                                        oOtherAnswerParagraph.Append(option.DapAn_End);
                                    }
                                    catch (Exception exc)
                                    {
                                        exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ kết thúc cho đáp án trước khối [{0}]", paragraph.Text), exc));
                                    }
                                }
                            }
                            // From the first block heading on, every later block heading tries to
                            // close the previous block's last answer.
                            bIsFirstAnswer = false;
                        }
                        else if (laBatDauCau(stText))
                        {
                            try
                            {
                                paragraph.InsertTextBeforeFirstVisibleChar(
                                    option.DapAn_Begin);
                            }
                            catch (Exception exc)
                            {
                                exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ bắt đầu đáp án cho câu [{0}]", paragraph.Text), exc));
                            }

                            // Counts answer questions seen so far; the count is only used to skip
                            // the block-close step before any answer exists.
                            iNumberOfAnswers++;

                            if (!bIsBeginAnswer)
                            {
                                // When this question follows another in the same block, the
                                // previous answer ends on the paragraph just before this line. The
                                // lower bound fails only at i = 0, and the upper bound always
                                // holds inside the loop.
                                int iOfQuestionIndex = i - 1;
                                if (0 <= iOfQuestionIndex && iOfQuestionIndex <= selectedAnswerParagraphs.Count - 1)
                                {
                                    try
                                    {
                                        Paragraph oQuestionParagraph = selectedAnswerParagraphs[iOfQuestionIndex];
                                        oQuestionParagraph.Append(option.DapAn_End);
                                    }
                                    catch (Exception exc)
                                    {
                                        exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ kết thúc đáp án cho câu hỏi [{0}]", paragraph.Text), exc));
                                    }
                                }
                            }
                            // After any question, the next question in the same block closes this
                            // answer.
                            bIsBeginAnswer = false;
                        }
                    }

                    // Kết thúc đáp án, trước 2 dòng trống
                    int indexOfLastAnswerParagraph = selectedAnswerParagraphs.Count - 3;
                    // The last answer is closed on the third-from-last listed paragraph, leaving
                    // two paragraphs after it. With 20 items it lands on index 17; with fewer than
                    // 3 items no tag is added.
                    if (0 <= indexOfLastAnswerParagraph && indexOfLastAnswerParagraph <= selectedAnswerParagraphs.Count - 1)
                    {
                        Paragraph oInnerOfAnswerParagraph = selectedAnswerParagraphs[indexOfLastAnswerParagraph];
                        oInnerOfAnswerParagraph.Append(option.DapAn_End);
                    }
                    // Closes the answer section after the document's last table, not after its
                    // last paragraph. With no tables the index is -1, the call throws, and the run
                    // ends with Error; it is outside any try.
                    docx.Tables[docx.Tables.Count - 1].InsertParagraphAfterSelf(option.PhanDapAn_End);
                    #endregion

                    // Last progress report. Cancellation is not checked again after this point, so
                    // a cancel that arrives now still lets the file be written.
                    oWorker.ReportProgress(0, "Ghi ra tệp");

                    // Ghi ra tệp kết quả
                    docx.SaveAs(stOutputFilename);
                }

                // Dừng đo:
                sw.Stop();

                // Lỗi xuất hiện:
                StringBuilder errors = new StringBuilder();
                // Each failure becomes "Message:ToString()" on its own line; ToString repeats the
                // message and includes the inner exception raised by the DocX call.
                for (int i = 0; i < exceptions.Count; i++)
                    errors.AppendFormat("{0}:{1}\r\n", exceptions[i].Message, exceptions[i].ToString());

                // Result is set only when the run finishes; the early returns for cancellation
                // leave it unset.
                oE.Result = new TaggerOutput(sw.ElapsedMilliseconds, errors.ToString());

                #endregion
            };
            // Raised on the thread that called RunWorkerAsync, here the UI thread, so setting the
            // label is allowed. Every report passes a string in UserState and 0 as the percentage,
            // and the empty catch swallows any failure, such as a null UserState.
            worker.ProgressChanged += (object oSender, ProgressChangedEventArgs oE) =>
            {
                try
                {
                    lblProgress.Text = oE.UserState.ToString();
                }
                catch { }

            };
            // Runs on the UI thread after DoWork returns or throws. The buttons are restored
            // first, so the form is usable whichever branch follows.
            worker.RunWorkerCompleted += (object oSender, RunWorkerCompletedEventArgs oE) =>
            {
                BackgroundWorker oWorker = oSender as BackgroundWorker;

                btnCancel.Enabled = false;
                // Clearing Tag turns a later Cancel click into a no-op.
                btnCancel.Tag = null;
                btnProcess.Enabled = true;

                // DoWork sets Cancel when it stops on a cancellation, since not every runtime keeps
                // CancellationPending set until this handler runs (Mono clears it before).
                if (oE.Cancelled || oWorker.CancellationPending)
                {
                    MessageBox.Show("Quá trình chuyển đổi bị bỏ qua bởi người dùng");
                }
                else if (oE.Error != null)
                {
                    MessageBox.Show("Xuất hiện lỗi " + oE.Error.ToString());
                }
                else
                {
                    // Result is read only in this branch; reading it after a cancelled or failed
                    // run would throw.
                    TaggerOutput oTaggerOutput = oE.Result as TaggerOutput;
                    int result = Convert.ToInt32(oTaggerOutput.TotalWorkingTime);
                    String stTotalWorkingTime = "";

                    // Example timings: 850 gives "850ms", 12 999 gives "12s" because seconds are
                    // truncated, 125 000 gives "2m 5s", and 3 725 000 goes through the TimeSpan
                    // branch to "62m 5s", which keeps counting minutes past 60.
                    if (result < 1000)
                        stTotalWorkingTime = string.Format("{0}ms", result);
                    else if (result < 60 * 1000)
                        stTotalWorkingTime = string.Format("{0}s", result / 1000);
                    else if (result < 60 * 60 * 1000)
                    {
                        int seconds = result / 1000;
                        int minutes = seconds / 60;
                        int seconds_remain = seconds % 60;

                        stTotalWorkingTime = string.Format("{0}m {1}s", minutes, seconds_remain);
                    }
                    else
                    {
                        // This TimeSpan constructor takes days, hours, minutes, seconds and
                        // milliseconds; only the milliseconds are filled.
                        TimeSpan span = new TimeSpan(0, 0, 0, 0, result);
                        stTotalWorkingTime = string.Format("{0}m {1}s", (int)span.TotalMinutes, span.Seconds);
                    }

                    string stErrors = oTaggerOutput.TotalErrors;

                    if (string.IsNullOrEmpty(stErrors))
                        MessageBox.Show(string.Format("Đã chuyển đổi thành công trong {0}", stTotalWorkingTime));
                    else
                        MessageBox.Show(string.Format("Đã chuyển đổi xong trong {0}\nChi tiết lỗi: {1}", stTotalWorkingTime, stErrors));
                    // Progress text is cleared only after a successful run; after a cancel or an
                    // error the last progress message stays visible.
                    lblProgress.Text = "";
                }
            };

            // Cleared again by the completed handler; btnCancel.Tag lets "Bỏ qua" stop the run.
            btnProcess.Enabled = false;
            btnCancel.Enabled = true;
            btnCancel.Tag = worker;
            // The existence check on the input path happens inside DoWork, not here.
            worker.RunWorkerAsync(new TaggerInput(txtDocumentFileName.Text.Trim(), txtOutputDocumentFileName.Text.Trim()));
        }

        /// <summary>
        /// Synchronous version of the worker's pass: the same three phases, with the option passed
        /// in and no progress or cancellation. Any exception, such as a missing file or an
        /// out-of-range read on an unexpected layout, is caught and returned as TaggerOutput(exc).
        /// Insertion failures are collected into TotalErrors, as in the worker.
        /// </summary>
        public static TaggerOutput DoTaggingDocument(TaggerInput oTaggerInput, TagOption option)
        {
            try
            {
                #region Thực hiện thao tác nền

                // Danh sách các lỗi xuất hiện:
                List<Exception> exceptions = new List<Exception>();

                // Dùng để đo thời gian
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // Đường dẫn tệp đầu vào
                string stFilename = oTaggerInput.InputFileName;
                if (File.Exists(stFilename) == false)
                    throw new Exception("Tệp đầu vào không tồn tại");

                // Đường dẫn tệp đầu ra
                string stOutputFilename = oTaggerInput.OutputFileName;

                // Sử dụng thư viện docx
                using (DocX docx = DocX.Load(stFilename))
                {
                    #region Xác định vị trí câu hỏi/đáp án

                    // Lấy tất cả các đoạn
                    List<Paragraph> paragraphs = docx.Paragraphs;
                    int nTotalParagraph = paragraphs.Count;

                    // Selected Questions
                    List<Paragraph> selectedQuestionParagraphs = new List<Paragraph>();

                    // Tìm vị trí của các khối/câu hỏi
                    int dapAnStartIndex = -1;
                    // Sorts paragraphs the same way as the worker's phase I; paragraphs between
                    // headings are neither collected nor tagged.
                    for (int i = 0; i < nTotalParagraph; i++)
                    {

                        Paragraph paragraph = paragraphs[i];
                        string stText = paragraph.Text
                            .Trim(new char[] { '\r', '\n', '\t', ' ' })
                            .ToUpper();

                        if (stText == PHAN_DAP_AN)
                        {
                            dapAnStartIndex = i;
                            break;
                        }
                        else if (laBatDauCau(stText) || laBatDauKhoi(stText))
                            selectedQuestionParagraphs.Add(paragraph);
                    }

                    // Lấy tất cả các đáp án:
                    List<Paragraph> selectedAnswerParagraphs = new List<Paragraph>();
                    // The answer list starts at the heading. If no heading was found the start is
                    // -1, and this first read throws and is caught below.
                    for (int i = dapAnStartIndex; i < nTotalParagraph; i++)
                        selectedAnswerParagraphs.Add(paragraphs[i]);

                    // Drops trailing blank paragraphs from the list only, as in the worker; the
                    // heading stops the loop at the latest.
                    int iLastEmptyParagraphIndex = selectedAnswerParagraphs.Count - 1;
                    while (true)
                    {
                        Paragraph paragraph = selectedAnswerParagraphs[iLastEmptyParagraphIndex];
                        string stText = paragraph.Text
                            .Trim(new char[] { ' ', '\t', '\n', '\r' });
                        if (stText == "")
                        {
                            selectedAnswerParagraphs.RemoveAt(iLastEmptyParagraphIndex);
                            iLastEmptyParagraphIndex = selectedAnswerParagraphs.Count - 1;
                            if (iLastEmptyParagraphIndex < 0)
                                break;
                        }
                        else
                            break;
                    }

                    #endregion


                    #region Xử lí các câu hỏi


                    // Câu hỏi có phải đầu tiên không
                    bool bIsFirstGroup = true;

                    // Câu hỏi trước đó có phải câu hỏi đầu tiên của nhóm không
                    bool bIsFirstQuestion = true;
                    // Uses the same flag rules and tag sequences as the worker's phase II.
                    for (int i = 0; i < selectedQuestionParagraphs.Count; i++)
                    {


                        // Lấy đoạn phù hợp
                        Paragraph paragraph = selectedQuestionParagraphs[i];

                        // Lấy chữ phù hợp
                        string stText = paragraph.Text
                            .TrimStart(new char[] { '\t', '\r', '\n', ' ' })
                            .ToUpper();

                        // Nếu bắt đầu khối câu hỏi:
                        if (laBatDauKhoi(stText))
                        {
                            bIsFirstQuestion = true;
                            if (bIsFirstGroup)
                            {
                                // Phần đầu tiên thì thêm PhanCauHoi_Begin + KhoiCauHoi_Begin vào đằng trước
                                String stAddedValue = option.PhanCauHoi_Begin + NEWLINE +
                                                      option.KhoiCauHoi_Begin;

                                try
                                {
                                    paragraph.InsertTextBeforeFirstVisibleChar(stAddedValue);
                                }
                                catch (Exception exc)
                                {
                                    exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ cho khối câu hỏi đầu tiên [{0}]", paragraph.Text), exc));
                                }
                                // Đánh dấu phần tiếp theo là không phải là phần đầu tiên nữa
                                bIsFirstGroup = false;
                            }
                            else
                            {
                                try
                                {
                                    paragraph.InsertTextBeforeFirstVisibleChar(
                                        option.CauHoi_End + NEWLINE +
                                        option.KhoiCauHoi_End + NEWLINE +
                                        option.KhoiCauHoi_Begin);
                                }
                                catch (Exception exc)
                                {
                                    exceptions.Add(new Exception(String.Format("Thêm thẻ cho khối câu hỏi [{0}]", paragraph.Text), exc));
                                }
                            }
                        }
                        else if (laBatDauCau(stText))
                        {
                            if (bIsFirstQuestion)
                            {
                                // Nếu là câu đầu tiên của khối câu hỏi-> Thêm thẻ
                                try
                                {
                                    paragraph.InsertTextBeforeFirstVisibleChar(
                                        option.CauHoi_Begin);
                                }
                                catch (Exception exc)
                                {
                                    exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ cho câu hỏi đầu tiên của khối [{0}]", paragraph.Text), exc));
                                }
                                bIsFirstQuestion = false;
                            }
                            else
                            {
                                // Nếu không là câu hỏi đầu tiên, thêm thẻ kết thúc
                                // câu hỏi trước đó và thẻ bắt đầu cho câu hiện tại
                                try
                                {
                                    paragraph.InsertTextBeforeFirstVisibleChar(
                                        option.CauHoi_End + NEWLINE +
                                        option.CauHoi_Begin);
                                }
                                catch (Exception exc)
                                {
                                    exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ cho câu hỏi trong khối [{0}]", paragraph.Text), exc));
                                }
                            }
                        }
                    }

                    // Chèn phần đuôi:
                    Paragraph beginOfAnswerParagraph = paragraphs[dapAnStartIndex - 1];
                    // The tail goes on the paragraph just before the answer heading, so the last
                    // question's lines stay inside its tags, and closes in the order question,
                    // block, section, mirroring the opening tags. With the heading first in the
                    // document the index -1 throws and the run returns Error.
                    beginOfAnswerParagraph.AppendLine(option.CauHoi_End);
                    beginOfAnswerParagraph.AppendLine(option.KhoiCauHoi_End);
                    beginOfAnswerParagraph.AppendLine(option.PhanCauHoi_End);
                    #endregion


                    #region Xử lí phần đáp án

                    // Kết thúc phần câu hỏi / bắt đầu phần đáp án
                    // Có phải phần đầu tiên trong phần đáp án không
                    bool bIsBeginAnswer = true;

                    // Có phải phần đáp án đầu tiên trong trang không
                    bool bIsFirstAnswer = true;

                    // Số thứ tự đáp án
                    int iNumberOfAnswers = 0;

                    // Places answer tags by the same rules as the worker's phase III: DapAn_End
                    // goes just before the next question, three before the next block heading, and
                    // third from last at the end.
                    for (int i = 0; i < selectedAnswerParagraphs.Count; i++)
                    {


                        // Lấy đoạn phù hợp
                        Paragraph paragraph = selectedAnswerParagraphs[i];

                        // Lấy chữ phù hợp
                        string stText = paragraph.Text
                                        .Trim(new char[] { ' ', '\t', '\r', '\n' })
                                        .ToUpper();


                        // Nếu tiêu đề phần đáp án:
                        if (stText == PHAN_DAP_AN)
                        {
                            try
                            {
                                paragraph.InsertTextBeforeFirstVisibleChar(
                                    option.PhanDapAn_Begin);
                            }
                            catch (Exception exc)
                            {
                                exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ bắt đầu phần đáp án cho [{0}]", paragraph.Text), exc));
                            }
                        }
                        else if (laBatDauKhoi(stText))
                        {
                            // Nếu bắt đầu khối:
                            bIsBeginAnswer = true;

                            // Nếu không phải là dòng đầu tiên:
                            if (!bIsFirstAnswer)
                            {
                                // -> Chèn kết thúc đáp án vào đáp án trước của đáp án trước
                                int iOfAnswerIndex = i - 3;
                                // Uses the same three-back rule as the worker: the previous
                                // block's last answer is taken to sit two paragraphs above this
                                // heading.
                                if (iOfAnswerIndex >= 0 && iNumberOfAnswers > 0)
                                {
                                    Paragraph oOtherAnswerParagraph = selectedAnswerParagraphs[iOfAnswerIndex];
                                    try
                                    {
                                        oOtherAnswerParagraph.Append(option.DapAn_End);
                                    }
                                    catch (Exception exc)
                                    {
                                        exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ kết thúc cho đáp án trước khối [{0}]", paragraph.Text), exc));
                                    }
                                }
                            }
                            bIsFirstAnswer = false;
                        }
                        else if (laBatDauCau(stText))
                        {
                            try
                            {
                                paragraph.InsertTextBeforeFirstVisibleChar(
                                    option.DapAn_Begin);
                            }
                            catch (Exception exc)
                            {
                                exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ bắt đầu đáp án cho câu [{0}]", paragraph.Text), exc));
                            }

                            iNumberOfAnswers++;

                            if (!bIsBeginAnswer)
                            {
                                int iOfQuestionIndex = i - 1;
                                if (0 <= iOfQuestionIndex && iOfQuestionIndex <= selectedAnswerParagraphs.Count - 1)
                                {
                                    try
                                    {
                                        Paragraph oQuestionParagraph = selectedAnswerParagraphs[iOfQuestionIndex];
                                        oQuestionParagraph.Append(option.DapAn_End);
                                    }
                                    catch (Exception exc)
                                    {
                                        exceptions.Add(new Exception(String.Format("Lỗi khi thêm thẻ kết thúc đáp án cho câu hỏi [{0}]", paragraph.Text), exc));
                                    }
                                }
                            }
                            bIsBeginAnswer = false;
                        }
                    }

                    // Kết thúc đáp án, trước 2 dòng trống
                    int indexOfLastAnswerParagraph = selectedAnswerParagraphs.Count - 3;
                    // The last answer is closed on the third-from-last item, as in the worker;
                    // with fewer than 3 items nothing is added.
                    if (0 <= indexOfLastAnswerParagraph && indexOfLastAnswerParagraph <= selectedAnswerParagraphs.Count - 1)
                    {
                        Paragraph oInnerOfAnswerParagraph = selectedAnswerParagraphs[indexOfLastAnswerParagraph];
                        oInnerOfAnswerParagraph.Append(option.DapAn_End);
                    }
                    // Requires at least one table; with none the index is -1 and the resulting
                    // exception becomes the returned Error.
                    docx.Tables[docx.Tables.Count - 1].InsertParagraphAfterSelf(option.PhanDapAn_End);
                    #endregion


                    // Ghi ra tệp kết quả
                    docx.SaveAs(stOutputFilename);
                }

                // Dừng đo:
                sw.Stop();

                // Lỗi xuất hiện:
                StringBuilder errors = new StringBuilder();
                for (int i = 0; i < exceptions.Count; i++)
                    errors.AppendFormat("{0}:{1}\r\n", exceptions[i].Message, exceptions[i].ToString());

                // On success Error is null and TotalErrors is an empty string when nothing failed.
                return new TaggerOutput(sw.ElapsedMilliseconds, errors.ToString());

                #endregion
            }
            catch (Exception exc)
            {
                // On this path TotalWorkingTime is 0 and TotalErrors is null.
                return new TaggerOutput(exc);
            }
        }
        /// <summary>
        /// Shows the current item's ToString text and leaves the box unchanged when there is no
        /// current item.
        /// </summary>
        private void bindingSource1_CurrentItemChanged(object sender, EventArgs e)
        {
            // Selected item 

            if (bindingSource1.Current != null)
                richTextBox1.Text = bindingSource1.Current.ToString();
        }

        /// <summary>
        /// Replaces the placeholder "label2" text and keeps Cancel disabled until a run gives it a
        /// worker.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            lblProgress.Text = "";
            btnCancel.Enabled = false;
        }

        /// <summary>
        /// Tag holds the running worker from start to completion. CancelAsync only sets
        /// CancellationPending, which the worker sees at its next loop check. Disabling the button
        /// first prevents repeated requests.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (btnCancel.Tag != null)
            {
                btnCancel.Enabled = false;
                (btnCancel.Tag as BackgroundWorker).CancelAsync();
            }
        }

        /// <summary>
        /// Expects Paragraph items. A null Current or another item type leaves par null, and the
        /// exception from par.Text is caught and shown in the box.
        /// </summary>
        private void bindingSource1_CurrentChanged(object sender, EventArgs e)
        {
            try
            {
                Paragraph par = bindingSource1.Current as Paragraph;
                richTextBox1.Text = par.Text;
            }
            catch (Exception exc)
            {
                richTextBox1.Text = "Lỗi " + exc;
            }
        }

        /// <summary>
        /// Tags the document synchronously on the UI thread and writes the result to a new
        /// GUID-named .docx in the temp folder, returning that path after showing the elapsed
        /// milliseconds. It differs from the worker's pass in several ways. Every paragraph before
        /// the heading is collected. The question part matches raw, case-sensitive "Khối " and "Câu
        /// " prefixes, while the answer part upper-cases first. Most tags are inserted at index 0,
        /// and no exception is caught.
        /// </summary>
        private string ExportTaggedDocumentOf(string stFilename)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();


            string stOutputFilename = Path.Combine(
                Path.GetTempPath(),
                Guid.NewGuid().ToString() + ".docx");

            TagOption option = MarkDocuments.Program.TagOptions;

            // Same text as PHAN_DAP_AN, compared against the trimmed, upper-cased paragraph text.
            string dapAnText = "II. PHẦN ĐÁP ÁN";
            using (DocX docx = DocX.Load(stFilename))
            {
                #region Lấy phần câu hỏi/đáp án

                List<Paragraph> oQuestionParagraphS = new List<Paragraph>();

                // Tỉm phần "II. PHẦN ĐÁP ÁN"
                int nDapAnStartIndex = -1;
                // Unlike the worker, all paragraphs before the heading are collected, so the tail
                // below goes on the paragraph just before the heading, whatever it contains. If
                // the heading is the first paragraph, this list is empty and the tail's read
                // throws.
                for (int i = 0; i < docx.Paragraphs.Count; i++)
                {
                    Paragraph oParagraph = docx.Paragraphs[i];
                    string stText = oParagraph.Text.Trim().ToUpper();

                    if (stText != dapAnText)
                    {
                        oQuestionParagraphS.Add(oParagraph);
                    }
                    else
                    {
                        nDapAnStartIndex = i;
                        break;
                    }
                }

                List<Paragraph> oAnswerParagraphS = new List<Paragraph>();
                // Starts at the heading. If the heading is missing the start index is -1, and the
                // first read throws out of this method.
                for (int i = nDapAnStartIndex; i < docx.Paragraphs.Count; i++)
                {
                    oAnswerParagraphS.Add(docx.Paragraphs[i]);
                }

                // Delete all posibble emty Paragraphs
                int iEmptyLastIndex = oAnswerParagraphS.Count - 1;
                // Trims trailing blank paragraphs from the list only, the same way as the worker.
                while (true)
                {
                    Paragraph oParagraph = oAnswerParagraphS[iEmptyLastIndex];
                    string stText = oParagraph.Text.Trim();
                    if (stText == "")
                    {
                        oAnswerParagraphS.RemoveAt(iEmptyLastIndex);
                        iEmptyLastIndex = oAnswerParagraphS.Count - 1;
                        if (iEmptyLastIndex < 0)
                            break;
                    }
                    else
                        break;
                }

                #endregion


                #region Xử lí phần câu hỏi của tài liệu

                // Đã thực hiện thêm ít nhất 1 lần:
                bool bIsFirstGroup = true;
                bool bIsFirstQuestion = true;

                for (int i = 0; i < oQuestionParagraphS.Count; i++)
                {
                    Paragraph oParagraph = oQuestionParagraphS[i];
                    String stText = oParagraph.Text;
                    // Matched against raw text, with case and leading whitespace counting: a line
                    // indented with a tab, or written "KHỐI ", is not matched, and no digit check
                    // follows the prefix.
                    if (stText.StartsWith("Khối "))
                    {
                        bIsFirstQuestion = true;
                        if (bIsFirstGroup)
                        {

                            // Phần đầu tiên thì thêm PhanCauHoi_Begin + KhoiCauHoi_Begin vào đằng trước
                            String stAddedValue = option.PhanCauHoi_Begin + "\r\n" + 
                                                  option.KhoiCauHoi_Begin;

                            // Inserts the tags at index 0 of the paragraph text, separated by
                            // "\r\n" rather than NEWLINE.
                            oParagraph.InsertText(0, stAddedValue, false);
                            // Đánh dấu phần tiếp theo là không phải là phần đầu tiên nữa
                            bIsFirstGroup = false;
                        }
                        else
                        {
                            oParagraph.InsertText(0, 
                                option.CauHoi_End + "\r\n" +
                                option.KhoiCauHoi_End + "\r\n" +
                                option.KhoiCauHoi_Begin, false);
                        }
                    }
                    else if (stText.StartsWith("Câu "))
                    {
                        if (bIsFirstQuestion)
                        {
                            // Nếu là câu đầu tiên của khối câu hỏi-> Thêm thẻ
                            oParagraph.InsertText(0, 
                                option.CauHoi_Begin, false);
                            bIsFirstQuestion = false;
                        }
                        else
                        {
                            // Nếu không là câu hỏi đầu tiên, thêm thẻ kết thúc
                            // câu hỏi trước đó và thẻ bắt đầu cho câu hiện tại
                            oParagraph.InsertText(0, 
                                option.CauHoi_End + "\r\n" +
                                option.CauHoi_Begin, false);
                        }
                    }
                }
                // The last collected paragraph is the one just before the heading, so the tail
                // closes the last question, block and section there.
                Paragraph beginOfAnswerParagraph = oQuestionParagraphS[oQuestionParagraphS.Count - 1];
                beginOfAnswerParagraph.AppendLine(option.CauHoi_End);
                beginOfAnswerParagraph.AppendLine(option.KhoiCauHoi_End);
                beginOfAnswerParagraph.AppendLine(option.PhanCauHoi_End);
                #endregion

                #region Xử lí phần đáp án

                // Kết thúc phần câu hỏi / bắt đầu phần đáp án
                int numberOfAnswers = 0;
                bool bIsBeginAnswer = true;
                bool bIsFirstAnswer = true;
                for (int i = 0; i < oAnswerParagraphS.Count; i++)
                {
                    Paragraph oParagraph = oAnswerParagraphS[i];
                    // Trim() with no arguments removes all whitespace at both ends before
                    // upper-casing, so the answer part matches upper-case prefixes.
                    String stText = oParagraph.Text.Trim().ToUpper();
                    if (stText == dapAnText)
                    {
                        oParagraph.InsertText(0, 
                            option.PhanDapAn_Begin, false);
                    }
                    else if (stText.StartsWith("KHỐI "))
                    {
                        // Uses the same flag rules as the worker's phase III: a block heading
                        // suppresses the close step for its first question.
                        bIsBeginAnswer = true;
                        if (!bIsFirstAnswer)
                        {
                            int iOfAnswerIndex = i - 3;
                            if (iOfAnswerIndex >= 0 && numberOfAnswers > 0)
                            {
                                Paragraph oOtherParagraph = oAnswerParagraphS[iOfAnswerIndex];
                                oOtherParagraph.Append(option.DapAn_End);
                            }
                        }
                        bIsFirstAnswer = false;
                    }
                    else if (stText.StartsWith("CÂU "))
                    {
                        // This is the only insert in this method that uses the
                        // first-visible-character call; the others use InsertText at index 0.
                        oParagraph.InsertTextBeforeFirstVisibleChar(
                            option.DapAn_Begin);

                        numberOfAnswers++;

                        if (!bIsBeginAnswer)
                        {
                            int iOfQuestionIndex = i - 1;
                            if(0 <= iOfQuestionIndex && iOfQuestionIndex <= oAnswerParagraphS.Count - 1)
                            {
                                Paragraph oOtherParagraph = oAnswerParagraphS[iOfQuestionIndex];
                                oOtherParagraph.Append(option.DapAn_End);
                            }
                        }
                        bIsBeginAnswer = false;
                    }
                }
                // Kết thúc đáp án, trước 2 dòng trống
                int numberOfAnswerParagraphs = oAnswerParagraphS.Count;
                // Third-from-last rule: with 12 items the end tag goes on index 9, and with fewer
                // than 3 items nothing is added.
                int indexOfLastAnswerParagraph = numberOfAnswerParagraphs - 3;
                if (0 <= indexOfLastAnswerParagraph && indexOfLastAnswerParagraph <= numberOfAnswerParagraphs - 1)
                {
                    Paragraph oParagraph = oAnswerParagraphS[indexOfLastAnswerParagraph];
                    oParagraph.Append(option.DapAn_End);
                }
                // Requires at least one table; with none, indexing at -1 throws out of the method
                // before the save.
                docx.Tables[docx.Tables.Count - 1].InsertParagraphAfterSelf(option.PhanDapAn_End);
                #endregion

                // Ghi ra tệp:
                docx.SaveAs(stOutputFilename);
            }
            sw.Stop();
            string stMessage = String.Format("Đã thêm tag trong {0}ms", sw.ElapsedMilliseconds);
            // The message box blocks until it is dismissed, and only then is the output path
            // returned.
            MessageBox.Show(stMessage);

            return stOutputFilename;
        }

        /// <summary>
        /// Manual check of laBatDauCau on a sample line. TrimStart removes only spaces, and
        /// laBatDauCau trims the leading tabs itself. Since the sample is not upper-cased, "Câu "
        /// does not match CAU and the box shows False.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string text = @"		Câu 1.1 (2 điểm):";
            bool bIsBeginQuestion = laBatDauCau(text.TrimStart(new char[] { ' ' }));
            MessageBox.Show(bIsBeginQuestion.ToString());
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Creates the controls and wires the handlers: the process, cancel and button1 clicks, the
        /// form's Load to FormMain_Load, and bindingSource1's CurrentChanged. The path boxes start
        /// with sample file names, and lblProgress starts as "label2" until Load clears it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.txtDocumentFileName = new System.Windows.Forms.TextBox();
            this.txtOutputDocumentFileName = new System.Windows.Forms.TextBox();
            this.btnProcess = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.container = new System.Windows.Forms.SplitContainer();
            this.lblProgress = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.container)).BeginInit();
            this.container.Panel1.SuspendLayout();
            this.container.Panel2.SuspendLayout();
            this.container.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Tài liệu Ms Word:";
            // 
            // txtDocumentFileName
            // 
            this.txtDocumentFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDocumentFileName.Location = new System.Drawing.Point(15, 25);
            this.txtDocumentFileName.Name = "txtDocumentFileName";
            this.txtDocumentFileName.Size = new System.Drawing.Size(626, 21);
            this.txtDocumentFileName.TabIndex = 1;
            this.txtDocumentFileName.Text = "D:\\TELSATIAProjects\\02 - Evvotix\\04 - Quan ly ngan hang de\\02 - Materials\\TIN3013-Ngon " +
    "ngu lap trinh bac cao.docx";
            // 
            // txtOutputDocumentFileName
            // 
            this.txtOutputDocumentFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOutputDocumentFileName.Location = new System.Drawing.Point(15, 51);
            this.txtOutputDocumentFileName.Name = "txtOutputDocumentFileName";
            this.txtOutputDocumentFileName.Size = new System.Drawing.Size(626, 21);
            this.txtOutputDocumentFileName.TabIndex = 1;
            this.txtOutputDocumentFileName.Text = "D:\\TELSATIAProjects\\02 - Evvotix\\04 - Quan ly ngan hang de\\02 - Materials\\Test-Org [3]" +
    ".docx";
            // 
            // btnProcess
            // 
            this.btnProcess.Location = new System.Drawing.Point(550, 77);
            this.btnProcess.Name = "btnProcess";
            this.btnProcess.Size = new System.Drawing.Size(91, 31);
            this.btnProcess.TabIndex = 2;
            this.btnProcess.Text = "Thực hiện";
            this.btnProcess.UseVisualStyleBackColor = true;
            this.btnProcess.Click += new System.EventHandler(this.btnProcess_Click);
            // 
            // listBox1
            // 
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 15;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(245, 312);
            this.listBox1.TabIndex = 3;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(377, 312);
            this.richTextBox1.TabIndex = 4;
            this.richTextBox1.Text = "";
            // 
            // bindingSource1
            // 
            this.bindingSource1.CurrentChanged += new System.EventHandler(this.bindingSource1_CurrentChanged);
            // 
            // container
            // 
            this.container.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.container.Location = new System.Drawing.Point(15, 114);
            this.container.Name = "container";
            // 
            // container.Panel1
            // 
            this.container.Panel1.Controls.Add(this.listBox1);
            // 
            // container.Panel2
            // 
            this.container.Panel2.Controls.Add(this.richTextBox1);
            this.container.Size = new System.Drawing.Size(626, 312);
            this.container.SplitterDistance = 245;
            this.container.TabIndex = 5;
            // 
            // lblProgress
            // 
            this.lblProgress.AutoSize = true;
            this.lblProgress.Location = new System.Drawing.Point(12, 85);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(41, 15);
            this.lblProgress.TabIndex = 6;
            this.lblProgress.Text = "label2";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(453, 77);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(91, 31);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Bỏ qua";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(341, 81);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 7;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // FormMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(653, 438);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.container);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnProcess);
            this.Controls.Add(this.txtOutputDocumentFileName);
            this.Controls.Add(this.txtDocumentFileName);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FormMain";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.FormMain_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            this.container.Panel1.ResumeLayout(false);
            this.container.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.container)).EndInit();
            this.container.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
