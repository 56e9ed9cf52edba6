/*
 * Drives the facilitator's Dashboard (SuiteSelection), QuestionForm and Summary with bUnit. It
 * then checks the CompleteResponse rows in Realm and the rows in the server's Store. OpenDashboard
 * saves the user ID fac-001 and waits for the venue button. Pick chooses a venue from its
 * dropdown. OpenForm does both for North Stand and waits for its suites. The network is switched
 * through Phone.NetworkAccess, and the API address through SAM_MINI_API or the services' URL
 * fields, so the same pages are exercised online, offline and with a server that fails.
 */
using Android;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using System.Net;
using System.Net.Sockets;
using Realms;
using SAM_Mini.Components;
using SAM_Mini.Data;
using SAM_Mini.Services;
using Xunit;

namespace SAM_Mini.Tests;

public class FacilitatorTests
{
    private static IRenderedComponent<SuiteSelection> OpenDashboard(BunitContext context)
    {
        // The user ID is saved before rendering, as Login does after a successful login.
        context.Services.GetRequiredService<SubUserService>().SaveUserID("fac-001");
        var dashboard = context.Render<SuiteSelection>();
        // The select button stays disabled while the page loads, so the test waits for it to be
        // enabled before clicking.
        dashboard.WaitUntil(() => Assert.False(dashboard.Find(".selectButton").HasAttribute("disabled")));
        return dashboard;
    }

    private static void Pick(IRenderedComponent<SuiteSelection> dashboard, string venue)
    {
        dashboard.Find(".selectButton").Click();
        dashboard.FindAll(".dropdown-item").Single(item => item.TextContent == venue).Click();
    }

    /// <summary>The Dashboard with North Stand's form open and its suites loaded.</summary>
    private static IRenderedComponent<SuiteSelection> OpenForm(BunitContext context)
    {
        var dashboard = OpenDashboard(context);
        Pick(dashboard, "North Stand");
        // Waits for the first select, the suite list, to hold North Stand's two suites, so the
        // form is ready for answers.
        dashboard.WaitUntil(() => Assert.Equal(2, dashboard.FindAll("select")[0].Children.Length));
        return dashboard;
    }

    /// <summary>
    /// Clicks the first button whose text matches exactly.
    /// </summary>
    private static void Click<T>(IRenderedComponent<T> component, string button) where T : Microsoft.AspNetCore.Components.IComponent =>
        component.FindAll("button").First(b => b.TextContent == button).Click();

    /// <summary>
    /// ToList takes a snapshot, so every call sees the rows stored by then.
    /// </summary>
    private static List<CompleteResponse> Stored() => Realm.GetInstance().All<CompleteResponse>().ToList();

    [Fact]
    public void TheDashboardOpensTheFormOfAVenueWithQuestionsAndSaysWhenOneHasNone()
    {
        using var context = TestPhone.NewContext();
        var dashboard = OpenDashboard(context);

        dashboard.Find(".selectButton").Click();
        Assert.Equal(["North Stand", "South Stand"], dashboard.FindAll(".dropdown-item").Select(item => item.TextContent));
        // Index 1 is South Stand, which has no questions.
        dashboard.FindAll(".dropdown-item")[1].Click();
        Assert.Contains("No Questions available for this suite.", dashboard.Markup);
        Pick(dashboard, "North Stand");

        // North Stand's two questions appear as h2 headings, and its suites load after them.
        Assert.Equal(["Is the suite clean?", "Is any furniture damaged?"], dashboard.FindAll("h2").Select(h => h.TextContent));
        dashboard.WaitUntil(() => Assert.Equal(["Suite A", "Suite B"], dashboard.FindAll("select")[0].Children.Select(o => o.TextContent)));
    }

    [Theory]
    [InlineData(NetworkAccess.None)]
    [InlineData(NetworkAccess.Internet)]
    public void OfflineOrWhenTheQuestionsCantBeFetchedTheDashboardAsksTheQuestionsCachedOnline(NetworkAccess network)
    {
        using var context = TestPhone.NewContext();
        // This first render is online; the second render, after the network and address change,
        // must ask the same two questions.
        OpenDashboard(context);
        // With None the offline path is taken; with Internet the fetch is tried and fails on the
        // unreachable address. Both must fall back to the questions cached by the first render.
        Phone.NetworkAccess = network;
        var api = Environment.GetEnvironmentVariable("SAM_MINI_API");
        // The services already hold their addresses; only the question fetch, which reads its address when it runs, fails.
        Environment.SetEnvironmentVariable("SAM_MINI_API", TestPhone.Unreachable);
        try
        {
            var dashboard = OpenDashboard(context);
            Pick(dashboard, "North Stand");

            Assert.Equal(2, dashboard.FindAll("h2").Count);
        }
        finally
        {
            // Restored in finally so that later tests reach the server even if an assertion fails.
            Environment.SetEnvironmentVariable("SAM_MINI_API", api);
        }
    }

