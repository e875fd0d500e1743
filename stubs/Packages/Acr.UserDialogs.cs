// Stand-in for the Acr.UserDialogs package, which no registry here serves: the loading dialog is
// shown by printing its title.
using System;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            if (show)
            {
                Console.WriteLine($"[loading] {title}");
            }
            return new ProgressDialog();
        }

        class ProgressDialog : IProgressDialog
        {
            public void Hide()
            {
            }
        }
    }

    public interface IProgressDialog
    {
        void Hide();
    }
}
