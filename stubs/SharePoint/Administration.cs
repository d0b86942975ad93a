// Stand-in for SharePoint's administration object model (Microsoft.SharePoint.Administration):
// the farm, its services, web applications, timer jobs and persisted objects, held in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;

namespace Microsoft.SharePoint.Administration
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PersistedAttribute : Attribute
    {
    }

    /// <summary>
    /// An object of the configuration store. Update stores it as a child of its parent, where
    /// GetChild finds it by name.
    /// </summary>
    public class SPPersistedObject
    {
        private readonly Dictionary<string, SPPersistedObject> children = new Dictionary<string, SPPersistedObject>();

        protected SPPersistedObject()
        {
        }

        protected SPPersistedObject(string name, SPPersistedObject parent, Guid id)
        {
            Name = name;
            Parent = parent;
            Id = id;
        }

        public string Name { get; set; }
        public Guid Id { get; protected set; }
        public SPPersistedObject Parent { get; private set; }

        /// <summary>
        /// Update here only files the object under its Name among the parent's in-memory children,
        /// replacing any child of that name, and throws when Parent is null, as for the farm;
        /// SharePoint's Update writes the object to the configuration database.
        /// </summary>
        public virtual void Update()
        {
            Parent.children[Name] = this;
        }

        public T GetChild<T>(string name) where T : SPPersistedObject
        {
            SPPersistedObject child;
            children.TryGetValue(name, out child);
            return child as T;
        }

        internal IEnumerable<SPPersistedObject> Children
        {
            get { return children.Values; }
        }
    }

    public class SPFarm : SPPersistedObject
    {
        private static readonly SPFarm local = new SPFarm();

        private SPFarm() : base("Farm", null, Guid.NewGuid())
        {
        }

        public static SPFarm Local
        {
            get { return local; }
        }

        public SPServiceCollection Services
        {
            get { return new SPServiceCollection(this); }
        }
    }

    public class SPService : SPPersistedObject
    {
        protected SPService()
        {
        }

        protected SPService(string name, SPFarm farm) : base(name, farm, Guid.NewGuid())
        {
        }
    }

    public class SPServiceCollection
    {
        private readonly SPFarm farm;

        internal SPServiceCollection(SPFarm farm)
        {
            this.farm = farm;
        }

        public T GetValue<T>(string name) where T : SPService
        {
            return farm.GetChild<T>(name);
        }
    }

    public class SPServer
    {
    }

    public class SPWebApplication : SPPersistedObject
    {
        /// <summary>
        /// A web application of the local farm answering at the given address, such as
        /// "http://127.0.0.1:8080".
        /// </summary>
        public SPWebApplication(string url) : base(url, SPFarm.Local, Guid.NewGuid())
        {
            Url = url.TrimEnd('/');
            Sites = new SPSiteCollection(this);
        }

        internal string Url { get; private set; }

        public SPSiteCollection Sites { get; private set; }
    }

    public enum SPJobLockType
    {
        None,
        ContentDatabase,
        Job
    }

    public class SPJobDefinition : SPPersistedObject
    {
        public SPJobDefinition()
        {
        }

        /// <summary>
        /// server and lockType are ignored here; SharePoint's SPJobDefinition keeps them as its
        /// Server and LockType.
        /// </summary>
        public SPJobDefinition(string name, SPWebApplication webApplication, SPServer server, SPJobLockType lockType)
            : base(name, webApplication, Guid.NewGuid())
        {
            WebApplication = webApplication;
        }

        public string Title { get; set; }
        public SPWebApplication WebApplication { get; private set; }

        public virtual void Execute(Guid targetInstanceId)
        {
        }
    }
}
