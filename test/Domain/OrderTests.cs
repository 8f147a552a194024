using Jalrinix.WorkOrder.Orders;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Domain
{
    public class OrderTests
    {
        /// <summary>
        /// xUnit makes a new class instance per test, so no test sees another test's order.
        /// </summary>
        private readonly Order _order = new Order(Guid.NewGuid(), null, "pump");

        [Fact]
        public void Articles_todos_and_completed_todos_are_kept_once_with_their_first_values()
        {
            var article = Guid.NewGuid();
            var todo = Guid.NewGuid();

            // Trace: "manual" is kept over "other" for the same id, "guide" is added, and an
            // unknown removal does nothing; removing the first article then leaves only "guide".
            _order.AddArticle(article, "manual").AddArticle(article, "other").AddArticle(Guid.NewGuid(), "guide").RemoveArticle(Guid.NewGuid());
            _order.RemoveArticle(article);
            _order.AddTodo(todo, "call").AddTodo(todo, "visit").UpdateTodoState(todo, "处理中");
            // The second call has the same id and no record id, so it is ignored and the first
            // record id remains.
            _order.AddCompleteTodo(todo, "call", Guid.NewGuid()).AddCompleteTodo(todo, "visit");

            Assert.Equal("guide", Assert.Single(_order.Articles).ArticleTitle);
            var added = Assert.Single(_order.Todos);
            Assert.Equal(("call", "处理中"), (added.Title, added.State));
            var completed = Assert.Single(_order.CompleteTodos);
            Assert.Equal("call", completed.Title);
            Assert.NotNull(completed.OrderProcessRecordId);
        }

        [Fact]
        public void Extra_form_completes_when_submitted_and_audited_or_needing_no_audit()
        {
            // Each case gets a fresh order and sets the flags directly; before is the value held
            // going in, which shows when SetCompleted keeps it.
            bool Completed(bool needAudit, bool necessary, bool submitted, bool audited, bool before)
            {
                var form = new Order(Guid.NewGuid(), null).AddExtraForm(Guid.NewGuid(), "check", needAudit, necessary).ExtraForms.Single();
                form.Submitted = submitted;
                form.Audited = audited;
                form.Completed = before;
                return form.SetCompleted().Completed;
            }

            // A necessary form not yet submitted is reset to false. Submitted and audited, or
            // submitted and needing no audit, it completes. Submitted but awaiting audit, it stays
            // false. An optional unsubmitted form keeps its earlier true.
            Assert.False(Completed(needAudit: true, necessary: true, submitted: false, audited: false, before: true));
            Assert.True(Completed(needAudit: true, necessary: true, submitted: true, audited: true, before: false));
            Assert.True(Completed(needAudit: false, necessary: false, submitted: true, audited: false, before: false));
            Assert.False(Completed(needAudit: true, necessary: false, submitted: true, audited: false, before: false));
            Assert.True(Completed(needAudit: true, necessary: false, submitted: false, audited: false, before: true));
        }

        [Fact]
        public void Extra_forms_are_kept_once_by_instance()
        {
            var instance = Guid.NewGuid();

            // The repeated instance id is ignored, so "check" and NeedAudit true stay; the third
            // id is new, giving two forms.
            _order.AddExtraForm(instance, "check", needAudit: true).AddExtraForm(instance, "other").AddExtraForm(Guid.NewGuid(), "survey");
            _order.RemoveExtraForm(Guid.NewGuid());

            var form = _order.ExtraForms.First();
            Assert.Equal((2, "check", true), (_order.ExtraForms.Count, form.Name, form.NeedAudit));
            Assert.Single(_order.RemoveExtraForm(instance).ExtraForms);
        }

        [Fact]
        public void Fault_rpn_rounds_up_the_averages_and_takes_the_vouchers_of_the_latest_rating()
        {
            Assert.Null(_order.GetFaultRpn());
            var first = Guid.NewGuid();
            var second = Guid.NewGuid();

            // Trace: probability (3 + 4) / 2 = 3.5 rounds up to 4, severity (5 + 6) / 2 = 5.5
            // rounds up to 6, and detection stays 2. The vouchers expected are p3, s3 and d3 from
            // the edited first entry, not those of the earlier-dated second.
            _order.AddOrEditFaultInfo(first, Guid.NewGuid(), Guid.NewGuid(), "wear", probability: 1, severity: 5, detection: 2,
                probabilityVoucher: "p1", severityVoucher: "s1", detectionVoucher: "d1", creationTime: new DateTime(2026, 1, 2));
            _order.AddOrEditFaultInfo(second, Guid.NewGuid(), Guid.NewGuid(), "dust", probability: 4, severity: 6, detection: 2,
                probabilityVoucher: "p2", severityVoucher: "s2", detectionVoucher: "d2", creationTime: new DateTime(2026, 1, 1));
            // Reusing the first id edits that entry in place, so two entries remain.
            _order.AddOrEditFaultInfo(first, Guid.NewGuid(), Guid.NewGuid(), "wear", probability: 3, severity: 5, detection: 2,
                probabilityVoucher: "p3", severityVoucher: "s3", detectionVoucher: "d3");

            var rpn = _order.GetFaultRpn();
            Assert.Equal(2, _order.OrderFaultInfos.Count);
            Assert.Equal((4, 6, 2), (rpn.Probability, rpn.Severity, rpn.Detection));
            Assert.Equal(("p3", "s3", "d3"), (rpn.ProbabilityVoucher, rpn.SeverityVoucher, rpn.DetectionVoucher));
        }

        [Fact]
        public void Duty_users_copies_and_attachments_ignore_pairs_and_tokens_they_do_not_hold()
        {
            var user = Guid.NewGuid();

            // The repeated add is ignored, and cancelling with an id the order doesn't pair with
            // this user leaves the duty user undeleted.
            _order.AddDutyUser(user);
            _order.AddDutyUser(user);
            _order.CancelDutyUser(user, Guid.NewGuid());
            _order.CopyToUser(user);
            _order.UnCopyToUser(user, Guid.NewGuid());
            // The first t1 attachment keeps its values; the second t1 add and removing the unknown
            // t2 change nothing.
            _order.AddAttachment("t1", "a.png", "image", 10);
            _order.AddAttachment("t1", "b.png");
            _order.RemoveAttachment("t2");

            Assert.False(Assert.Single(_order.DutyUsers).IsDeleted);
            Assert.Single(_order.CopyToUsers);
            var attachment = Assert.Single(_order.Attachments);
            Assert.Equal(("a.png", "image", 10), (attachment.FileName, attachment.FileType, attachment.FileSize));
            Assert.Throws<ArgumentException>(() => _order.AddAttachment(" "));
        }

        [Fact]
        public void Pause_plan_and_start_flip_only_the_flag_and_a_null_source_or_channel_changes_nothing()
        {
            var source = Guid.NewGuid();
            var channel = Guid.NewGuid();
            var plan = new DateTime(2026, 4, 1);

            // Stop clears only Started: the plan time and its reason are stored, and Status stays
            // INIT.
            _order.Stop().SetPlanStartTime(plan, "waiting for parts");
            Assert.Equal((false, plan, "waiting for parts", OrderStatus.INIT), (_order.Started, _order.PlanStartTime.Value, _order.PlanStartTimeReason, _order.Status));
            Assert.True(_order.Start().Started);
            _order.SetSource(source, "web");
            // A null source is ignored whole, name included, so "web" survives; a null channel
            // likewise keeps the earlier one.
            _order.SetSource(null, "phone");
            _order.SetChatChannelId(channel);
            _order.SetChatChannelId(null);

            Assert.Equal((source, "web", channel), (_order.Source.Value, _order.SourceName, _order.ChatChannelId.Value));
        }
    }
}
