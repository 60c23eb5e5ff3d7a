using CommunityToolkit.Mvvm.Messaging;
using LookupsMobileAppV2.Interfaces;
using LookupsMobileAppV2.Models;
using Microsoft.Extensions.DependencyInjection;
using LookupsMobileAppV2.Services;

namespace LookupsMobileAppV2.Views;

public partial class ResultsPage : ContentPage,ISearchBarEntry
{
}
