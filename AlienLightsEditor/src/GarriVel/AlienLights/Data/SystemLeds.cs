using System;
using System.Data;

namespace GarriVel.AlienLights.Data
{
    /// <summary>
    /// Typed DataSet of a computer model's LEDs (Model\SystemLeds.xml): the model's default zones,
    /// each with the names ("01", "02", ...) of the LEDs it holds. The LEDs are nested in their zone.
    /// </summary>
    public class SystemLeds : DataSet
    {
        public SystemLeds()
        {
            DataSetName = "SystemLeds";
            // The empty namespace lets the element names match a file written without one.
            Namespace = "";
            Tables.Add(new ZoneDataTable());
            Tables.Add(new ZoneLedDataTable());

            // createConstraints is false, so no unique key is put on Zone.Zone_Id and no foreign
            // key on ZoneLed. Files with repeated zones or LEDs of an unknown zone still load.
            DataRelation relation = new DataRelation("ZoneZoneLed", Zone.Columns["Zone_Id"], ZoneLed.Columns["Zone_Id"], false);
            // Nested makes ReadXml/WriteXml expect each ZoneLed element inside its Zone element
            // rather than at the top level.
            relation.Nested = true;
            Relations.Add(relation);
        }

        #region Tables

        public ZoneDataTable Zone { get { return (ZoneDataTable)Tables["Zone"]; } }
        public ZoneLedDataTable ZoneLed { get { return (ZoneLedDataTable)Tables["ZoneLed"]; } }

        public class ZoneDataTable : DataTable
        {
            public ZoneDataTable() : base("Zone")
            {
                Columns.Add("Zone_Id", typeof(string));
                Columns.Add("ZoneName", typeof(string));
            }
            protected override Type GetRowType() { return typeof(ZoneRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ZoneRow(builder); }
        }

        public class ZoneLedDataTable : DataTable
        {
            public ZoneLedDataTable() : base("ZoneLed")
            {
                Columns.Add("Zone_Id", typeof(string));
                Columns.Add("Led_Name", typeof(string));
            }
            protected override Type GetRowType() { return typeof(ZoneLedRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ZoneLedRow(builder); }
        }

        #endregion

        #region Rows

        public class ZoneRow : DataRow
        {
            internal ZoneRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// 'as string' turns a missing value (DBNull) into null rather than throwing.
            /// </summary>
            public string Zone_Id { get { return this["Zone_Id"] as string; } }
            public string ZoneName { get { return this["ZoneName"] as string; } }
        }

        public class ZoneLedRow : DataRow
        {
            internal ZoneLedRow(DataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// Zone_Id has no property here; a row's zone is reached through the ZoneZoneLed
            /// relation or the raw column.
            /// </summary>
            public string Led_Name { get { return this["Led_Name"] as string; } }
        }

        #endregion
    }
}
