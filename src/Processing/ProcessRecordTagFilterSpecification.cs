/*
 * Builds a query filter over process records that matches records carrying at least one of the
 * given tag texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Volo.Abp.Specifications;

namespace Jalrinix.WorkOrder.Processing
{
    public class ProcessRecordTagFilterSpecification : Specification<OrderProcessRecord>
    {
        protected List<string> Tags { get; set; }
        public ProcessRecordTagFilterSpecification(List<string> tags)
        {
            Tags = tags;
        }

        public override Expression<Func<OrderProcessRecord, bool>> ToExpression()
        {
            Expression<Func<OrderProcessRecord, bool>> queryTag = null;
            if (Tags == null)
            {
                Tags = new List<string>();
            }
            // A null or empty list matches every record; a null list is also replaced on the
            // property by an empty one.
            if (!Tags.Any())
            {
                return o => true;
            }

            foreach (var tag in Tags)
            {
                Expression<Func<OrderProcessRecord, bool>> hasTag = o => o.Tags.Any(t => t.Tag == tag);
                // Clauses are OR-ed together, so tags "a" and "b" give a record that has "a" or
                // has "b". Each lambda keeps its own tag, because foreach declares a fresh
                // variable on each pass.
                queryTag = queryTag == null ? hasTag : queryTag.Or(hasTag);

            }
            return queryTag;
        }
    }
}
