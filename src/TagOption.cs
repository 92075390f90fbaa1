namespace QuanLyNganHangDe.DAL
{
    /// <summary>
    /// The tag texts inserted around the question section, its blocks and questions, and around
    /// the answer section and its answers.
    /// </summary>
    public class TagOption
    {
        public string PhanCauHoi_Begin { get; set; } = "[PhanCauHoi_Begin]";
        public string PhanCauHoi_End { get; set; } = "[PhanCauHoi_End]";
        public string KhoiCauHoi_Begin { get; set; } = "[KhoiCauHoi_Begin]";
        public string KhoiCauHoi_End { get; set; } = "[KhoiCauHoi_End]";
        public string CauHoi_Begin { get; set; } = "[CauHoi_Begin]";
        public string CauHoi_End { get; set; } = "[CauHoi_End]";
        public string PhanDapAn_Begin { get; set; } = "[PhanDapAn_Begin]";
        public string PhanDapAn_End { get; set; } = "[PhanDapAn_End]";
        public string DapAn_Begin { get; set; } = "[DapAn_Begin]";
        public string DapAn_End { get; set; } = "[DapAn_End]";
    }
}
