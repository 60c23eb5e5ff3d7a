/*
 * Backs the feedback screen and submits feedback to the web service. The view binds the feedback,
 * name and email text to this view model. After the user confirms, it sends the feedback with an
 * encrypted UTC timestamp, the latest lookup history entry and the stored country preference. A
 * success code in the response clears the three text fields. IsBusy, inherited from the base view
 * model, blocks overlapping submissions, and two static commands open the email composer or phone
 * dialer when the device supports them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LookupsMobileAppV2.Encryption;
using LookupsMobileAppV2.Models;
using LookupsMobileAppV2.Services;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using System.Globalization;

namespace LookupsMobileAppV2.ViewModels;

public partial class FeedbackViewModel : BaseViewModel
{
    readonly WebService webService;
    readonly SearchHistoryService searchHistoryService;

    [ObservableProperty]
    string feedbackText = "";

    [ObservableProperty]
    string nameText = "";

    [ObservableProperty]
    string emailText = "";

    /// <summary>
    /// Image file name chosen per platform in the constructor; on platforms other than Android and
    /// iOS it stays empty.
    /// </summary>
    [ObservableProperty]
    string deviceReview = "";

    public FeedbackViewModel(WebService ws)
    {
        webService = ws;
        searchHistoryService = new SearchHistoryService();
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            DeviceReview = "review_google_play.png";
        }
        else if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            DeviceReview = "review_apple_store.png";
        }

    }

    [RelayCommand]
    public async Task SubmitFeedback(string feedbackText)
    {
        // While a submission is in progress, repeated taps do nothing.
        if (IsBusy == true)
            return;

        if (string.IsNullOrEmpty(FeedbackText))
        {
            await Shell.Current.DisplayAlert("", "Please add feedback before submitting.", "Ok");
            return;
        }

        var answer = await Shell.Current.DisplayAlert("", "Are you sure you want to submit this feedback?", "Yes", "No");
        if (answer == false)
            return;

        // IsBusy is set only after validation and confirmation, so the early returns above never
        // leave the view model busy.
        IsBusy = true;

        if (Connectivity.Current.NetworkAccess != NetworkAccess.None)
        {
            // The transaction id is the current UTC time, formatted with en-US culture so the text
            // does not depend on the device locale, then encrypted.
            string transactionIdEnc = Cryptography.EncryptString(DateTime.UtcNow.ToString(CultureInfo.CreateSpecificCulture("en-US")));
            SearchEntry searchHistoryEntry = searchHistoryService.GetLatestEntry();
            // An empty latest entry is sent as a fixed placeholder text instead of an empty
            // string.
            string lastTransaction = string.IsNullOrEmpty(searchHistoryEntry.Entry) ? "Lookup History Empty" : searchHistoryEntry.Entry;
            var countryCode = Preferences.Get("country", "");

            SuggestionResponse res = await webService.PostSuggestion(transactionIdEnc, feedbackText, NameText, EmailText, lastTransaction, countryCode);

            // Only a transmission result containing this code counts as success; the reference
            // text is shown in either case.
            if (res.TransmissionResults.Contains("MS11"))
            {
                await Shell.Current.DisplayAlert("Success", res.TransmissionReference + "!", "Ok");

                NameText = "";
                EmailText = "";
                FeedbackText = "";
            }
            else
            {
                await Shell.Current.DisplayAlert("", "Failed to submit feedback. " + res.TransmissionReference, "Ok");
            }
        }
        else
        {
            await Shell.Current.DisplayAlert("", "Failed to submit feedback. Please connect to the internet to submit your feedback.", "Ok");
        }

        IsBusy = false;
    }

    [RelayCommand]
    public static async Task EmailNorvira(string email)
    {
        // Does nothing when the device cannot compose email, as the dialer check below does for
        // calls.
        if (Email.Default.IsComposeSupported)
        {
            string subject = "Norvira Data Mobile App Tech Support";
            string body = "Sent From Norvira Data Mobile Lookups App";
            string[] to = [email];

            var message = new EmailMessage
            {
                Subject = subject,
                Body = body,
                BodyFormat = EmailBodyFormat.PlainText,
                To = new List<string>(to)
            };
            await Email.Default.ComposeAsync(message);
        }
    }

    [RelayCommand]
    public static void CallNorvira(string phone)
    {
        if (PhoneDialer.Default.IsSupported)
            PhoneDialer.Default.Open(phone);
    }
}
