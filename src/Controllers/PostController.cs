/*
 * Create, read, update and delete actions for blog posts. Each action opens its own session from
 * the shared factory, does any write inside a transaction, and disposes the session before it
 * returns. Index calls ToList so the posts are loaded while the session is still open. A
 * successful write redirects to Index, and an invalid model re-shows the submitted post.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using Mvc3Blog.Infrastructure;
using Mvc3Blog.Models;
using NHibernate.Linq;

namespace Mvc3Blog.Controllers
{
	public class PostController: Controller
	{
		public ActionResult Index()
		{
			using (var session = SQLiteUtil.SessionFactory.OpenSession())
			{
				var posts = from post in session.Query<Post>()
							select post;
				return View(posts.ToList());
			}
		}
		public ActionResult Create()
		{
			return View();
		}
		[HttpPost]
		public ActionResult Create(Post post)
		{
			if (ModelState.IsValid)
			{
				// Builds a fresh entity so only these form fields are used; Id keeps its default
				// and CreatedOn is stamped with the server's local time.
				var entity = new Post
				{
					Body = post.Body,
					Tags = post.Tags,
					Title = post.Title,
					CreatedBy = post.CreatedBy,
					CreatedOn = DateTime.Now
				};
				using (var session = SQLiteUtil.SessionFactory.OpenSession())
				using (var tx = session.BeginTransaction())
				{
					session.Save(entity);
					tx.Commit();
				}
				return RedirectToAction("Index");
			}
			return View(post);
		}
		public ActionResult Edit(int id)
		{
			using (var session = SQLiteUtil.SessionFactory.OpenSession())
			{
				// Single throws when no post has this id, so an unknown id raises an error instead
				// of rendering an empty view.
				var post = session.Query<Post>().Single(p => p.Id == id);
				return View(post);
			}
		}
		[HttpPost]
		public ActionResult Edit(Post updatedPost)
		{
			if (ModelState.IsValid)
			{
				using (var session = SQLiteUtil.SessionFactory.OpenSession())
				{
					// Reloads the stored post and copies only the editable fields onto it, so the
					// stored CreatedOn is kept rather than the posted one.
					var post = session.Query<Post>().Single(p => p.Id == updatedPost.Id);
					using (var tx = session.BeginTransaction())
					{
						post.Title = updatedPost.Title;
						post.Body = updatedPost.Body;
						post.Tags = updatedPost.Tags;
						post.CreatedBy = updatedPost.CreatedBy;
						session.SaveOrUpdate(post);
						tx.Commit();
					}
					return RedirectToAction("Index");
				}
			}
			return View(updatedPost);
		}
		public ActionResult Details(int id)
		{
			using (var session = SQLiteUtil.SessionFactory.OpenSession())
			{
				var post = session.Query<Post>().Single(p => p.Id == id);
				return View(post);
			}
		}
		[HttpPost, ValidateAntiForgeryToken]
		public ActionResult Delete(int id)
		{
			using (var session = SQLiteUtil.SessionFactory.OpenSession())
			{
				// SingleOrDefault turns an unknown id into a no-op, and the request still
				// redirects to Index.
				var post = session.Query<Post>().SingleOrDefault(p => p.Id == id);
				if (null != post)
				{
					using (var tx = session.BeginTransaction())
					{
						session.Delete(post);
						tx.Commit();
					}
				}
				return RedirectToAction("Index");
			}
		}
	}
}
