/*
 * Describes one analytics record of nine string fields. Attributes map each property to a field
 * number, a column name, a varchar(64) type and whether it may be null. The class attribute tags
 * the whole record with a name, id and version.
 */
using IXVEVO.Analytics.DataClass;

namespace IXVEVO.PowerManagerClientLibrary.AnalyticsDataClasses
{
    [DataClassInfo(Name = "IXVEVO Power Manager", Id = "10.42", Version = "1.0")]
    class PeakShiftTempDataClasses : BaseDataClass
    {
        /// <summary>
        /// Fields 1 to 4 are marked not nullable, so a record is expected to set all four.
        /// </summary>
        [DataClassFieldInfo("1", Type = "varchar(64)", Name = "eventid", Nullable = false)]
        public string EventId { get; set; }

        [DataClassFieldInfo("2", Type = "varchar(64)", Name = "eventcategory", Nullable = false)]
        public string EventCategory { get; set; }

        [DataClassFieldInfo("3", Type = "varchar(64)", Name = "eventtype", Nullable = false)]
        public string EventType { get; set; }

        [DataClassFieldInfo("4", Type = "varchar(64)", Name = "eventname", Nullable = false)]
        public string EventName { get; set; }

        /// <summary>
        /// Fields 5 to 9 are generic parameters marked nullable and may be left unset.
        /// </summary>
        [DataClassFieldInfo("5", Type = "varchar(64)", Name = "eventpar1", Nullable = true)]
        public string EventPar1 { get; set; }

        [DataClassFieldInfo("6", Type = "varchar(64)", Name = "eventpar2", Nullable = true)]
        public string EventPar2 { get; set; }

        [DataClassFieldInfo("7", Type = "varchar(64)", Name = "eventpar3", Nullable = true)]
        public string EventPar3 { get; set; }

        [DataClassFieldInfo("8", Type = "varchar(64)", Name = "eventpar4", Nullable = true)]
        public string EventPar4 { get; set; }

        [DataClassFieldInfo("9", Type = "varchar(64)", Name = "eventpar5", Nullable = true)]
        public string EventPar5 { get; set; }
    }
}
