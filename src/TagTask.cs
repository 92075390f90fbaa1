/*
 * Records one file's tagging outcome. A task starts as NotTaggedYet, and the tagging code moves it
 * to OK, Warnings or Error through the Set methods. Each Set method replaces both Status and
 * StatusDetail, so a detail never outlives its status.
 */
using System;

namespace MarkDocuments
{
    public enum TagStatus
    {
        NotTaggedYet,
        OK,
        Warnings,
        Error
    }

    /// <summary>
    /// One file to tag: where it is read from, where its tagged copy goes, and how its tagging
    /// ended.
    /// </summary>
    public class TagTask
    {
        public string InputFilename { get; private set; }
        public string OutputFilename { get; set; }
        public TagStatus Status { get; private set; }
        public string StatusDetail { get; private set; }

        public TagTask(string stInputFilename)
        {
            this.InputFilename = stInputFilename;
            SetNotTaggedYet();
        }

        public void SetNotTaggedYet()
        {
            this.Status = TagStatus.NotTaggedYet;
            this.StatusDetail = "";
        }

        public void SetOK()
        {
            this.Status = TagStatus.OK;
            this.StatusDetail = "";
        }

        public void SetWarnings(int nWarnings, string stWarnings)
        {
            this.Status = TagStatus.Warnings;
            // The detail puts the count on its own first line and the warning text after it: for
            // example, 2 and "x" give "2 cảnh báo:\r\nx".
            this.StatusDetail = string.Format("{0} cảnh báo:\r\n{1}", nWarnings, stWarnings);
        }

        public void SetError(Exception exc)
        {
            this.Status = TagStatus.Error;
            // Only the exception's message is kept, and its type and stack are dropped.
            this.StatusDetail = exc.Message;
        }
    }
}
