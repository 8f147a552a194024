/*
 * Attachment row of an order, identified by the order id and the file token rather than by its own
 * id, which matches the token check in Order.AddAttachment. It carries creation auditing and the
 * tenant id copied from the order. Name, type and size are stored as given, and size defaults to
 * zero.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Jalrinix.WorkOrder.Orders
{
    public class OrderAttachment : CreationAuditedEntity, IMultiTenant
    {
        public Guid? TenantId { get; set; } = null;

        public Guid OrderId { get; private set; }

        public string FileToken { get; private set; }

        public virtual string FileName { get; private set; }

        /// <summary>
        /// 附件类型
        /// </summary>
        public virtual string FileType { get; private set; }
        /// <summary>
        /// 附件大小
        /// </summary>
        public virtual int FileSize { get; private set; }
        /// <summary>
        /// Parameterless constructor for the ORM.
        /// </summary>
        protected OrderAttachment()
        {

        }
        public OrderAttachment(Guid orderId, string fileToken, string fileName=null, string fileType=null, int fileSize = 0, Guid? tenantId = null)
        {
            OrderId = orderId;
            FileToken = fileToken;
            FileName = fileName;
            FileType = fileType;
            FileSize = fileSize;
            TenantId = tenantId;
        }

        public override object[] GetKeys()
        {
            return new object[] { OrderId, FileToken };
        }
    }
}
