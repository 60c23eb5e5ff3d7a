using LookupsMobileAppV2.ViewModels;

namespace LookupsMobileAppV2.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SettingsPage : ContentPage
{
    #region Public Properties

    #endregion

    #region Constructors


    #endregion

    #region Private Methods

    #endregion

    #region Public Methods

    #endregion
}
