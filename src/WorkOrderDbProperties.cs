/*
 * Names the module's connection string; the table prefix and schema are settable, and the schema
 * defaults to null.
 */
namespace Jalrinix.WorkOrder
{
    public static class WorkOrderDbProperties
    {
        public const string ConnectionStringName = "WorkOrder";

        public static string DbTablePrefix { get; set; } = "wo";

        public static string DbSchema { get; set; } = null;
    }
}
