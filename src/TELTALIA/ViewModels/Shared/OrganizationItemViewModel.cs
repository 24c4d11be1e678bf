/*
 * List entry for an organisation membership. Its command asks the injected navigation callback to
 * open the article browser, passing the membership as the only parameter. No change notifications
 * are raised, because both values are fixed at construction.
 */
using System;
using System.Windows.Input;
using GALLANIX.MVVM;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Shared
{
    public class OrganizationItemViewModel
    {
        private Action<string,object[]> _requestNavigation;
        public MemberInOrganisation Organisation { get; private set; }

        public ICommand ShowArticlesCommand { get; private set; }

        public OrganizationItemViewModel(MemberInOrganisation organization, Action<string,object[]> requestNavigation)
        {
            Organisation = organization;
            _requestNavigation = requestNavigation;
            ShowArticlesCommand = new BaseCommand(execute_ShowArticles);
        }

        private void execute_ShowArticles(object o)
        {
           _requestNavigation.Invoke("ArticleBrowser", new object[] { Organisation });
        }
    }
}
