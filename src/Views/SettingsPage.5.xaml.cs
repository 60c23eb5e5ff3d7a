using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.ViewModels;
using System.Runtime.CompilerServices;

namespace LookupsMobileAppV2.Views
{
    public partial class SettingsPage : ContentPage
    {
    }
}
