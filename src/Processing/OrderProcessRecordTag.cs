/*
 * Attaches one text tag to a process record, keyed by the pair of record id and text, which
 * matches the uniqueness that AddTag enforces.
 */
using System;

using Volo.Abp.Domain.Entities;

namespace Jalrinix.WorkOrder.Processing
{
    public class OrderProcessRecordTag : Entity
    {
        public virtual Guid ProcessRecordId { get; private set; }
        public virtual string Tag { get; private set; }

        private OrderProcessRecordTag()
        {

        }

        public OrderProcessRecordTag(Guid processRecordId, string tag)
        {
            ProcessRecordId = processRecordId;
            Tag = tag;
        }

        public override object[] GetKeys()
        {
            return new object[] { ProcessRecordId, Tag };
        }
    }
}
