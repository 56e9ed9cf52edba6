/*
 * Summary page listing stored responses beside their question text, answer, notes and status,
 * newest first. OnInitializedAsync reads responses and questions from Realm, with no network use.
 * It pairs each response with the first non-removed question whose Id equals the response's
 * QuestionID. Responses with no such question are left out. BuildRenderTree then draws one card
 * per pair.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Realms;
using SAM_Mini.Data;
using System.Data.SqlTypes;

namespace SAM_Mini.Components
{
    [Route("/Summary")]
    public class Summary : ComponentBase
    {
        /// <summary>
        /// All stored responses, sorted newest first during initialisation.
        /// </summary>
        private List<CompleteResponse> CompletedResponses = new();
        /// <summary>
        /// The pairs that are actually rendered. It stays empty until OnInitializedAsync fills it.
        /// </summary>
        private List<CombinedQuestionAndResponse> QuestionResponses = new();
        /// <summary>
        /// Stored questions with IsRemoved false, used only to look up each response's question.
        /// </summary>
        private List<FacilitatorQuestion> FilteredQuestions = new List<FacilitatorQuestion>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"headerContainer\"><h1>Summary</h1>\r\n\t<img src=\"/images/SAM_Logo_White_Transparent.png\"></div>\r\n\r\n");
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "container");
            builder.AddAttribute(3, "style", "padding: 0px; margin: 0px; margin-left: 0px;");
            builder.AddMarkupContent(4, "<h2>Completed Responses</h2>");

            // With no pairs, only the "Completed Responses" heading and the link are shown.
            foreach (CombinedQuestionAndResponse item in QuestionResponses)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "suiteItem");

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "row suiteItemRow1");

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "col-6");
                builder.AddMarkupContent(11, "<p class=\"fw-bold summaryLabel\">Question:</p>\r\n\t\t\t\t\t");
                builder.OpenElement(12, "p");
                builder.AddContent(13, item.Question.QuestionText);
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(14, "\r\n\t\t\t\t");

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "col-6");
                builder.AddMarkupContent(17, "<p class=\"fw-bold summaryLabel\">Answer:</p>\r\n\t\t\t\t\t");
                builder.OpenElement(18, "p");
                // CompleteResponse wraps the questionnaire response, so the answer and notes come
                // from its inner Response.
                builder.AddContent(19, item.Response.Response.Answer);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                builder.AddMarkupContent(20, "\r\n\t\t\t");

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "row suiteItemRow2");

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "col-6");
                builder.AddMarkupContent(25, "<p class=\"fw-bold summaryLabel\">Notes:</p>");
                // Both null and empty notes show the placeholder sentence instead.
                if (!string.IsNullOrEmpty(item.Response.Response.Notes))
                {
                    builder.OpenElement(26, "p");
                    builder.AddContent(27, item.Response.Response.Notes);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(28, "<p>No notes exist for this response.</p>");
                }
                builder.CloseElement();

                builder.AddMarkupContent(29, "\r\n\t\t\t\t");

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "col-6");
                builder.AddMarkupContent(32, "<p class=\"fw-bold summaryLabel\">Status:</p>\r\n\t\t\t\t\t");
                builder.OpenElement(33, "p");
                // Shows the status string exactly as stored in Realm, such as "Unsynced".
                builder.AddContent(34, item.Response.status);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n\r\n\r\n");
            // This style element applies page-wide, so its div, p and img rules reach elements
            // beyond this component while it is shown.
            builder.AddMarkupContent(36, "<style>\r\n\tdiv {\r\n\t\tfont-size: 11pt;\r\n\t}\r\n\r\n\t.headerContainer {\r\n\t\tposition: absolute;\r\n\t\ttop: 0px;\r\n\t\tleft: 0px;\r\n\t\tdisplay: flex;\r\n\t\tjustify-content: space-between;\r\n\t\twidth: 100%;\r\n\t\tmargin: 0px;\r\n\t\tmargin-bottom: 30px;\r\n\t\tpadding: 20px;\r\n\t\tpadding-bottom: 10px;\r\n\t\tbackground-color: #2b455c;\r\n\t}\r\n\r\n\th1 {\r\n\t\tfont-size: 25pt;\r\n\t\tfont-weight: bold;\r\n\t}\r\n\r\n\th2 {\r\n\t\tmargin-bottom: 10px;\r\n\t\tfont-weight: bold;\r\n\t}\r\n\r\n\tp {\r\n\t\tmargin: 0px;\r\n\t}\r\n\r\n\timg {\r\n\t\tposition: absolute;\r\n\t\ttop: 23px;\r\n\t\tright: 0px;\r\n\t\tmax-height: 120px;\r\n\t\tmax-width: 150px;\r\n\t\tmargin-top: -17px;\r\n\t}\r\n\r\n\t.row {\r\n\t\theight: 65px;\r\n\t}\r\n\r\n\t.suiteItem {\r\n\t\tmargin-top: 20px;\r\n\t\tpadding: 10px;\r\n\t\tpadding-bottom: 0px;\r\n\t\tborder-radius: 10px;\r\n\t\tbackground-color: #ddd;\r\n\t\tcolor: #222;\r\n\t}\r\n\r\n\t.suiteItemRow1 {\r\n\t\t\r\n\t}\r\n\r\n\t.suiteItemRow2 {\r\n\t\t\r\n\t}\r\n\r\n\t.summaryLabel {\r\n\t\tfont-size: 12pt;\r\n\t\tcolor: #41678a;\r\n\t}\r\n</style>");
            builder.AddMarkupContent(37, "<a class=\"pageLink\" href=\"/Dashboard\">Dashboard</a>");
        }

        /// <summary>
        /// All the work here is synchronous Realm reads, even though the method is async.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Realm realm = Realm.GetInstance();
            CompletedResponses = realm.All<CompleteResponse>().ToList();

            FilteredQuestions = realm.All<FacilitatorQuestion>().ToList();
            // Removing a question hides its responses from this page, since the lookup below then
            // finds no match.
            FilteredQuestions = FilteredQuestions.Where(x => x.IsRemoved == false).ToList();

            // Sorts the responses by date created, latest responses get pushed to the top
            CompletedResponses = CompletedResponses.OrderByDescending(x => x.Response.CreatedOn).ToList();
            
            // For example, 3 stored responses where one points at a removed question produce 2
            // cards.
            foreach (CompleteResponse response in CompletedResponses)
            {
                FacilitatorQuestion question = FilteredQuestions.FirstOrDefault(x => x.Id == response.Response.QuestionID);

                if (question != null)
                {
                    QuestionResponses.Add(new CombinedQuestionAndResponse()
                    {
                        Response = response,
                        Question = question
                    });
                }
            }
        }

        /// <summary>
        /// Pairs a response with its question so each card can read both.
        /// </summary>
        private class CombinedQuestionAndResponse
        {
            public FacilitatorQuestion Question { get; set; }
            public CompleteResponse Response { get; set; }
        }
    }
}
