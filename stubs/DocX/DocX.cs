// Stand-in for the DocX library (namespace Novacode), which NuGet does not serve here. It holds
// only the members MarkDocuments calls and hands the .docx reading and writing on to
// DocumentFormat.OpenXml.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Novacode
{
    /// <summary>
    /// A .docx document loaded into memory, so the loaded file stays as it was until SaveAs.
    /// </summary>
    public class DocX : IDisposable
    {
        private readonly MemoryStream m_Stream;
        private readonly WordprocessingDocument m_Document;

        private DocX(MemoryStream stream)
        {
            m_Stream = stream;
            m_Document = WordprocessingDocument.Open(stream, true);
        }

        public static DocX Load(string filename)
        {
            MemoryStream stream = new MemoryStream();
            byte[] data = File.ReadAllBytes(filename);
            stream.Write(data, 0, data.Length);
            return new DocX(stream);
        }

        private W.Body Body
        {
            get { return m_Document.MainDocumentPart.Document.Body; }
        }

        /// <summary>
        /// Every paragraph of the body in document order, those inside table cells included.
        /// </summary>
        public List<Paragraph> Paragraphs
        {
            get { return Body.Descendants<W.Paragraph>().Select(p => new Paragraph(p)).ToList(); }
        }

        public List<Table> Tables
        {
            get { return Body.Descendants<W.Table>().Select(t => new Table(t)).ToList(); }
        }

        public void SaveAs(string filename)
        {
            using (m_Document.Clone(filename))
            {
            }
        }

        public void Dispose()
        {
            m_Document.Dispose();
            m_Stream.Dispose();
        }
    }

    public class Paragraph
    {
        private readonly W.Paragraph m_Paragraph;

        internal Paragraph(W.Paragraph paragraph)
        {
            m_Paragraph = paragraph;
        }

        /// <summary>
        /// The text of the paragraph's runs, a tab read as '\t' and a line break as '\n'.
        /// </summary>
        public string Text
        {
            get
            {
                StringBuilder oBuilder = new StringBuilder();
                foreach (OpenXmlElement oPiece in Pieces())
                    oBuilder.Append(TextOf(oPiece));
                return oBuilder.ToString();
            }
        }

        public void InsertText(string value, bool trackChanges)
        {
            Append(value);
        }

        public void InsertText(int index, string value, bool trackChanges)
        {
            int nPos = 0;
            foreach (OpenXmlElement oPiece in Pieces().ToList())
            {
                string stPiece = TextOf(oPiece);
                if (index < nPos + stPiece.Length)
                {
                    // Only a text piece is longer than one character, so only it can be split.
                    OpenXmlElement oAnchor = oPiece;
                    if (index > nPos)
                    {
                        W.Text oText = (W.Text)oPiece;
                        oAnchor = NewText(stPiece.Substring(index - nPos));
                        oText.Text = stPiece.Substring(0, index - nPos);
                        oText.Space = SpaceProcessingModeValues.Preserve;
                        oText.InsertAfterSelf(oAnchor);
                    }
                    foreach (OpenXmlElement oNew in PiecesOf(value))
                        oAnchor.InsertBeforeSelf(oNew);
                    return;
                }
                nPos += stPiece.Length;
            }
            Append(value);
        }

        public void Append(string value)
        {
            m_Paragraph.AppendChild(new W.Run(PiecesOf(value)));
        }

        public void AppendLine(string value)
        {
            Append("\n" + value);
        }

        private IEnumerable<OpenXmlElement> Pieces()
        {
            return m_Paragraph.Descendants<W.Run>().SelectMany(r => r.ChildElements).Where(e => TextOf(e) != null);
        }

        private static string TextOf(OpenXmlElement oPiece)
        {
            if (oPiece is W.Text)
                return ((W.Text)oPiece).Text;
            if (oPiece is W.TabChar)
                return "\t";
            if (oPiece is W.Break || oPiece is W.CarriageReturn)
                return "\n";
            return null;
        }

        private static W.Text NewText(string value)
        {
            return new W.Text(value) { Space = SpaceProcessingModeValues.Preserve };
        }

        /// <summary>
        /// Run content for the text, a "\n" or "\r\n" in it made a line break.
        /// </summary>
        internal static List<OpenXmlElement> PiecesOf(string value)
        {
            List<OpenXmlElement> lstPieces = new List<OpenXmlElement>();
            string[] arrLines = value.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < arrLines.Length; i++)
            {
                if (i > 0)
                    lstPieces.Add(new W.Break());
                if (arrLines[i] != "")
                    lstPieces.Add(NewText(arrLines[i]));
            }
            return lstPieces;
        }
    }

    public class Table
    {
        private readonly W.Table m_Table;

        internal Table(W.Table table)
        {
            m_Table = table;
        }

        public void InsertParagraphAfterSelf(string text)
        {
            m_Table.InsertAfterSelf(new W.Paragraph(new W.Run(Paragraph.PiecesOf(text))));
        }
    }
}
