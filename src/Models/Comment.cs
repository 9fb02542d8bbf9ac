/*
 * Comment entity whose properties are virtual so NHibernate can proxy it; it is automapped because
 * it lives in Mvc3Blog.Models.
 */
namespace Mvc3Blog.Models
{
    public class Comment
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Email { get; set; }
        public virtual string Website { get; set; }
        public virtual string Text { get; set; }
    }
}
