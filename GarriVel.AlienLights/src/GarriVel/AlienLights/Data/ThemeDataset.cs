using System;
using System.Data;

namespace GarriVel.AlienLights.Data
{
    /// <summary>
    /// Typed DataSet of a theme, saved and read as XML (the .ath file). It holds the theme header,
    /// the visualizations with their zones, the LEDs and actions of each zone, the preview frames
    /// of each zone, and the LED table that maps LED names to hardware registers.
    /// </summary>
    public class ThemeDataset : DataSet
    {
        /// <summary>
        /// The tables must be added before the relations, because the properties used below find
        /// each table by name in Tables.
        /// </summary>
        public ThemeDataset()
        {
            DataSetName = "ThemeDataset";
            // The empty namespace keeps element names unqualified, so .ath files written without a
            // namespace read back into these tables.
            Namespace = "";
            Tables.Add(new ThemeDataTable());
            Tables.Add(new VisualizationDataTable());
            Tables.Add(new ZoneDataTable());
            Tables.Add(new ZoneLedDataTable());
            Tables.Add(new ActionDataTable());
            // Command rows carry a Zone_Id but have no relation; they are matched to a zone by
            // value only.
            Tables.Add(new CommandDataTable());
            Tables.Add(new LedDataTable());

            // Relations without constraints, so that hand-made files with gaps still load.
            Relations.Add(new DataRelation("VisualizationZone", Visualization.Columns["Id"], Zone.Columns["Visualization_Id"], false));
            // None of the relations is nested, so the XML keeps each table's rows at top level,
            // linked only by the Id values. A zone's Id must therefore stay the same across a save
            // and reload, or its LEDs and actions lose their zone.
            Relations.Add(new DataRelation("ZoneZoneLed", Zone.Columns["Id"], ZoneLed.Columns["Zone_Id"], false));
            Relations.Add(new DataRelation("ZoneAction", Zone.Columns["Id"], Action.Columns["Zone_Id"], false));
        }

        #region Tables

        /// <summary>
        /// Each property looks its table up by name. If a table's name differs from the string
        /// here, Tables returns null and so does the property.
        /// </summary>
        public ThemeDataTable Theme { get { return (ThemeDataTable)Tables["Theme"]; } }
        public VisualizationDataTable Visualization { get { return (VisualizationDataTable)Tables["Visualization"]; } }
        public ZoneDataTable Zone { get { return (ZoneDataTable)Tables["Zone"]; } }
        public ZoneLedDataTable ZoneLed { get { return (ZoneLedDataTable)Tables["ZoneLed"]; } }
        public ActionDataTable Action { get { return (ActionDataTable)Tables["Action"]; } }
        public CommandDataTable Command { get { return (CommandDataTable)Tables["Command"]; } }
        public LedDataTable Led { get { return (LedDataTable)Tables["Led"]; } }

        /// <summary>
        /// Adds a column to a table; an auto-increment column counts from 1.
        /// </summary>
        private static void AddColumn(DataTable table, string name, Type type, bool autoIncrement)
        {
            // Columns must be added in the order below, because Rows.Add(params object[]) fills
            // values by position.
            DataColumn column = table.Columns.Add(name, type);
            if (autoIncrement)
            {
                column.AutoIncrement = true;
                // With seed 1 and step 1, the rows added with a null Id get 1, 2, 3, ..., so a
                // generated Id is never 0.
                column.AutoIncrementSeed = 1;
                column.AutoIncrementStep = 1;
            }
        }

        public class ThemeDataTable : DataTable
        {
            public ThemeDataTable() : base("Theme")
            {
                AddColumn(this, "Name", typeof(string), false);
                AddColumn(this, "Model", typeof(string), false);
                AddColumn(this, "Mode", typeof(string), false);
            }
            protected override Type GetRowType() { return typeof(ThemeRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ThemeRow(builder); }
        }

        public class VisualizationDataTable : DataTable
        {
            public VisualizationDataTable() : base("Visualization")
            {
                // Id is generated when a row is added with no value. Zone.Visualization_Id refers
                // to it.
                AddColumn(this, "Id", typeof(int), true);
                AddColumn(this, "Name", typeof(string), false);
                AddColumn(this, "Type", typeof(int), false);
                AddColumn(this, "FileName", typeof(string), false);
            }
            protected override Type GetRowType() { return typeof(VisualizationRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new VisualizationRow(builder); }
        }

        public class ZoneDataTable : DataTable
        {
            public ZoneDataTable() : base("Zone")
            {
                // Zone.Id is the key that ZoneLed.Zone_Id, Action.Zone_Id and Command.Zone_Id
                // refer to.
                AddColumn(this, "Id", typeof(int), true);
                AddColumn(this, "Visualization_Id", typeof(int), false);
                AddColumn(this, "Name", typeof(string), false);
                // A Defined or Loop value missing from the file reads as false through Get<T>.
                AddColumn(this, "Defined", typeof(bool), false);
                AddColumn(this, "Loop", typeof(bool), false);
                AddColumn(this, "Position", typeof(int), false);
            }
            protected override Type GetRowType() { return typeof(ZoneRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ZoneRow(builder); }
        }

        public class ZoneLedDataTable : DataTable
        {
            public ZoneLedDataTable() : base("ZoneLed")
            {
                AddColumn(this, "Zone_Id", typeof(int), false);
                AddColumn(this, "Led_Name", typeof(string), false);
            }
            protected override Type GetRowType() { return typeof(ZoneLedRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ZoneLedRow(builder); }
        }

