/*
 * Tests resolve ResponseService, SubUserService and ChecklistService from the container built by
 * TestPhone.NewApp. They check these services against the TestPhone test server and the local
 * Realm store. Several tests set Phone.NetworkAccess to None partway through, to show that data
 * fetched online is later served from local storage. SaveResponses and the checklist send calls
 * are not awaited, so their effects are polled with TestPhone.Eventually.
 */
using Android;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Networking;
using Realms;
using SAM_Mini.Data;
using SAM_Mini.Services;
using Xunit;

namespace SAM_Mini.Tests;

public class ServiceTests
{
    [Fact]
    public async Task ResponseServiceReadsTheServersResponsesAndVenuesAndKeepsTheVenuesForOffline()
    {
        var responses = TestPhone.NewApp().GetRequiredService<ResponseService>();
        responses.SaveResponses([new() { UserID = "fac-001", QuestionID = 2, Answer = "No", Notes = "read back" }]);

        // Eventually repeats this check until it passes, and .Result blocks on the read inside
        // each attempt.
        TestPhone.Eventually(() => Assert.Contains(responses.GetAllResponses().Result!, r => r.Notes == "read back" && r.QuestionID == 2));
        Assert.Equal(["North Stand", "South Stand"], (await responses.GetAllVenues())!.Select(v => v.Name));
        // The same names must come back offline, so the first online GetAllVenues call must have
        // stored the venues locally.
        Phone.NetworkAccess = NetworkAccess.None;
        Assert.Equal(["North Stand", "South Stand"], (await responses.GetAllVenues())!.Select(v => v.Name));
    }

    [Fact]
    public async Task SubUserServiceListsTheSubUsersAndFindsOneByUserID()
    {
        var subUsers = TestPhone.NewApp().GetRequiredService<SubUserService>();

        Assert.Equal(["fac-001", "fac-002"], (await subUsers.GetSubUsers())!.Select(u => u.UserID));
        // Only one of the two sub-users is returned as a caterer, and it has CatererID 7.
        Assert.Equal(7, Assert.Single((await subUsers.GetCatererSubUsers())!).CatererID);
        var user = await subUsers.GetSubUserByUserID("fac-002");
        Assert.False(user!.HasSAMMiniAccess);
        // An unknown user id yields null rather than an exception.
        Assert.Null(await subUsers.GetSubUserByUserID("nobody"));
    }

    [Fact]
    public async Task GenerateCheckListNumbersNewRowsPrefersStoredOnesAndMatchesTheSuiteOffline()
    {
        var services = TestPhone.NewApp();
        var checklists = services.GetRequiredService<ChecklistService>();
        // Loading the assigned suites first stores them locally, so GenerateCheckList can match
        // suite names to suite ids. The stored row below belongs to SuiteID "12", which the test
        // expects to match "Suite B".
        await services.GetRequiredService<SubUserService>().GetAssignedSuites("cat-001");
        var realm = Realm.GetInstance();
        realm.Write(() => realm.Add(new OrderChecklist { Id = 7, SuiteID = "12", OrderID = 200, ItemName = "Wine", Status = "Received" }));

        // The new rows get Ids 8 and 9, which continue after the stored row's Id 7.
        Assert.Equal([(8, "Sandwich platter"), (9, "Fruit bowl")], (await checklists.GenerateCheckList("Suite A"))!.Select(r => (r.Id, r.ItemName)));
        // Suite B already has a stored row, so that row is returned in place of new rows.
        Assert.Equal([(7, "Wine")], (await checklists.GenerateCheckList("Suite B"))!.Select(r => (r.Id, r.ItemName)));
        Phone.NetworkAccess = NetworkAccess.None;
        // Offline, Suite A still yields Ids 8 and 9, so the rows generated online were kept.
        Assert.Equal([8, 9], (await checklists.GenerateCheckList("Suite A"))!.Select(r => r.Id));
        // An unknown suite name gives an empty list, not null.
        Assert.Empty((await checklists.GenerateCheckList("Suite Z"))!);
    }

    [Fact]
    public void ChecklistServiceStoresRowsAndSendsThemToTheServer()
    {
        var checklists = TestPhone.NewApp().GetRequiredService<ChecklistService>();
        var missing = new OrderChecklist { Id = 1, SuiteID = "11", OrderID = 100, ItemName = "Missing tray", Status = "Not Received" };
        var received = new OrderChecklist { Id = 2, SuiteID = "11", OrderID = 100, ItemName = "Arrived tray", Status = "Received" };

        checklists.SendNotReceivedEmail(missing);
        checklists.ItemReceived(received);
        // The received row is passed to both ItemReceived and AddChecklist. The store is still
        // expected to hold one row per Id.
        checklists.AddChecklist([received, new OrderChecklist { Id = 3, SuiteID = "11", OrderID = 100, ItemName = "Saved tray", Status = "Received" }]);

        TestPhone.Eventually(() => Assert.Contains(TestPhone.Server.Read(TestPhone.Server.NotReceived), r => (string)r["ItemName"] == "Missing tray"));
        TestPhone.Eventually(() => Assert.Contains(TestPhone.Server.Read(TestPhone.Server.SavedChecklists), r => (string)r["ItemName"] == "Saved tray"));
        // The Ids are sorted because the order of stored rows is not part of the check.
        TestPhone.Eventually(() => Assert.Equal([1, 2, 3], Realm.GetInstance().All<OrderChecklist>().Select(r => r.Id).OrderBy(id => id)));
    }

    [Fact]
    public void ChecklistRowsThatCantBeSentAreStillStored()
    {
        var checklists = TestPhone.NewApp().GetRequiredService<ChecklistService>();
        // Both endpoints are pointed at TestPhone.Unreachable, so every send fails.
        checklists.sendNotReceivedURL = checklists.addChecklistURL = TestPhone.Unreachable;

        checklists.SendNotReceivedEmail(new OrderChecklist { Id = 1, SuiteID = "11", OrderID = 100, ItemName = "Missing tray", Status = "Not Received" });
        checklists.AddChecklist([new OrderChecklist { Id = 2, SuiteID = "11", OrderID = 100, ItemName = "Saved tray", Status = "Received" }]);

        TestPhone.Eventually(() => Assert.Equal([1, 2], Realm.GetInstance().All<OrderChecklist>().Select(r => r.Id).OrderBy(id => id)));
    }
}
