/*
 * Carries a user id with an optional organization unit, plus display strings for both that neither
 * constructor sets.
 */
using System;

namespace Jalrinix.WorkOrder.Users
{
    public class WithUserId
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public Guid? OrganizationUnitId { get; set; }
        public string OrganizationUnitDisplay { get; set; }
        public WithUserId()
        {

        }
        public WithUserId(Guid userId, Guid? organizationUnitId = null)
        {
            UserId = userId;
            OrganizationUnitId = organizationUnitId;
        }
    }
}
