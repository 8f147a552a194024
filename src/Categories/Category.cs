/*
 * Models a tenant-scoped category aggregate with a code, text, optional parent and links to forms.
 * Every setter returns the same instance so calls chain, as in SetText(t).SetEnabled(). AddForm
 * keeps at most one link per form id, which lets SetDefaultForm leave at most one default.
 */
using System;
using System.Collections.ObjectModel;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System.Linq;
using Jalrinix.DynamicForm.Forms;

namespace Jalrinix.WorkOrder.Categories
{
    public class Category : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        /// <summary>
        /// Set only by the public constructor; in ABP a null value marks a host-owned rather than
        /// tenant-owned record.
        /// </summary>
        public virtual Guid? TenantId { get; private set; }

        /// <summary>
        /// 分类代码
        /// </summary>
        public virtual string Code { get; private set; }

        public virtual Category SetCode(string code)
        {
            this.Code = code;
            return this;
        }

        /// <summary>
        /// 分类名称
        /// </summary>
        public virtual string Text { get; private set; }

        /// <summary>
        /// 上级类ID
        /// </summary>
        public virtual Guid? ParentId { get; private set; }

        /// <summary>
        /// 描述
        /// </summary>
        public virtual string Description { get; private set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public virtual bool Enabled { get; protected set; }

        public virtual Collection<CategoryForm> Forms { get; protected set; }

        /// <summary>
        /// Creates Forms so the collection starts non-null even when only this constructor runs.
        /// </summary>
        protected Category()
        {
            this.Forms = new Collection<CategoryForm>();
        }

        /// <summary>
        /// Enabled is not assigned here, so a new category starts disabled until SetEnabled runs.
        /// </summary>
        public Category(Guid id, string code, string text, Guid? parentId = null, string description = "",Guid? tenantId = null) : base(id)
        {
            this.TenantId = tenantId;
            this.Code = code;
            this.Text = text;
            this.ParentId = parentId;
            this.Description = description;
            this.Forms = new Collection<CategoryForm>();
        }

        public virtual Category SetText(string text)
        {
            this.Text = text;
            return this;
        }

        public virtual Category SetDescription(string description)
        {
            this.Description = description;
            return this;
        }

        public virtual Category SetParent(Guid? parentId = null)
        {
            this.ParentId = parentId;
            return this;
        }

        /// <summary>
        /// Adding the same form id twice leaves one link; a new link uses this.Id as its category
        /// id and starts non-default.
        /// </summary>
        public virtual Category AddForm(Guid formId)
        {
            if (!this.Forms.Any(x => x.FormId == formId))
            {
                this.Forms.Add(new CategoryForm(this.Id, formId));
            }
            return this;
        }

        public virtual Category RemoveForm(Guid formId)
        {
            // Removes all links for formId; an unlinked id changes nothing.
            this.Forms.RemoveAll(x => x.FormId == formId);

            return this;
        }

        public virtual Category SetDefaultForm(Guid formId)
        {
            // With links A (default) and B, passing B sets A false and B true; an unlinked id
            // clears them all.
            foreach (var x in this.Forms)
            {
                if (x.FormId == formId)
                {
                    x.SetDefault();
                }
                else
                {
                    x.UnDefault();
                }
            }
            return this;
        }

        public virtual Category SetEnabled(bool enabled = true)
        {
            this.Enabled = enabled;
            return this;
        }
    }
}
