/*
 * Reacts to a form's deleting event by detaching that form from each category linked to it,
 * loading the categories through ICategoryRepository and saving each one back.
 */
using System;
using Volo.Abp.DependencyInjection;
using System.Threading.Tasks;
using Volo.Abp.EventBus;
using Volo.Abp.Domain.Repositories;
using Jalrinix.DynamicForm.Forms;
using Volo.Abp.Domain.Entities.Events;


namespace Jalrinix.WorkOrder.Categories
{
    public class FormDeletingLocalEventHandler : ILocalEventHandler<EntityDeletingEventData<Jalrinix.DynamicForm.Forms.Form>>, ITransientDependency
    {
        private readonly ICategoryRepository _categoryRepository;

        public WorkOrderBusinessErrorDescriber ErrorDescriber { get; set; }

        public FormDeletingLocalEventHandler(ICategoryRepository categoryRepository)
        {
            _categoryRepository = categoryRepository;
        }

        /// <summary>
        /// Removes the deleted form from every category that links it.
        /// </summary>
        public async Task HandleEventAsync(EntityDeletingEventData<Form> eventData)
        {
            // RemoveForm only sees links present in category.Forms as loaded by
            // GetListByFormAsync; each category is updated separately, and an empty list does
            // nothing.
            foreach (var category in await _categoryRepository.GetListByFormAsync(eventData.Entity.Id))
            {
                category.RemoveForm(eventData.Entity.Id);
                await _categoryRepository.UpdateAsync(category);
            }
        }
    }
}
