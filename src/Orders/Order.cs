using Jalrinix.WorkOrder.Categories;
using Jalrinix.WorkOrder.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using Volo.Abp;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using Jalrinix.AbpExtensions.Enums;

namespace Jalrinix.WorkOrder.Orders
{
    public class Order : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        /// <summary>
        /// Sort expression that puts the newest-created orders first and uses the last modification
        /// time to break ties between equal creation times.
        /// </summary>
        public const string DefaultSorting = "CreationTime desc,LastModificationTime desc";

        public virtual Guid? TenantId { get; private set; }

        /// <summary>
        /// Parameterless constructor for the ORM. It applies the same defaults as the public
        /// constructor (status INIT, started, inner contact type) and creates every child
        /// collection, so the Add methods never meet a null collection.
        /// </summary>
        protected Order()
        {
            Status = OrderStatus.INIT;
            Started = true;
            ContactType = ContactType.Inner;
            CopyToUsers = new List<OrderCopyToUser>();
            DutyUsers = new List<OrderDutyUser>();
            Attachments = new List<OrderAttachment>();
            Tags = new List<OrderTag>();
            ExtraForms = new List<OrderExtraForm>();
            OrderFaultInfos = new List<OrderFaultInfo>();
            Articles = new List<OrderKnowledgeAttachment>();
            AuditRecords = new List<OrderAuditRecord>();
            Todos = new List<OrderTodo>();
            CompleteTodos = new List<OrderCompleteTodo>();
        }
        /// <summary>
        /// Creates a new order in the INIT state, already started, with empty child collections.
        /// CategoryId may be null and TimeLimit defaults to zero.
        /// </summary>
        public Order(
            Guid id,
            Guid? categoryId,
            string title = null,
            string contacts = null,
            string contactNumber = null,
            string description = null,
            bool preferential = false,
            string severityLevel = null,
            int timeLimit = 0,
            Guid? tenantId = null)
                : base(id)
        {
            Title = title;
            Contacts = contacts;
            ContactNumber = contactNumber;
            TenantId = tenantId;
            Description = description;
            Preferential = preferential;
            SeverityLevel = severityLevel;
            TimeLimit = timeLimit;
            CategoryId = categoryId;
            ContactType = ContactType.Inner;
            Status = OrderStatus.INIT;
            Started = true;
            CopyToUsers = new List<OrderCopyToUser>();
            DutyUsers = new List<OrderDutyUser>();
            Attachments = new List<OrderAttachment>();
            Tags = new List<OrderTag>();
            ExtraForms = new List<OrderExtraForm>();
            OrderFaultInfos = new List<OrderFaultInfo>();
            Articles = new List<OrderKnowledgeAttachment>();
            AuditRecords = new List<OrderAuditRecord>();
            Todos = new List<OrderTodo>();
            CompleteTodos = new List<OrderCompleteTodo>();
        }

