/*
 * Empty view model that adds nothing to BaseViewModel.
 */
namespace LookupsMobileAppV2.ViewModels;

public class NorviraViewModel : BaseViewModel
{
    public NorviraViewModel()
    {

    }
}