    /// <summary>
    /// With "12" the suite is chosen and the stored VenueID is 12. With "" the first option stays
    /// selected, so the expected VenueID is 11.
    /// </summary>
    [Theory]
    [InlineData("12", 12)]
    [InlineData("", 11)]
    public void AnsweredFormIsSavedToTheServerAndStoredSynced(string suite, int saved)
    {
        using var context = TestPhone.NewContext();
        var dashboard = OpenForm(context);

        dashboard.InvokeAsync(() =>
        {
            if (suite != "")
                dashboard.FindAll("select")[0].Change(suite);
            dashboard.FindAll("select")[1].Change("Yes");
            dashboard.FindAll("select")[2].Change("No");
            Click(dashboard, "Save");
        }).Wait();

        // Success is shown on the page at once; the Synced status below may come later.
        Assert.Contains("Response has been saved successfully.", dashboard.Find(".alert").TextContent);
        // Both questions' responses are stored, and each is marked Synced once the server has
        // taken it.
        TestPhone.Eventually(() => Assert.Equal(["Synced", "Synced"], Stored().Select(r => r.status)));
        Assert.All(Stored(), r => Assert.Equal(saved, r.Response.VenueID));
        // The server's copy carries the user ID saved by OpenDashboard and the same VenueID.
        Assert.Contains(TestPhone.Server.Read(TestPhone.Server.Responses), r => (string)r["UserID"] == "fac-001" && (int)r["VenueID"] == saved);
    }

    [Fact]
    public void CancelClosesTheForm()
    {
        using var context = TestPhone.NewContext();
        var dashboard = OpenForm(context);

        // Cancel closes the form without saving: no h2 remains, the suite prompt shows and Realm
        // holds no response.
        Click(dashboard, "Cancel");

        dashboard.WaitUntil(() => Assert.Empty(dashboard.FindAll("h2")));
        Assert.Contains("Please select a suite.", dashboard.Markup);
        Assert.Empty(Stored());
    }

    /// <summary>
    /// Rows, in the order the form checks them. Venue 3 has no suites, so only the suite is
    /// missing. An unanswered question is reported next. A Yes without notes is reported because
    /// YesRequiresNotes is set. A No without a photo is reported because NoRequiresPhoto is set.
    /// </summary>
    [Theory]
    [InlineData(3, "", "Yes", "noted", "Please select a suite.")]
    [InlineData(1, "11", "", "", "Please answer all of the questions.")]
    [InlineData(1, "11", "Yes", "", "Please add notes for all questions where prompted.")]
    [InlineData(1, "11", "No", "", "Please add a photo for all questions where prompted.")]
    public void AnIncompleteFormSaysWhatIsMissingAndSavesNothing(int venue, string suite, string answer, string notes, string message)
    {
        using var context = TestPhone.NewContext();
        context.Services.GetRequiredService<SubUserService>().SaveUserID("fac-001");
        var question = new FacilitatorQuestion { Id = 1, VenueId = venue, QuestionText = "Is it clean?", YesRequiresNotes = true, NoRequiresPhoto = true };
        // A single question is passed in directly, so the form is tested without the Dashboard.
        var form = context.Render<QuestionForm>(parameters => parameters.Add(p => p.inQuestions, [question]));
        // Venue 3 has none of the user's suites.
        form.WaitUntil(() => Assert.Equal(venue == 1 ? 2 : 0, form.FindAll("select")[0].Children.Length));

        form.InvokeAsync(() =>
        {
            if (suite != "")
                form.FindAll("select")[0].Change(suite);
            form.FindAll("select")[1].Change(answer);
            form.Find("input[type=text]").Change(notes);
            Click(form, "Save");
        }).Wait();

        // Only the first missing thing is reported, and no response is stored.
        Assert.Equal(message, form.Find(".errorAlert p").TextContent);
        Assert.Empty(Stored());
    }

