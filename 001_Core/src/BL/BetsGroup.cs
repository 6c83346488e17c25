/*
 * Gathers the coefficients of one bet group in a dictionary keyed by string, created empty by the
 * constructor, which also stamps Created with local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DAL;
using System.Collections.Concurrent;

namespace Core.BL
{
    [Serializable]
    public class BetsGroup
    {
        public BetsGroup(long id, string name, string key, SportEvent.GroupsRow parent = null)
        {
            this.Id = id;
            this.Name = name;
            this.Key = key;
            this.Parent = parent;
            this.Coefficients = new Dictionary<string, BetCoefficient>();
            this.Created = DateTime.Now;
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public long Order { get; set; }
        public string Key { get; set; }
        public SportEvent.GroupsRow Parent { get; set; }
        public Dictionary<string, BetCoefficient> Coefficients { get; set; }
        public DateTime Created { get; set; }
        /// <summary>
        /// Computed on each read: true when no Common coefficient is left undeleted, so an empty
        /// group, or one holding only Fora, Total or Team coefficients, reports itself deleted.
        /// </summary>
        public bool IsDeleted { get { return this.Coefficients.Values.Where(a => a.CoefficientType == BetCoefficient.ValueType.Common
                && !a.IsDeleted).Count() < 1; } }
        
        public long VisualGroupId { get; set; }
    }
}
