/*
 * Holds a loading dialog's title and content, which the only constructor requires. Identity is not
 * set there and stays null until assigned.
 */
namespace Besst.Core.Services.Abstractions.Models.Dialogs
{
    public class LoadingDialogModel
    {
        public LoadingDialogModel(string title, string content)
        {
            Title = title;
            Content = content;
        }
        ///<summary>
        ///标题
        ///</summary>
        public string Title { get; set; }

        ///<summary>
        ///内容
        ///</summary>
        public string Content { get; set; }

        public string Identity { get; set; }
    }
}
