/*
 * Links an order to a knowledge-base article and keeps a copy of the article's title, with
 * creation audit fields inherited. GetKeys identifies each link by the order and article pair.
 */
using System;
using Volo.Abp.Domain.Entities.Auditing;

namespace Jalrinix.WorkOrder.Orders
{
    /// <summary>
    /// 工单附带的知识库
    /// </summary>
    public class OrderKnowledgeAttachment: CreationAuditedEntity
    {
        /// <summary>
        /// 工单外键
        /// </summary>
        public virtual Guid OrderId { get; set; }
        /// <summary>
        /// 知识库文章外键
        /// </summary>
        public virtual Guid ArticleId { get; set; }
        /// <summary>
        /// 知识库文章标题
        /// </summary>
        public virtual string ArticleTitle { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so every instance starts with both ids and a
        /// title.
        /// </summary>
        public OrderKnowledgeAttachment(Guid orderId, Guid articleId,string articleTitle)
        {
            OrderId = orderId;
            ArticleId = articleId;
            ArticleTitle = articleTitle;
        }

        public override object[] GetKeys()
        {
            return new object[] { OrderId, ArticleId };
        }
    }
}
