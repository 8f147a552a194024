/*
 * Declares the domain service that creates, updates and deletes orders and edits their copy-to
 * users, duty users, attachments and tags.
 */
using System;
using System.Collections.Generic;
using Volo.Abp.Domain.Services;
using System.Threading.Tasks;
using Jalrinix.WorkOrder.Users;

namespace Jalrinix.WorkOrder.Orders
{
    public interface IOrderManager : IDomainService
    {
        Task<Order> CreateAsync(Order order);

        Task UpdateAsync(Order order);

        Task DeleteAsync(Guid id);

        Task CopyToUsers(Order order, IList<WithUserId> users);

        Task AddDutyUsers(Order order, IList<WithUserId> users);

        Task CancelDutyUser(Order order, Guid userId, Guid? organizationUnitId = null);

        Task AddAttachments(Order order, IList<string> fileTokens);

        /// <summary>
        /// Unlike the other members, RemoveAttachment is synchronous and returns nothing to await.
        /// </summary>
        void RemoveAttachment(Order order, string fileToken);

        Task SetTagsAsync(Order order, IList<string> tags);

        Task RemoveTagAsync(Order order, string tag);
    }
}
