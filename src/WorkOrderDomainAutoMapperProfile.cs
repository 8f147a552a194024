/*
 * Maps Order to OrderChangedEto, leaving CurrentHandlers unset by the mapper.
 */
using AutoMapper;

using Jalrinix.WorkOrder.Orders;

namespace Jalrinix.WorkOrder
{
    public class WorkOrderDomainAutoMapperProfile : Profile
    {
        public WorkOrderDomainAutoMapperProfile()
        {
            CreateMap<Order, OrderChangedEto>().ForMember(x => x.CurrentHandlers,
                x => x.Ignore()
                );
        }
    }
}