    /// <summary>A form for suite 11 whose question, answered No, asks for a photo; the photo is taken with the option.</summary>
    private static IRenderedComponent<QuestionForm> TakePhoto(BunitContext context, string option)
    {
        context.Services.GetRequiredService<SubUserService>().SaveUserID("fac-001");
        // The network is switched to Internet just for fetching fac-001's assigned suites and then
        // put back, so offline cases still find suite 11 among the stored suites.
        var network = Phone.NetworkAccess;
        Phone.NetworkAccess = NetworkAccess.Internet;
        context.Services.GetRequiredService<SubUserService>().GetAssignedSuites("fac-001").Wait();
        Phone.NetworkAccess = network;
        var question = new FacilitatorQuestion { Id = 1, VenueId = 1, QuestionText = "Is it clean?", NoRequiresPhoto = true };
        var form = context.Render<QuestionForm>(parameters => parameters.Add(p => p.inQuestions, [question]));
        form.WaitUntil(() => Assert.Equal(2, form.FindAll("select")[0].Children.Length));

        form.InvokeAsync(() =>
        {
            // Suite 11 is chosen explicitly, then No is answered so the question asks for a photo.
            form.FindAll("select")[0].Change("11");
            form.FindAll("select")[1].Change("No");
            Click(form, "Upload Picture");
            form.FindAll(".dropdown-item").Single(item => item.TextContent == option).Click();
        }).Wait();
        // The Upload Picture button is back once taking the photo has finished, successfully or
        // not.
        form.WaitUntil(() => Assert.Contains(form.FindAll("button"), b => b.TextContent == "Upload Picture"));
        return form;
    }

    /// <summary>
    /// Rows: Gallery reads the gallery folder and copies to files, and Camera reads the camera
    /// folder and copies to cache. Each is tested online and offline.
    /// </summary>
    [Theory]
    [InlineData("Gallery", "gallery", "files", NetworkAccess.Internet)]
    [InlineData("Gallery", "gallery", "files", NetworkAccess.None)]
    [InlineData("Camera", "camera", "cache", NetworkAccess.Internet)]
    [InlineData("Camera", "camera", "cache", NetworkAccess.None)]
    public void APhotoIsUploadedOnlineAndMarkedOffline(string option, string folder, string copiedTo, NetworkAccess network)
    {
        using var context = TestPhone.NewContext(network);
        // The three bytes are the picture the chosen option finds in the device folder.
        File.WriteAllBytes(Path.Combine(TestPhone.Device, folder, "suite.png"), [1, 2, 3]);
        var form = TakePhoto(context, option);

        Click(form, "Save");

        // Eventually hands back the single stored row, so its PhotoURL can be read.
        var photo = TestPhone.Eventually(() => Assert.Single(Stored())).Response.PhotoURL;
        Assert.True(File.Exists(Path.Combine(TestPhone.Device, copiedTo, "suite.png")));
        // Offline the stored PhotoURL is "/". Online it is the uploaded file's address, and
        // downloading it returns the same three bytes.
        if (network == NetworkAccess.None)
            Assert.Equal("/", photo);
        else
            Assert.Equal([1, 2, 3], new HttpClient().GetByteArrayAsync(photo).Result);
    }

    /// <summary>Camera: the permission is denied; Gallery: the upload can't reach the server.</summary>
    [Theory]
    [InlineData("Camera", "camera")]
    [InlineData("Gallery", "gallery")]
    public void APhotoNotTakenOrNotUploadedLeavesTheFormUsable(string option, string folder)
    {
        using var context = TestPhone.NewContext();
        File.WriteAllBytes(Path.Combine(TestPhone.Device, folder, "suite.png"), [1, 2, 3]);
        // Both failures are set up in both cases: the denied permission stops the camera, and the
        // unreachable upload address stops the gallery, as the summary above says.
        Phone.Permission = PermissionStatus.Denied;
        context.Services.GetRequiredService<ResponseService>().postUploadPhotoURL = TestPhone.Unreachable;
        var form = TakePhoto(context, option);

        form.InvokeAsync(() => Click(form, "Save")).Wait();

        // Without a photo the question is still incomplete, so Save reports the missing photo and
        // the form stays usable.
        Assert.Equal("Please add a photo for all questions where prompted.", form.Find(".errorAlert p").TextContent);
        // No copy reached the cache folder.
        Assert.False(File.Exists(Path.Combine(TestPhone.Device, "cache", "suite.png")));
    }

    [Fact]
    public void SaveResponsesReusesAStoredQuestionsIdNumbersNewOnesAndMarksTheirStatus()
    {
        var responses = TestPhone.NewApp(NetworkAccess.None).GetRequiredService<ResponseService>();
        // Offline: questions 1 and 2 are stored with Ids 1 and 2 and marked Unsynced.
        responses.SaveResponses([new() { QuestionID = 1, Answer = "Yes" }, new() { QuestionID = 2, Answer = "Yes" }]);
        Phone.NetworkAccess = NetworkAccess.Internet;

        // Online: question 2 reuses Id 2 and its answer becomes No, while question 3 gets the next
        // Id, 3. Both are marked Synced. Question 1 stays Unsynced, because this call sends only
        // what it is given.
        responses.SaveResponses([new() { QuestionID = 2, Answer = "No" }, new() { QuestionID = 3, Answer = "No" }]);

        TestPhone.Eventually(() => Assert.Equal(3, Stored().Count));
        Assert.Equal([(1, 1, "Yes", "Unsynced"), (2, 2, "No", "Synced"), (3, 3, "No", "Synced")],
            Stored().OrderBy(r => r.Id).Select(r => (r.Id, r.Response.QuestionID, r.Response.Answer, r.status)));
    }