        public class ActionDataTable : DataTable
        {
            public ActionDataTable() : base("Action")
            {
                // Action_Id is generated; nothing else in this dataset refers to it.
                AddColumn(this, "Action_Id", typeof(int), true);
                AddColumn(this, "Zone_Id", typeof(int), false);
                AddColumn(this, "Type", typeof(string), false);
                AddColumn(this, "Motion", typeof(string), false);
                // Colours are stored as ARGB ints, as Color.ToArgb gives and Color.FromArgb takes
                // back.
                AddColumn(this, "Color1", typeof(int), false);
                AddColumn(this, "Color2", typeof(int), false);
            }
            /// <summary>
            /// Only the Action table offers a typed NewRow; for the others, cast the row returned
            /// by NewRow.
            /// </summary>
            public ActionRow NewActionRow() { return (ActionRow)NewRow(); }
            protected override Type GetRowType() { return typeof(ActionRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ActionRow(builder); }
        }

        public class CommandDataTable : DataTable
        {
            public CommandDataTable() : base("Command")
            {
                AddColumn(this, "Zone_Id", typeof(int), false);
                AddColumn(this, "Frame_Id", typeof(int), false);
                AddColumn(this, "Duration", typeof(int), false);
                AddColumn(this, "Color", typeof(int), false);
            }
            protected override Type GetRowType() { return typeof(CommandRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new CommandRow(builder); }
        }

        public class LedDataTable : DataTable
        {
            public LedDataTable() : base("Led")
            {
                // Led_Id is not generated, so each LED row's Id must be supplied by the file or
                // the caller.
                AddColumn(this, "Led_Id", typeof(int), false);
                AddColumn(this, "Name", typeof(string), false);
            }
            protected override Type GetRowType() { return typeof(LedRow); }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new LedRow(builder); }
        }

        #endregion

        #region Rows

        /// <summary>
        /// Base of the typed rows: a value missing from the file (DBNull) reads as the type's default.
        /// </summary>
        public abstract class TypedRow : DataRow
        {
            protected TypedRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// A DBNull value reads as default(T): 0 for int, false for bool, null for string. So a
            /// missing Zone_Id reads as 0, which no generated Id ever equals. The unboxing cast
            /// needs T to match the column's type exactly; for example, reading an int column as
            /// long throws InvalidCastException.
            /// </summary>
            protected T Get<T>(string column)
            {
                object value = this[column];
                return value == DBNull.Value ? default(T) : (T)value;
            }
        }

        public class ThemeRow : TypedRow
        {
            internal ThemeRow(DataRowBuilder builder) : base(builder) { }
            public string Name { get { return Get<string>("Name"); } set { this["Name"] = value; } }
            public string Model { get { return Get<string>("Model"); } set { this["Model"] = value; } }
            public string Mode { get { return Get<string>("Mode"); } set { this["Mode"] = value; } }
        }

        public class VisualizationRow : TypedRow
        {
            internal VisualizationRow(DataRowBuilder builder) : base(builder) { }
            public int Id { get { return Get<int>("Id"); } set { this["Id"] = value; } }
            public string Name { get { return Get<string>("Name"); } set { this["Name"] = value; } }
            public int Type { get { return Get<int>("Type"); } set { this["Type"] = value; } }
            public string FileName { get { return Get<string>("FileName"); } set { this["FileName"] = value; } }
        }

        public class ZoneRow : TypedRow
        {
            internal ZoneRow(DataRowBuilder builder) : base(builder) { }
            public int Id { get { return Get<int>("Id"); } set { this["Id"] = value; } }
            public int Visualization_Id { get { return Get<int>("Visualization_Id"); } set { this["Visualization_Id"] = value; } }
            public string Name { get { return Get<string>("Name"); } set { this["Name"] = value; } }
            public bool Defined { get { return Get<bool>("Defined"); } set { this["Defined"] = value; } }
            public bool Loop { get { return Get<bool>("Loop"); } set { this["Loop"] = value; } }
            public int Position { get { return Get<int>("Position"); } set { this["Position"] = value; } }
        }

        public class ZoneLedRow : TypedRow
        {
            internal ZoneLedRow(DataRowBuilder builder) : base(builder) { }
            public int Zone_Id { get { return Get<int>("Zone_Id"); } set { this["Zone_Id"] = value; } }
            public string Led_Name { get { return Get<string>("Led_Name"); } set { this["Led_Name"] = value; } }
        }

        public class ActionRow : TypedRow
        {
            internal ActionRow(DataRowBuilder builder) : base(builder) { }
            public int Action_Id { get { return Get<int>("Action_Id"); } set { this["Action_Id"] = value; } }
            public int Zone_Id { get { return Get<int>("Zone_Id"); } set { this["Zone_Id"] = value; } }
            public string Type { get { return Get<string>("Type"); } set { this["Type"] = value; } }
            public string Motion { get { return Get<string>("Motion"); } set { this["Motion"] = value; } }
            public int Color1 { get { return Get<int>("Color1"); } set { this["Color1"] = value; } }
            public int Color2 { get { return Get<int>("Color2"); } set { this["Color2"] = value; } }
        }

        public class CommandRow : TypedRow
        {
            internal CommandRow(DataRowBuilder builder) : base(builder) { }
            public int Zone_Id { get { return Get<int>("Zone_Id"); } set { this["Zone_Id"] = value; } }
            public int Frame_Id { get { return Get<int>("Frame_Id"); } set { this["Frame_Id"] = value; } }
            public int Duration { get { return Get<int>("Duration"); } set { this["Duration"] = value; } }
            public int Color { get { return Get<int>("Color"); } set { this["Color"] = value; } }
        }

        public class LedRow : TypedRow
        {
            internal LedRow(DataRowBuilder builder) : base(builder) { }
            public int Led_Id { get { return Get<int>("Led_Id"); } set { this["Led_Id"] = value; } }
            public string Name { get { return Get<string>("Name"); } set { this["Name"] = value; } }
        }

        #endregion
    }
}
