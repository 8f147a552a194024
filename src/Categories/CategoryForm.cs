/*
 * Links one category to one form and flags whether that form is the category's default. It has no
 * single id; GetKeys returns the pair (CategoryId, FormId) as its key, and Category.SetDefaultForm
 * toggles IsDefault through SetDefault and UnDefault.
 */
using Volo.Abp.Domain.Entities.Auditing;
using System;
using Jalrinix.DynamicForm.Forms;

namespace Jalrinix.WorkOrder.Categories
{
    public class CategoryForm : CreationAuditedEntity
    {
        /// <summary>
        /// 机构分类
        /// </summary>
        public Guid CategoryId { get; protected set; }

        /// <summary>
        /// 表单基类
        /// </summary>
        public Guid FormId { get; protected set; }

        /// <summary>
        /// 首选表单Key
        /// </summary>
        public Form Form { get; protected set; }

        /// <summary>
        /// 是否默认选定的表单
        /// </summary>
        public bool IsDefault { get; protected set; }

        protected CategoryForm()
        {
        }

        public CategoryForm(Guid categoryId, Guid formId)
        {
            this.CategoryId = categoryId;
            this.FormId = formId;
        }

        /// <summary>
        /// Key order is category id first, then form id.
        /// </summary>
        public override object[] GetKeys()
        {
            return new object[] { this.CategoryId, this.FormId };
        }

        public void SetDefault()
        {
            this.IsDefault = true;
        }

        public void UnDefault()
        {
            this.IsDefault = false;
        }
    }
}
