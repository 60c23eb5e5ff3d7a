using LookupsMobileAppV2.Controls;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views
{
    public partial class ResultsPage : ContentPage, ISearchBarEntry
    {

        private void SetupSearchBar()
        {
            this.SearchBarView.BoundViewModel = this.MapsResultsViewModel as LookupsViewModel;
            this.SearchBarView.CommandCanExecuteProperty = this.SearchBarView.BoundViewModel?.NavigateToResultsCommand ?? null;
            this.SearchBarView.SearchCommand = this.SearchBarView.BoundViewModel?.NavigateToResultsCommand ?? null;
            this.SearchBarView.SearchText = ((LookupsViewModel)this.SearchBarView.BoundViewModel).InputEntry;
        }

        private void HandleTextFieldChanged()
        {
            this.SearchBarView.PopulateQuery += (sender, q) =>
            {
                this.SearchBarView.SearchText = q.Entry;
            };
        }

        private void HandleSearchCommand()
        {
            this.SearchBarView.SearchText = ((LookupsViewModel)this.SearchBarView.BoundViewModel).InputEntry;
            this.SearchBarView.SearchButtonPressed += (sender, ev) =>
            {
                this.SearchBarView.SearchText = ((LookupsViewModel)this.SearchBarView.BoundViewModel).InputEntry;
            };
        }

        private void HandleClearCommand()
        {
            this.SearchBarView.ClearEntryButtonPressed += (sender, ev) =>
            {
                if (this.SearchBarView.BoundViewModel != null && this.SearchBarView.BoundViewModel is LookupsViewModel lookupsViewModel)
                    lookupsViewModel.InputEntry = null;

            };
        }
    }
}
