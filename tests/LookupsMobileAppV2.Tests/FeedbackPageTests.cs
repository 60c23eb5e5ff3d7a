namespace LookupsMobileAppV2.Tests;

public class FeedbackPageTests
{
    /// <summary>
    /// The 62704 search comes first so that the app has a last transaction to send with the
    /// feedback.
    /// </summary>
    private static readonly string[] ToFeedback = ["type searchBar 62704", "back", "tap settings", "tap Help us improve"];

    [Fact]
    public void FeedbackIsSentWithNameAndEmailAfterTheUserConfirms()
    {
        // The first submit has no feedback, so it only raises the "add feedback" alert. After the
        // form is filled, the confirm alert is answered Yes and the success alert Ok.
        string output = PhoneRun.Run([.. ToFeedback, "tap Submit Feedback", "answer Ok", "type Name Ann Reader", "type Email ann@example.com",
            "type \"Leave us your feedback here!\" Clear results", "tap Submit Feedback", "answer Yes", "answer Ok", "screen"]);

        Assert.Contains("[alert]  | Please add feedback before submitting. | buttons: Ok\n[alert]  | Are you sure you want to submit this feedback? | buttons: Yes / No\n"
            + "[alert] Success | Thank you for your feedback! | buttons: Ok", output);
        // After a successful send, the Name field is empty again.
        Assert.Contains("Entry: \"\" (placeholder: Name)", output);
        // The service appends every suggestion to suggestions.jsonl in its working folder. One
        // service serves the whole run, so the file can hold lines from other tests, and the check
        // is Contains. LastTransaction is the earlier 62704 search.
        Assert.Contains("\"Suggestion\":\"Clear results\",\"Name\":\"Ann Reader\",\"Email\":\"ann@example.com\",\"LastTransaction\":\"62704\"",
            File.ReadAllText(Path.Combine(PhoneRun.ServiceFolder, "suggestions.jsonl")));
    }

    [Fact]
    public void NoNetworkAndAFailedServiceSaySo()
    {
        string[] send = ["tap settings", "tap Help us improve", "type \"Leave us your feedback here!\" Slow", "tap Submit Feedback", "answer Yes"];

        // LOOKUPS_OFFLINE makes the phone report no network, while pointing LOOKUPS_API at another
        // port gives the "unable to reach" message instead.
        Assert.Contains("[alert]  | Failed to submit feedback. Please connect to the internet to submit your feedback.",
            PhoneRun.RunWith(new() { ["LOOKUPS_OFFLINE"] = "1" }, send));
        Assert.Contains("[alert]  | Failed to submit feedback. Unable to reach the Lookups service.",
            PhoneRun.RunWith(new() { ["LOOKUPS_API"] = "http://127.0.0.1:9/" }, send));
    }

    [Fact]
    public void SupportCanBeEmailedCalledAndReviewed()
    {
        // review_google_play matches an image by its file name without extension, which Touch
        // accepts only on an exact match.
        string output = PhoneRun.Run("tap settings", "tap Help us improve", "screen", "tap support@lookups.example", "tap 1-800-555-0100", "tap review_google_play");

        // 2.1.3 is the app version that OnPhone sets when a test gives none.
        Assert.Contains("Label: App Version: 2.1.3", output);
        Assert.Contains("[email] support@lookups.example | Norvira Data Mobile App Tech Support | Sent From Norvira Data Mobile Lookups App\n"
            + "[dial] 1-800-555-0100\n[open] https://play.google.com/store/apps/details?id=com.norvira.lookups", output);
    }
}
