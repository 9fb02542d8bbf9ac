/*
 * Builds one NHibernate session factory for SQLite on first access and hands the cached instance
 * to every later caller.
 */
using FluentNHibernate.Automapping;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Mvc3Blog.Models;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Tool.hbm2ddl;
using System.Runtime.CompilerServices;

namespace Mvc3Blog.Infrastructure
{
    public static class SQLiteUtil
    {
        private static ISessionFactory _fnhSessionFactory;
        public static ISessionFactory SessionFactory
        {
            // Synchronized locks the getter, so concurrent first requests build the factory only
            // once.
            [MethodImpl(MethodImplOptions.Synchronized)]
            get
            {
                if (null != _fnhSessionFactory)
                    return _fnhSessionFactory;
                // Reads the BlogDb connection string and automaps Post's assembly through
                // BlogDbMappingConfiguration. SchemaUpdate then prints its script and adds missing
                // tables and columns before the factory is built.
                _fnhSessionFactory = Fluently.Configure()
                    .Database(
                    SQLiteConfiguration.Standard
                        .ConnectionString(c => c.FromConnectionStringWithKey("BlogDb"))
                        ).Mappings(m => m.AutoMappings.Add(AutoMap.AssemblyOf<Post>(new BlogDbMappingConfiguration()))
                    ).ExposeConfiguration(config => new SchemaUpdate(config).Execute(true, true)
                    ).BuildSessionFactory();
                return _fnhSessionFactory;
            }
        }
    }
}
