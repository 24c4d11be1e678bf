/*
 * Bindable item that pairs an organisation with its article list. Each setter raises a change
 * notification, so a bound view refreshes when either value is replaced.
 */
using GALLANIX.MVVM;
using TELTALIA.Models;
using System.Collections.ObjectModel;
using TELTALIA.ViewModels.Shared;

namespace TELTALIA.ViewModels.Mobile
{
    public class OrganisationItemViewModel : BaseViewModel
    {
        private Organisation _organisation;
        private ObservableCollection<ArticleItemViewModel> _articles { get; set; }

        /// <summary>
        /// Articles starts as an empty collection, so a view bound before any assignment sees no
        /// items instead of null.
        /// </summary>
        public OrganisationItemViewModel()
        {
            _articles = new ObservableCollection<ArticleItemViewModel>();
        }

        public Organisation Organisation
        {
            get
            {
                return _organisation;
            }
            set
            {
                _organisation = value;
                NotifyPropertyChanged(nameof(Organisation));
            }
        }

        public ObservableCollection<ArticleItemViewModel> Articles
        {
            get
            {
                return _articles;
            }
            set
            {
                // Replacing the collection raises this notification; adds and removes inside it
                // are reported by the ObservableCollection itself.
                _articles = value;
                NotifyPropertyChanged(nameof(Articles));
            }
        }



    }
}
