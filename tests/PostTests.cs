/*
 * End-to-end tests drive the running blog over plain HTTP, asserting on status codes, redirect
 * targets and substrings or regex matches in the returned HTML. Each test creates its own post
 * under a unique title and finds its id by scraping the list page. The site's data is shared by
 * all tests and never reset, so checks look for that title rather than assuming an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Mvc3Blog.Tests
{
	// Talks HTTP to the site that serve.sh serves on 127.0.0.1:$PORT.
	public class PostTests
	{
		/// <summary>
		/// Redirects are not followed, so a successful save shows up as a 302 whose Location can be
		/// checked.
		/// </summary>
		static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })
		{
			BaseAddress = new Uri("http://127.0.0.1:" + Environment.GetEnvironmentVariable("PORT") + "/")
		};
		/// <summary>
		/// Computed once in the local short date format and matched against the "on &lt;date&gt;"
		/// text of details pages.
		/// </summary>
		static readonly string Today = DateTime.Now.ToShortDateString();
		/// <summary>
		/// xUnit builds a new instance per test, so each test gets a fresh 32-hex-digit title that
		/// needs no regex escaping.
		/// </summary>
		readonly string title = Guid.NewGuid().ToString("N");

		// Posts Title, Body, Tags and CreatedBy, in that order; with no values it is a GET.
		static HttpResponseMessage Send(string path, params string[] values)
		{
			if (values.Length == 0)
				return Client.GetAsync(path).Result;
			// Zip stops at the shorter sequence, so passing fewer than four values posts fewer
			// fields.
			var fields = new[] { "Title", "Body", "Tags", "CreatedBy" }.Zip(values, (name, value) => new KeyValuePair<string, string>(name, value));
			return Client.PostAsync(path, new FormUrlEncodedContent(fields)).Result;
		}

		/// <summary>
		/// Because status comes before the params values, callers that post values must also pass a
		/// status.
		/// </summary>
		static string Read(string path, HttpStatusCode status = HttpStatusCode.OK, params string[] values)
		{
			var response = Send(path, values);
			Assert.Equal(status, response.StatusCode);
			return response.Content.ReadAsStringAsync().Result;
		}

		static void AssertBackToList(HttpResponseMessage response)
		{
			Assert.Equal(HttpStatusCode.Found, response.StatusCode);
			Assert.Equal("/", response.Headers.Location.OriginalString);
		}

		static int CountPosts()
		{
			// Only Details links are counted, so each listed post adds exactly one match.
			return Regex.Matches(Read("Post"), "/Post/Details/").Count;
		}

		// Creates a post through the form and returns its id, read off the list.
		string Create()
		{
			AssertBackToList(Send("Post/Create", title, "Body of " + title, "news", "ann"));
			// The lazy match takes the first Details link after the title cell, which is the one
			// in that post's row.
			var id = Regex.Match(Read("Post"), title + "</td>[\\s\\S]*?/Post/Details/(\\d+)").Groups[1].Value;
			Assert.NotEmpty(id);
			return id;
		}

		[Fact]
		public void RootShowsThePostList()
		{
			Assert.Contains("<a href=\"/Post/Create\">", Read(""));
		}

		[Fact]
		public void ListShowsEachPostWithItsLinks()
		{
			var id = Create();
			var list = Read("Post");
			foreach (var action in new[] { "Details", "Edit", "Delete" })
				Assert.Contains("/Post/" + action + "/" + id + "\"", list);
		}

		[Fact]
		public void CreateShowsTheFormAndSavesThePostAsOfNow()
		{
			var form = Read("Post/Create");
			foreach (var field in new[] { "Title", "Body", "Tags", "CreatedBy" })
				Assert.Contains("name=\"" + field + "\"", form);
			Assert.Contains("on " + Today, Read("Post/Details/" + Create()));
		}

		[Fact]
		public void DetailsShowsThePost()
		{
			var details = Read("Post/Details/" + Create());
			foreach (var value in new[] { "Body of " + title, "news", "ann" })
				Assert.Contains(value, details);
		}

		[Fact]
		public void EditSavesTheFieldsAndKeepsCreatedOn()
		{
			var id = Create();
			Assert.Contains("value=\"" + title + "\"", Read("Post/Edit/" + id));
			AssertBackToList(Send("Post/Edit/" + id, "Edited", "New body", "tips", "bob"));
			var details = Read("Post/Details/" + id);
			foreach (var value in new[] { "Edited", "New body", "tips", "bob", "on " + Today })
				Assert.Contains(value, details);
		}

		[Fact]
		public void DeleteRemovesThePost()
		{
			var id = Create();
			// A plain GET only shows the confirmation page, which the next line proves by finding
			// the post still there.
			Send("Post/Delete/" + id);
			Assert.Contains(title, Read("Post/Details/" + id));
			// The delete POST must carry the anti-forgery token, taken here from the hidden field
			// on the list page.
			var token = Regex.Match(Read("Post"), "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]*)").Groups[1].Value;
			AssertBackToList(Client.PostAsync("Post/Delete/" + id, new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("__RequestVerificationToken", token) })).Result);
			Read("Post/Details/" + id, HttpStatusCode.InternalServerError);
		}

		[Fact]
		public void UnknownIdShowsTheErrorView()
		{
			Assert.Contains("Sorry, an error occurred", Read("Post/Details/0", HttpStatusCode.InternalServerError));
		}

		[Fact]
		public void MissingRequiredFieldsShowTheFormAgainAndSaveNothing()
		{
			var id = Create();
			var count = CountPosts();
			foreach (var path in new[] { "Post/Create", "Post/Edit/" + id })
			{
				// All four fields are sent empty, and OK rather than Found means the form was
				// shown again.
				var form = Read(path, HttpStatusCode.OK, "", "", "", "");
				foreach (var message in new[] { "Title is required.", "Body is required.", "Created By is required." })
					Assert.Contains(message, form);
			}
			// An unchanged count shows Create saved nothing, and the next line shows Edit left the
			// post intact.
			Assert.Equal(count, CountPosts());
			Assert.Contains(title, Read("Post/Details/" + id));
		}
	}
}
