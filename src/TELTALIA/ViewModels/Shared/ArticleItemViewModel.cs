/*
 * Bindable wrapper that pairs an article with its local download status. Only Status raises change
 * notifications, so replacing Article is not signalled to the view.
 */
using GALLANIX.MVVM;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Shared
{
    public class ArticleItemViewModel : BaseViewModel
    {
        private ArticleStatus _status;
        public Article Article { get; set; }

        public ArticleStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                NotifyPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// PortalViewModel sets this by comparing the stored copy's timestamp with the server's.
        /// </summary>
        public enum ArticleStatus
        {
            Downloaded,
            ReadyToDwonload,
            HasUpdate,
        }
    }
}
