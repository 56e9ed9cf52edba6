/*
 * Logs in as a caterer and drives ChecklistView with bUnit: pick a venue and suite, mark items,
 * save. It then checks the page, the server's Store and the OrderChecklist rows in Realm.
 * OpenChecklist renders a fresh view and waits for its venue options. SelectSuite picks North
 * Stand and a suite, then waits for the loading overlay to go. Items flattens each checklist item
 * to one string, so a whole list compares in one assertion. The second test fills Realm itself and
 * goes offline to show that the stored rows are used.
 */
using Android;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Networking;
using Realms;
using SAM_Mini.Components;
using SAM_Mini.Data;
using Xunit;

namespace SAM_Mini.Tests;

public class CatererTests
{
    private static IRenderedComponent<ChecklistView> OpenChecklist(BunitContext context)
    {
        var checklist = context.Render<ChecklistView>();
        // The options appear after an asynchronous load, so the test waits until the placeholder
        // and North Stand are both listed.
        checklist.WaitUntil(() => Assert.Equal(["Select a Venue", "North Stand"], checklist.Find("select").Children.Select(o => o.TextContent)));
        return checklist;
    }

    private static void SelectSuite(IRenderedComponent<ChecklistView> checklist, string suite)
    {
        checklist.InvokeAsync(() =>
        {
            checklist.Find("select").Change("North Stand");
            Click(checklist, "Select Venue");
            checklist.FindAll("select")[1].Change(suite);
            Click(checklist, "Select Suite");
        }).Wait();
        // The overlay is gone once the suite's items have loaded, so the caller can read Items
        // right away.
        checklist.WaitUntil(() => Assert.Empty(checklist.FindAll(".loading-overlay")));
    }

    /// <summary>
    /// With item below zero, any button in the view is searched. Otherwise only the buttons of that
    /// checklist item are searched, which is needed because every item has its own Received and Not
    /// Received buttons with the same text.
    /// </summary>
    private static void Click(IRenderedComponent<ChecklistView> checklist, string button, int item = -1) =>
        (item < 0 ? checklist.FindAll("button") : checklist.FindAll(".checklist-item")[item].QuerySelectorAll("button")).First(b => b.TextContent == button).Click();

    /// <summary>
    /// Joins each element's text and value attribute. A p or button has no value, so only its text
    /// counts, while an input adds its value: "Sandwich platter Received 1.5" is the name, the
    /// button and the quantity.
    /// </summary>
    private static List<string> Items(IRenderedComponent<ChecklistView> checklist) =>
        checklist.FindAll(".checklist-item").Select(item => string.Join(" ", item.QuerySelectorAll("p, button, input").Select(e => e.TextContent + e.GetAttribute("value")))).ToList();

    private static void LogInAsCaterer(BunitContext context)
    {
        var login = LoginTests.LogIn(context, "caterer@example.com", "Passw0rd!");
        login.WaitForAssertion(() => Assert.EndsWith("/CatererChecklist", context.Services.GetRequiredService<NavigationManager>().Uri));
    }