        /// <summary>
        /// Starts as null and changes only through SetCode. SetStatus copies whatever value it
        /// holds at that moment into its event.
        /// </summary>
        public string Code { get; private set; }
        public virtual string Title { get; private set; }
        public virtual string Contacts { get; private set; }
        public virtual string ContactNumber { get; private set; }
        public virtual ContactType ContactType { get; protected set; }
        public virtual void SetContactType(ContactType contactType)
        {
            ContactType = contactType;
        }
        public virtual string Description { get; private set; }
        public virtual Guid? CategoryId { get; private set; }
        public virtual Order SetCategoryId(Guid categoryId)
        {
            CategoryId = categoryId;
            return this;
        }
        /// <summary>
        /// Navigation property with a public setter. SetCategoryId changes only CategoryId and does
        /// not touch this property.
        /// </summary>
        public virtual Category Category { get; set; }
        public virtual bool Preferential { get; private set; }
        public virtual string SeverityLevel { get; private set; }
        public virtual int TimeLimit { get; private set; }
        public virtual OrderStatus Status { get; private set; }
        public virtual Guid? DutyOrganizationUnitId { get; private set; }
        public virtual Order SetDutyOrganizationUnit(Guid organizationUnitId)
        {
            DutyOrganizationUnitId = organizationUnitId;
            return this;
        }
        /// <summary>
        /// DutyUsers and CopyToUsers have public setters, so assigning a new collection bypasses
        /// the duplicate checks in AddDutyUser and CopyToUser.
        /// </summary>
        public virtual ICollection<OrderDutyUser> DutyUsers { get; set; }
        public virtual ICollection<OrderCopyToUser> CopyToUsers { get; set; }
        public virtual ICollection<OrderAttachment> Attachments { get; set; }
        public virtual ICollection<OrderKnowledgeAttachment> Articles { get; private set; }
        public virtual ICollection<OrderAuditRecord> AuditRecords { get; private set; }
        /// <summary>
        /// Adds a knowledge article link at most once per article id. A repeated id keeps the first
        /// title. RemoveArticle removes every link with the id and does nothing if none match.
        /// </summary>
        public virtual Order AddArticle(Guid articleId, string articleTitle)
        {
            if (!Articles.Any(x => x.ArticleId == articleId))
            {
                Articles.Add(new OrderKnowledgeAttachment(Id, articleId, articleTitle));
            }
            return this;
        }
        public virtual Order RemoveArticle(Guid articleId)
        {
            Articles.RemoveAll(x => x.ArticleId == articleId);
            return this;
        }
        public virtual ICollection<OrderTag> Tags { get; set; }
        public virtual Guid? DynamicFormId { get; protected set; }
        public virtual Guid? DynamicFormInstanceId { get; protected set; }
        public virtual Guid? ChatChannelId { get; private set; }
        public virtual Guid? Source { get; private set; }
        public virtual string SourceName { get; private set; }
        public virtual Guid? DeviceId { get; set; }
        public virtual string DeviceName { get; set; }
        public virtual DateTime? FaultTime { get; set; }
        /// <summary>
        /// Sets the three device fields together. Leaving out faultTime resets any earlier fault
        /// time to null.
        /// </summary>
        public void SetDevice(Guid deviceId, string deviceName, DateTime? faultTime = null)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
            FaultTime = faultTime;
        }
        /// <summary>
        /// A null id is ignored rather than clearing the channel, so once set, the channel id can
        /// be replaced but not removed.
        /// </summary>
        public virtual void SetChatChannelId(Guid? id)
        {
            if (id.HasValue)
            {
                ChatChannelId = id;
            }
        }
        public virtual Order SetFormInstance(Guid dynamicFormId, Guid dynamicFormInstanceId)
        {
            DynamicFormId = dynamicFormId;
            DynamicFormInstanceId = dynamicFormInstanceId;

            return this;
        }
        /// <summary>
        /// Updates Status and queues a distributed event that snapshots the code, title, id, source
        /// and new status. The event is built from the values at call time, so a later SetCode or
        /// SetTitle does not show in it. It is queued even when the new status equals the current
        /// one.
        /// </summary>
        public virtual Order SetStatus(OrderStatus status)
        {
            Status = status;
            AddDistributedEvent(new OrderStatusChangedEventData
            {
                Data = new OrderStatusChangedEto
                {
                    OrderCode = Code,
                    OrderTitle = Title,
                    OrderId = Id,
                    Status = status,
                    Source = Source,
                    SourceName = SourceName
                }
            });
            return this;
        }
        public virtual Order SetCode(string code)
        {
            Code = code;

            return this;
        }
        public virtual Order SetPreferential(bool preferential)
        {
            Preferential = preferential;

            return this;
        }

        public virtual Order SetSeverityLevel(string severityLevel)
        {
            SeverityLevel = severityLevel;

            return this;
        }
        public virtual Order SetTimeLimit(int timeLimit)
        {
            TimeLimit = timeLimit;

            return this;
        }
        public virtual Order SetDescription(string description)
        {
            Description = description;

            return this;
        }
        public virtual Order SetTitle(string title)
        {
            Title = title;

            return this;
        }
        public virtual Order SetContacts(string contacts)
        {
            Contacts = contacts;

            return this;
        }
        public virtual Order SetContactNumber(string contactNumber)
        {
            ContactNumber = contactNumber;

            return this;
        }

        /// <summary>
        /// Adds a copy-to entry unless one already exists for the same user and organization unit.
        /// A null unit is compared as its own value, so (user, null) and (user, unit) are separate
        /// entries. The new row takes the order's TenantId.
        /// </summary>
        public virtual void CopyToUser(Guid userId, Guid? organizationUnitId = null)
        {
            if (!CopyToUsers.Any(x => x.UserId == userId && x.OrganizationUnitId == organizationUnitId))
            {
                CopyToUsers.Add(new OrderCopyToUser(Id, userId, organizationUnitId, TenantId));
            }
        }

        /// <summary>
        /// Removes every entry matching both the user and the unit. When nothing matches, the
        /// collection is left unchanged.
        /// </summary>
        public virtual void UnCopyToUser(Guid userId, Guid? organizationUnitId = null)
        {
            if (CopyToUsers.Any(x => x.UserId == userId && x.OrganizationUnitId == organizationUnitId))
            {
                CopyToUsers.RemoveAll(x => x.UserId == userId && x.OrganizationUnitId == organizationUnitId);
            }
        }

        /// <summary>
        /// Duty users are cancelled by a flag rather than removed. If a row for this user and unit
        /// exists but is flagged deleted, it is reactivated instead of a second row being added. An
        /// existing active row is left as it is.
        /// </summary>
        public virtual void AddDutyUser(Guid userId, Guid? organizationUnitId = null)
        {
            OrderDutyUser entity = DutyUsers.FirstOrDefault(x => x.UserId == userId && x.OrganizationUnitId == organizationUnitId);
            if (entity == null)
            {
                DutyUsers.Add(new OrderDutyUser(Id, userId, organizationUnitId, TenantId));
            }
            else if (entity.IsDeleted)
            {
                entity.Delete(false);
            }
        }

        /// <summary>
        /// Flags the matching row as deleted but keeps it in DutyUsers, so readers must filter on
        /// IsDeleted to get the current duty users. When nothing matches, the call does nothing.
        /// </summary>
        public virtual void CancelDutyUser(Guid userId, Guid? organizationUnitId = null)
        {
            if (DutyUsers.Any(x => x.UserId == userId && x.OrganizationUnitId == organizationUnitId))
            {
                DutyUsers.FirstOrDefault(x => x.UserId == userId && x.OrganizationUnitId == organizationUnitId).Delete(true);
            }
        }

        /// <summary>
        /// The file token must not be blank and identifies the attachment. A second call with the
        /// same token is ignored, even if the name, type or size differ.
        /// </summary>
        public virtual void AddAttachment(string fileToken, string fileName=null, string fileType=null, int fileSize=0)
        {
            Check.NotNullOrWhiteSpace(fileToken, nameof(fileToken));
            if (!Attachments.Any(x => x.FileToken == fileToken))
            {
                Attachments.Add(new OrderAttachment(Id, fileToken, fileName, fileType, fileSize, TenantId));
            }
        }

        /// <summary>
        /// Throws for a blank token. Otherwise it removes every attachment with that token and does
        /// nothing if none match.
        /// </summary>
        public virtual void RemoveAttachment(string fileToken)
        {
            Check.NotNullOrWhiteSpace(fileToken, nameof(fileToken));

            Attachments.RemoveAll(x => x.FileToken == fileToken);
        }
        /// <summary>
        /// Adds a tag link only if the tag id is not already present. RemoveTag below removes all
        /// links with that id.
        /// </summary>
        public virtual void SetTag(Guid tagId)
        {
            if (!this.Tags.Any(t => t.TagId == tagId)) { this.Tags.Add(new OrderTag(this.Id, tagId)); }
        }

        public virtual void RemoveTag(Guid tagId)
        {
            this.Tags.RemoveAll(t => t.TagId == tagId);
        }

        /// <summary>
        /// A null source id leaves both Source and SourceName unchanged, so the name cannot be set
        /// on its own.
        /// </summary>
        public virtual void SetSource(Guid? SourceId, string name)
        {
            if (SourceId.HasValue)
            {
                Source = SourceId;
                SourceName = name;
            }
        }

        public virtual DateTime? PlanStartTime { get; private set; }
        /// <summary>
        /// Records when a stopped order should restart and why. OrderBackgroundWorker compares this
        /// time with the clock every hour and calls Start once it has passed. This method does not
        /// stop the order itself.
        /// </summary>
        public virtual Order SetPlanStartTime(DateTime dateTime, string reason)
        {
            PlanStartTime = dateTime;
            PlanStartTimeReason = reason;

            return this;
        }
        public virtual string PlanStartTimeReason { get; private set; }

        public virtual ICollection<OrderExtraForm> ExtraForms { get; private set; }

        /// <summary>
        /// Adds a form at most once per form instance id. The needAudit and necessary flags feed
        /// OrderExtraForm.SetCompleted.
        /// </summary>
        public virtual Order AddExtraForm(Guid formInstanceId, string name, bool needAudit = false, bool necessary = false)
        {
            if (!ExtraForms.Any(x => x.FormInstanceId == formInstanceId))
            {
                ExtraForms.Add(new OrderExtraForm(Id, formInstanceId, name, needAudit, necessary));
            }

            return this;
        }

        public virtual Order RemoveExtraForm(Guid formInstanceId)
        {
            ExtraForms.RemoveAll(x => x.FormInstanceId == formInstanceId);
            return this;
        }

        public virtual ICollection<OrderTodo> Todos { get; private set; }

        public virtual Order AddTodo(Guid todoItemId, string title)
        {
            if (!Todos.Any(x => x.TodoItemId == todoItemId))
            {
                Todos.Add(new OrderTodo(Id, todoItemId, title));
            }
            return this;
        }

        public virtual Order UpdateTodoState(Guid todoItemId, string state)
        {
            Todos.FirstOrDefault(x => x.TodoItemId == todoItemId)?.SetState(state);
            return this;
        }

        public virtual ICollection<OrderFaultInfo> OrderFaultInfos { get; private set; }

        /// <summary>
        /// Combines every user's fault scores into one value by averaging probability, severity and
        /// detection separately and rounding each up. For example, severities 2, 2 and 3 average
        /// 2.33 and become 3. Returns null when there are no fault entries. The vouchers are not
        /// combined but taken from the entry with the latest CreationTime.
        /// </summary>
        public virtual FaultRpn GetFaultRpn()
        {
            if (!OrderFaultInfos.Any())
            {
                return null;
            }
            var result = new FaultRpn
            {
                Probability = (int)Math.Ceiling(OrderFaultInfos.Select(x => x.Probability).ToList().Average()),
                Severity = (int)Math.Ceiling(OrderFaultInfos.Select(x => x.Severity).ToList().Average()),
                Detection = (int)Math.Ceiling(OrderFaultInfos.Select(x => x.Detection).ToList().Average()),
            };

            // An edited entry keeps its original place in this ordering, because
            // AddOrEditFaultInfo does not pass creationTime to Update.
            var last = OrderFaultInfos.OrderBy(x => x.CreationTime).LastOrDefault();
            if (last != null)
            {
                result.SeverityVoucher = last.SeverityVoucher;
                result.DetectionVoucher = last.DetectionVoucher;
                result.ProbabilityVoucher = last.ProbabilityVoucher;
            }

            return result;
        }

        /// <summary>
        /// Keeps one fault entry per user: an existing entry for userId is updated in place, and
        /// otherwise a new one is added with the optional creationTime. Scores default to zero, and
        /// zeros are counted in the averages of GetFaultRpn.
        /// </summary>
        public virtual Order AddOrEditFaultInfo(Guid userId,
                                        Guid deviceId,
                                        Guid faultDocumentId,
                                        string faultReason,
                                        DateTime? faultTime = null,
                                        int probability = 0,
                                        string probabilityVoucher = null,
                                        int severity = 0,
                                        string severityVoucher = null,
                                        int detection = 0,
                                        string detectionVoucher = null,
                                        DateTime? creationTime = null)
        {
            if (OrderFaultInfos.Any(x => x.UserId == userId))
            {
                OrderFaultInfos.FirstOrDefault(x => x.UserId == userId).Update(
                    Id, userId, deviceId, faultDocumentId, faultReason, faultTime, probability, probabilityVoucher, severity, severityVoucher, detection, detectionVoucher
                    );
            }
            else
            {
                OrderFaultInfos.Add(new OrderFaultInfo(
                     Id, userId, deviceId, faultDocumentId, faultReason, faultTime, probability, probabilityVoucher, severity, severityVoucher, detection, detectionVoucher, creationTime
                     ));
            }

            return this;
        }

        public virtual OrderBusinessTypes BusinessType { get; private set; }
        public virtual string BusinessKey { get; private set; }
        /// <summary>
        /// The key defaults to an empty string, so calling with only a type overwrites any earlier
        /// key.
        /// </summary>
        public virtual Order SetBusiness(OrderBusinessTypes type, string key = "")
        {
            BusinessType = type;
            BusinessKey = key;
            return this;
        }

        public virtual ICollection<OrderCompleteTodo> CompleteTodos { get; private set; }

        public virtual Order AddCompleteTodo(Guid todoItemId, string title, Guid? orderProcessRecordId = null)
        {
            if (!CompleteTodos.Any(x => x.TodoItemId == todoItemId))
            {
                CompleteTodos.Add(new OrderCompleteTodo(Id, todoItemId, title, orderProcessRecordId));
            }
            return this;
        }

        /// <summary>
        /// True from construction. Stop and Start only flip this flag and touch neither Status nor
        /// PlanStartTime.
        /// </summary>
        public virtual bool Started { get; private set; }

        public virtual Order Stop()
        {
            Started = false;

            return this;
        }

        public virtual Order Start()
        {
            Started = true;

            return this;
        }

        /// <summary>
        /// WorkflowInstanceId and OrganizationUnitId have public setters and are set by no method
        /// in this class.
        /// </summary>
        public Guid? WorkflowInstanceId { get; set; }

        public Guid? OrganizationUnitId { get; set; }
    }
}
