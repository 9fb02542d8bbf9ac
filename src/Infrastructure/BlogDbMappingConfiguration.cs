/*
 * Limits automapping to types whose namespace is exactly Mvc3Blog.Models; types in sub-namespaces
 * are skipped.
 */
using System;
using FluentNHibernate.Automapping;

namespace Mvc3Blog.Infrastructure
{
    public class BlogDbMappingConfiguration : DefaultAutomappingConfiguration
    {
        public override bool ShouldMap(Type type)
        {
            return "Mvc3Blog.Models".Equals(type.Namespace);
        }
    }
}
