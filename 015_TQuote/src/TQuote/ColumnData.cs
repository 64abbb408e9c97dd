namespace TQuote
{
    /// <summary>
    /// One column in ColumnSettingWindow: its header text and whether it is shown — Call and Put
    /// for the two sides of the T-quote board, Check for a single-grid owner.
    /// </summary>
    public class ColumnData
    {
        public string Name { get; set; }
        public bool Call { get; set; }
        public bool Put { get; set; }
        public bool Check { get; set; }
    }
}