    [Theory]
    [InlineData("/api/None")]
    [InlineData(TestPhone.Unreachable)]
    public void ResponsesTheServerDoesNotTakeAreStoredUnsynced(string address)
    {
        var responses = TestPhone.NewApp().GetRequiredService<ResponseService>();
        // A path starting with / is put after the API base, giving an address the server does not
        // map. The unreachable address makes the connection itself fail.
        responses.saveResponseListURL = address.StartsWith('/') ? Environment.GetEnvironmentVariable("SAM_MINI_API") + address : address;

        responses.SaveResponses([new() { QuestionID = 1, Answer = "Yes" }]);

        // Whether the server answers with an error or can't be reached, the response is kept as
        // Unsynced.
        Assert.Equal("Unsynced", TestPhone.Eventually(() => Assert.Single(Stored())).status);
    }

    [Fact]
    public void OpeningTheDashboardOnlineSendsTheUnsyncedResponses()
    {
        using var context = TestPhone.NewContext(NetworkAccess.None);
        var responses = context.Services.GetRequiredService<ResponseService>();
        responses.SaveResponses([new() { UserID = "fac-001", QuestionID = 1, Answer = "Yes", Notes = "sent later" }]);
        Phone.NetworkAccess = NetworkAccess.Internet;
        var address = responses.saveResponseListURL;
        // Port 0 takes a free port. The listener accepts connections but never answers, so an
        // upload to it keeps waiting.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        responses.saveResponseListURL = $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/";
        OpenDashboard(context);
        // The upload is still waiting for an answer: were the app closed now, the response would be sent next time.
        Assert.Equal("Unsynced", Assert.Single(Stored()).status);
        // Stopping the listener and restoring the real address lets the next Dashboard open send
        // the response again.
        silent.Stop();
        responses.saveResponseListURL = address;

        OpenDashboard(context);

        // The second opening sends the stored response, notes and all, and marks it Synced.
        TestPhone.Eventually(() => Assert.Contains(TestPhone.Server.Read(TestPhone.Server.Responses), r => (string)r["Notes"] == "sent later"));
        Assert.Equal("Synced", Assert.Single(Stored()).status);
    }

    [Fact]
    public void TheSummaryListsStoredResponsesNewestFirstWithoutRemovedQuestions()
    {
        using var context = TestPhone.NewContext();
        var realm = Realm.GetInstance();
        // Question 3 is removed. Its response, dated one day back, must not be listed, though its
        // date falls between the other two.
        realm.Write(() =>
        {
            realm.Add(new List<FacilitatorQuestion>
            {
                new() { Id = 1, QuestionText = "Clean?" }, new() { Id = 2, QuestionText = "Damaged?" }, new() { Id = 3, QuestionText = "Withdrawn?", IsRemoved = true },
            });
            realm.Add(new List<CompleteResponse>
            {
                new() { Id = 1, status = "Synced", Response = new() { QuestionID = 1, Answer = "Yes", CreatedOn = DateTimeOffset.Now.AddDays(-2) } },
                new() { Id = 2, status = "Unsynced", Response = new() { QuestionID = 2, Answer = "No", Notes = "Chair", CreatedOn = DateTimeOffset.Now } },
                new() { Id = 3, status = "Synced", Response = new() { QuestionID = 3, Answer = "Yes", CreatedOn = DateTimeOffset.Now.AddDays(-1) } },
            });
        });

        var summary = context.Render<Summary>();

        // Newest first: question 2 (today) before question 1 (two days back). An empty Notes value
        // shows the fixed no-notes text. The selector leaves out the label paragraphs.
        Assert.Equal(["Damaged? No Chair Unsynced", "Clean? Yes No notes exist for this response. Synced"],
            summary.FindAll(".suiteItem").Select(item => string.Join(" ", item.QuerySelectorAll("p:not(.summaryLabel)").Select(p => p.TextContent))));
        // The summary links back to the Dashboard.
        Assert.Equal("/Dashboard", summary.Find("a").GetAttribute("href"));
    }
}
