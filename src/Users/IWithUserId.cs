using System;

namespace Jalrinix.WorkOrder.Users
{
    /// <summary>
    /// An entry that belongs to one user.
    /// </summary>
    public interface IWithUserId
    {
        Guid UserId { get; }
    }
}
