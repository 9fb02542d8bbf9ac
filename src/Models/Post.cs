/*
 * Blog post entity that is automapped to the database and bound from forms; its Required
 * attributes feed ModelState validation in the controller.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Mvc3Blog.Models
{
	public class Post
	{
		public virtual int Id { get; set; }
		[Required(ErrorMessage = "Title is required.")]
		public virtual string Title { get; set; }
		[Required(ErrorMessage = "Body is required.")]
		public virtual string Body { get; set; }
		public virtual string Tags { get; set; }
		[Required(ErrorMessage = "Created By is required.")]
		public virtual string CreatedBy { get; set; }
		/// <summary>
		/// Not taken from the form on create; the controller sets it there.
		/// </summary>
		public virtual DateTime CreatedOn { get; set; }
	}
}