    [Fact]
    public void ACatererChecksASuitesOrderOffAndSavesIt()
    {
        using var context = TestPhone.NewContext();
        LogInAsCaterer(context);
        var checklist = OpenChecklist(context);
        // Clicking Select Venue before picking one leaves only the venue select, with no suite
        // select added.
        Click(checklist, "Select Venue");
        Assert.Single(checklist.FindAll("select"));

        SelectSuite(checklist, "Suite A");
        // Both items start as Not Actioned and offer both buttons.
        Assert.Equal(["Sandwich platter Not Actioned Received Not Received", "Fruit bowl Not Actioned Received Not Received"], Items(checklist));
        checklist.InvokeAsync(() =>
        {
            Click(checklist, "Received", 0);
            Click(checklist, "Not Received", 1);
            // The quantity is first cleared and then set to a fraction; 1.5 must then reach the
            // server as 1.5f.
            checklist.Find(".checklist-item input").Change("");
            checklist.Find(".checklist-item input").Change("1.5");
            Click(checklist, "Save");
        }).Wait();

        // One item is still Not Received, so Save shows an error and keeps both items on screen.
        checklist.WaitUntil(() => Assert.Contains("error", checklist.Find(".errorAlertContainer").ClassName));
        Assert.Equal(["Sandwich platter Received 1.5", "Fruit bowl Not Received Received"], Items(checklist));
        // The Not Received item is still reported to the server's NotReceived list, although the
        // save failed.
        TestPhone.Eventually(() => Assert.Contains(TestPhone.Server.Read(TestPhone.Server.NotReceived), r => (string)r["ItemName"] == "Fruit bowl"));
        checklist.InvokeAsync(() =>
        {
            Click(checklist, "Received", 1);
            Click(checklist, "Save");
        }).Wait();

        // With every item Received, Save succeeds and empties the list.
        checklist.WaitUntil(() => Assert.Contains("success", checklist.Find(".errorAlertContainer").ClassName));
        Assert.Empty(Items(checklist));
        Assert.Contains(TestPhone.Server.Read(TestPhone.Server.SavedChecklists), r => (string)r["ItemName"] == "Sandwich platter" && (float)r["Quantity"] == 1.5f);
        // Both rows are stored locally as Received, with Ids 1 and 2.
        Assert.Equal([(1, "Received"), (2, "Received")], Realm.GetInstance().All<OrderChecklist>().ToList().Select(r => (r.Id, r.Status)));

        SelectSuite(checklist, "Suite A");
        // Reopening Suite A reads the stored statuses; Fruit bowl, whose quantity was never
        // edited, shows 1.
        Assert.Equal(["Sandwich platter Received 1.5", "Fruit bowl Received 1"], Items(checklist));
        SelectSuite(checklist, "Suite B");
        // Suite B's item gets Id 3, so numbering continues after Suite A's two rows rather than
        // restarting per suite.
        Assert.Equal(3, Realm.GetInstance().All<OrderChecklist>().Single(r => r.ItemName == "Cheese board").Id);
    }

    [Fact]
    public void OfflineTheChecklistShowsTheStoredRowsOfTheAssignedSuite()
    {
        using var context = TestPhone.NewContext();
        LogInAsCaterer(context);
        var realm = Realm.GetInstance();
        // Rows for suite IDs 11 and 12. The expected list below shows only the 11 rows for Suite
        // A, without Wine.
        realm.Write(() => realm.Add(new List<OrderChecklist>
        {
            new() { Id = 1, SuiteID = "11", OrderID = 100, ItemName = "Tea", Status = "Not Actioned" },
            new() { Id = 2, SuiteID = "11", OrderID = 100, ItemName = "Coffee", Status = "Not Received" },
            new() { Id = 3, SuiteID = "11", OrderID = 100, ItemName = "Cake", Status = "Received", Quantity = 4 },
            new() { Id = 4, SuiteID = "12", OrderID = 200, ItemName = "Wine", Status = "Not Actioned" },
        }));
        // First render while online. The second one below, offline, must still list North Stand,
        // because OpenChecklist waits for it.
        OpenChecklist(context);
        Phone.NetworkAccess = NetworkAccess.None;

        var checklist = OpenChecklist(context);
        SelectSuite(checklist, "Suite A");

        // Each status decides the buttons: Not Actioned offers both, Not Received offers Received,
        // and Received shows the stored quantity 4.
        Assert.Equal(["Tea Not Actioned Received Not Received", "Coffee Not Received Received", "Cake Received 4"], Items(checklist));
        checklist.InvokeAsync(() => Click(checklist, "Save")).Wait();
        // Tea is still Not Actioned, so the offline save is refused with this message.
        checklist.WaitUntil(() => Assert.Equal("Please ensure all items are received before saving.", checklist.Find(".errorAlertContainer p").TextContent));
        // Nothing about Tea reached the server from the offline attempt.
        Assert.DoesNotContain(TestPhone.Server.Read(TestPhone.Server.NotReceived), r => (string)r["ItemName"] == "Tea");
        // An empty suite choice shows no items.
        SelectSuite(checklist, "");
        Assert.Empty(Items(checklist));
    }
}
