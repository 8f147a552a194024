/*
 * Unit tests on the processing entities, without a container. The process extra form follows the
 * order's completion rule, and record tags are unique by exact text. Handovers and pauses set
 * their flags and end time, a null start time is ignored, and the tag specification is compiled
 * and run over records in memory.
 */
using Jalrinix.WorkOrder.Processing;
using Xunit;

namespace Jalrinix.WorkOrder.Tests.Domain
{
    public class ProcessingTests
    {
        /// <summary>
        /// Builds an unsaved record and adds the tags in the given order.
        /// </summary>
        private static OrderProcessRecord Record(params string[] tags)
        {
            var record = new OrderProcessRecord(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            foreach (var tag in tags)
            {
                record.AddTag(tag);
            }
            return record;
        }

        [Fact]
        public void Process_extra_form_completes_when_submitted_and_audited_or_needing_no_audit()
        {
            var process = new OrderProcess(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            var instance = Guid.NewGuid();
            bool Completed(bool needAudit, bool necessary, bool submitted, bool audited, bool before)
            {
                var form = new OrderProcessExtraForm(process.OrderId, process.Id, Guid.NewGuid(), "check", needAudit, necessary)
                {
                    Submitted = submitted, Audited = audited, Completed = before
                };
                return form.SetCompleted().Completed;
            }

            // These are the same five cases, with the same expected results, as the order's
            // extra-form test.
            Assert.False(Completed(needAudit: true, necessary: true, submitted: false, audited: false, before: true));
            Assert.True(Completed(needAudit: true, necessary: true, submitted: true, audited: true, before: false));
            Assert.True(Completed(needAudit: false, necessary: false, submitted: true, audited: false, before: false));
            Assert.False(Completed(needAudit: true, necessary: false, submitted: true, audited: false, before: false));
            Assert.True(Completed(needAudit: true, necessary: false, submitted: false, audited: false, before: true));
            // A repeated instance id is ignored, keeping "check" with NeedAudit true; the first
            // form carries the process's id as ProcessId.
            process.AddExtraForm(instance, "check", needAudit: true).AddExtraForm(instance, "other").AddExtraForm(Guid.NewGuid(), "survey");
            Assert.Equal(("check", true, process.Id), (process.ExtraForms.First().Name, process.ExtraForms.First().NeedAudit, process.ExtraForms.First().ProcessId));
            Assert.Single(process.RemoveExtraForm(instance).ExtraForms);
        }

        [Fact]
        public void Record_tags_handovers_pauses_and_start_time_keep_their_rules()
        {
            // Trace: "leak", the ignored repeat and "Leak" give two tags, because the match is
            // case-sensitive. Removing "leak" leaves "Leak", which points back to the record
            // through ProcessRecordId.
            var record = Record("leak", "leak", "Leak").RemoveTag("leak");
            Assert.Equal("Leak", Assert.Single(record.Tags).Tag);
            Assert.Equal(record.Id, record.Tags.Single().ProcessRecordId);

            // A new handover starts neither ended nor viewed.
            var handover = new OrderTransformation(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            Assert.False(handover.Ended || handover.Viewed);
            handover.End();
            handover.View();
            Assert.True(handover.Ended && handover.Viewed);

            var pause = new OrderPauseRecord(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), new DateTime(2026, 1, 1));
            pause.SetEndTime(new DateTime(2026, 1, 2));
            Assert.Equal(new DateTime(2026, 1, 2), pause.EndTime);

            var process = new OrderProcess(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            process.SetStartTime(new DateTime(2026, 1, 3));
            // A null start time keeps the one already set.
            process.SetStartTime(null);
            Assert.Equal(new DateTime(2026, 1, 3), process.StartTime);
            // SetProcessor with no argument leaves CurrentProcessor null.
            Assert.Null(process.SetProcessor().CurrentProcessor);
        }

        [Fact]
        public void Tag_specification_matches_any_tag_and_all_records_without_tags()
        {
            var records = new[] { Record("leak"), Record("noise", "urgent"), Record() };
            Guid[] Matching(List<string> tags)
            {
                var match = new ProcessRecordTagFilterSpecification(tags).ToExpression().Compile();
                return records.Where(match).Select(x => x.Id).ToArray();
            }

            // A record matches if any of its tags is in the list: leak hits the first record and
            // urgent the second; the untagged record never matches a non-empty list.
            Assert.Equal(new[] { records[0].Id, records[1].Id }, Matching(new List<string> { "leak", "urgent" }));
            Assert.Equal(new[] { records[1].Id }, Matching(new List<string> { "noise" }));
            Assert.Empty(Matching(new List<string> { "dust" }));
            // A null or empty list turns the filter off, matching every record.
            Assert.Equal(records.Select(x => x.Id), Matching(null));
            Assert.Equal(records.Select(x => x.Id), Matching(new List<string>()));
        }
    }
}
