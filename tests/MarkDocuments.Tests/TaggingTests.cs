/*
 * Tests tagging end to end on .docx files that each test builds in its own temporary folder. The
 * tests call FormTest's static DoTaggingDocument and compare every paragraph text of the result.
 * They drive the FormDoTagging dialog through reflection over a list that includes a missing file.
 * They check that failures leave no output, that both forms agree on their heading rules, and
 * where the paragraph extension inserts text. Documents are written with the Open XML SDK and read
 * back through DocX, whose paragraph list includes paragraphs inside table cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MarkDocuments;
using Xunit;

namespace MarkDocuments.Tests
{
    public class TaggingTests
    {
        /// <summary>
        /// The question section has two blocks headed "KHỐI n:", each followed by a description
        /// line and "CÂU" headings with their question lines; the last question spans two
        /// paragraphs.
        /// </summary>
        static readonly string[] QUESTIONS = {
            "KHỐI 1:", "Kiến thức cơ bản",
            "CÂU 1.1 (2 ĐIỂM):", "Biến là gì?",
            "CÂU 1.2:", "Hằng là gì?",
            "KHỐI 2:", "Kiến thức nâng cao",
            "CÂU 2.1:", "Con trỏ là gì?", "Cho ví dụ." };
        /// <summary>
        /// Without this first heading line, tagging ends in error, as the "no answer heading" case
        /// checks; the two empty strings become empty paragraphs that stay untagged.
        /// </summary>
        static readonly string[] ANSWERS = {
            "II. PHẦN ĐÁP ÁN",
            "KHỐI 1:", "CÂU 1.1:", "Biến lưu giá trị.", "CÂU 1.2:", "Hằng không đổi.", "", "",
            "KHỐI 2:", "CÂU 2.1:", "Con trỏ lưu địa chỉ." };

        /// <summary>
        /// xUnit creates a new instance for each test, so the new GUID gives every test its own
        /// folder.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public TaggingTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        /// <summary>
        /// Writes a .docx of one paragraph a line, ending with a table of one row and two cells
        /// when bTable is set.
        /// </summary>
        string WriteDocument(string stName, bool bTable, IEnumerable<string> lines)
        {
            string stFilename = Path.Combine(m_Folder, stName);
            using (WordprocessingDocument doc = WordprocessingDocument.Create(stFilename, WordprocessingDocumentType.Document))
            {
                Body body = new Body(lines.Select(NewParagraph));
                // The two cells are read back as the paragraphs "Người ra đề" and "Người duyệt",
                // just before the final empty one.
                if (bTable)
                    body.Append(new Table(new TableRow(new TableCell(NewParagraph("Người ra đề")), new TableCell(NewParagraph("Người duyệt")))));
                // Because of this trailing empty paragraph, both expected lists end with "".
                body.Append(new Paragraph());
                doc.AddMainDocumentPart().Document = new Document(body);
            }
            return stFilename;
        }

        static Paragraph NewParagraph(string stText)
        {
            // Preserve keeps leading and trailing spaces in the text, which the whitespace
            // insertion test depends on.
            return new Paragraph(new Run(new Text(stText) { Space = SpaceProcessingModeValues.Preserve }));
        }

        static string[] TextsOf(string stFilename)
        {
            // Paragraph.Text renders breaks as '\n', so tags added on new lines come back inside a
            // single string.
            using (Novacode.DocX docx = Novacode.DocX.Load(stFilename))
                return docx.Paragraphs.Select(p => p.Text).ToArray();
        }

        [Fact]
        public void DoTaggingDocument_TagsBlocksQuestionsAndAnswers()
        {
            string stInput = WriteDocument("exam.docx", true, QUESTIONS.Concat(ANSWERS));
            string stOutput = Path.Combine(m_Folder, "exam-out.docx");

            FormTest.TaggerOutput output = FormTest.DoTaggingDocument(new FormTest.TaggerInput(stInput, stOutput), Program.TagOptions);

            Assert.Null(output.Error);
            // A clean run reports TotalErrors as an empty string.
            Assert.Equal("", output.TotalErrors);
            // Where closing and opening tags meet at a heading, they are prefixed to its paragraph
            // and joined by " \n". The last question's closers go onto new lines of its final
            // paragraph. [DapAn_End] is appended with no break, and [PhanDapAn_End] becomes its
            // own paragraph after the table.
            Assert.Equal(new[] {
                "[PhanCauHoi_Begin] \n[KhoiCauHoi_Begin]KHỐI 1:", "Kiến thức cơ bản",
                "[CauHoi_Begin]CÂU 1.1 (2 ĐIỂM):", "Biến là gì?",
                "[CauHoi_End] \n[CauHoi_Begin]CÂU 1.2:", "Hằng là gì?",
                "[CauHoi_End] \n[KhoiCauHoi_End] \n[KhoiCauHoi_Begin]KHỐI 2:", "Kiến thức nâng cao",
                "[CauHoi_Begin]CÂU 2.1:", "Con trỏ là gì?",
                "Cho ví dụ.\n[CauHoi_End]\n[KhoiCauHoi_End]\n[PhanCauHoi_End]",
                "[PhanDapAn_Begin]II. PHẦN ĐÁP ÁN",
                "KHỐI 1:", "[DapAn_Begin]CÂU 1.1:", "Biến lưu giá trị.[DapAn_End]",
                "[DapAn_Begin]CÂU 1.2:", "Hằng không đổi.[DapAn_End]", "", "",
                "KHỐI 2:", "[DapAn_Begin]CÂU 2.1:", "Con trỏ lưu địa chỉ.[DapAn_End]",
                "Người ra đề", "Người duyệt", "[PhanDapAn_End]", "" }, TextsOf(stOutput));
            // The input itself is left as it was.
            Assert.Equal(QUESTIONS.Concat(ANSWERS).Concat(new[] { "Người ra đề", "Người duyệt", "" }), TextsOf(stInput));
        }

        [Fact]
        public void FormDoTagging_TagsEachFileOfTheList()
        {
            string stInput = WriteDocument("exam.docx", true, QUESTIONS.Concat(ANSWERS));
            // The second path is never created, so one OK and one Error status come out of the
            // same run.
            List<TagTask> lstTasks = new List<TagTask> { new TagTask(stInput), new TagTask(Path.Combine(m_Folder, "missing.docx")) };

            using (FormDoTagging form = new FormDoTagging(lstTasks))
            {
                // Same input folder, then "Bắt đầu" on the hidden form. The completed handler is posted to this
                // thread's message loop, which the test does not run, so only DoWork's statuses
                // are read.
                ((RadioButton)Field(form, "radWriteOutputAtTheSameInputFolder")).Checked = true;
                typeof(FormDoTagging).GetMethod("btnStart_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                // Polls up to 300 times at 100 ms, about 30 seconds, until the worker has given
                // every task a status.
                for (int i = 0; i < 300 && lstTasks.Any(t => t.Status == TagStatus.NotTaggedYet); i++)
                    Thread.Sleep(100);
            }

            Assert.Equal(TagStatus.OK, lstTasks[0].Status);
            // With the same-folder option, "-TAG" is added before the extension, so exam.docx
            // gives exam-TAG.docx.
            Assert.Equal(Path.Combine(m_Folder, "exam-TAG.docx"), lstTasks[0].OutputFilename);
            // Here the answer heading sits in the same paragraph between the closing tags and
            // [PhanDapAn_Begin], unlike the layout DoTaggingDocument produces.
            Assert.Contains("[CauHoi_End]\n[KhoiCauHoi_End]\n[PhanCauHoi_End]\nII. PHẦN ĐÁP ÁN\n[PhanDapAn_Begin]", TextsOf(lstTasks[0].OutputFilename));
            Assert.Equal(TagStatus.Error, lstTasks[1].Status);
            Assert.Equal("Tệp đầu vào không tồn tại", lstTasks[1].StatusDetail);
            Assert.False(File.Exists(lstTasks[1].OutputFilename));
        }

        static object Field(object obj, string stName)
        {
            // Reads a private instance field by name, such as a designer control of the form.
            return obj.GetType().GetField(stName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
        }

        [Theory]
        [InlineData("missing")]
        [InlineData("no answer heading")]
        [InlineData("no table")]
        public void DoTaggingDocument_EndsInErrorAndWritesNothing(string stCase)
        {
            // The "missing" case keeps this path, which is never written.
            string stInput = Path.Combine(m_Folder, "missing.docx");
            if (stCase == "no answer heading")
                stInput = WriteDocument("exam.docx", true, QUESTIONS);
            else if (stCase == "no table")
                stInput = WriteDocument("exam.docx", false, QUESTIONS.Concat(ANSWERS));
            string stOutput = Path.Combine(m_Folder, "exam-out.docx");

            FormTest.TaggerOutput output = FormTest.DoTaggingDocument(new FormTest.TaggerInput(stInput, stOutput), Program.TagOptions);

            // Every failure must come back as an Error in the output rather than a thrown
            // exception, and must leave no output file behind.
            Assert.NotNull(output.Error);
            Assert.False(File.Exists(stOutput));
        }

        [Theory]
        [InlineData("KHỐI 2:", true)]
        [InlineData("CÂU 1.1 (2 ĐIỂM):", true)]
        [InlineData("KHỐI A", false)]
        [InlineData("CÂU HỎI", false)]
        public void HeadingRules_OfBothForms(string stText, bool bHeading)
        {
            // Text starting with "KHỐI" is checked by the block rule and anything else by the
            // question rule: "KHỐI 2:" passes where "KHỐI A" fails, and "CÂU 1.1 (2 ĐIỂM):" passes
            // where "CÂU HỎI" fails.
            string stRule = stText.StartsWith("KHỐI") ? "laBatDauKhoi" : "laBatDauCau";
            // Each form defines its own private static copy of both rules, and the copies must
            // agree on every case.
            foreach (Type form in new[] { typeof(FormTest), typeof(FormDoTagging) })
                Assert.Equal(bHeading, form.GetMethod(stRule, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { stText }));
        }

        [Fact]
        public void InsertTextBeforeFirstVisibleChar_GoesAfterLeadingSpacesAndTabs()
        {
            string stInput = WriteDocument("exam.docx", false, new[] { " \t CÂU 1:" });
            using (Novacode.DocX docx = Novacode.DocX.Load(stInput))
            {
                docx.Paragraphs[0].InsertTextBeforeFirstVisibleChar("[CauHoi_Begin]");
                // The scan skips the space, the tab and the space, so the tag goes in at index 3.
                Assert.Equal(" \t [CauHoi_Begin]CÂU 1:", docx.Paragraphs[0].Text);
            }
        }
    }
}
