/*
 * Pairs a title and content with an underline flag; the constructor fills all three, and each
 * stays writable afterwards.
 */
namespace Model.DataSource
{
    public class TaskPublicItem
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public bool Underline { get; set; }

        public TaskPublicItem(string title, string content, bool underline)
        {
            this.Title = title;
            this.Content = content;
            this.Underline = underline;
        }
    }
}
