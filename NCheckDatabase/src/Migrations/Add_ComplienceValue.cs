/*
 * Moves a SQLite database to a schema that can store compliance readings, and back again. Up turns
 * foreign-key enforcement off and rebuilds RosterItems, EventIdData and EventLogs. Each rebuild
 * follows the same steps: create a new table, copy the rows with their keys, drop the old table,
 * and rename the new one. Up then adds a ComplianceValues table that has two optional parent keys
 * and an index on each, and turns enforcement back on. Down removes the new table first and then
 * rebuilds the three tables in their earlier shape. BuildTargetModel describes the full entity
 * model as it stands once Up has run.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace NCheckDatabase.Migrations
{
    /// <summary>
    /// Ties this migration to LocalDbContext. EF Core sorts migrations by the numeric prefix of the
    /// ID in the Migration attribute and applies them in that order. Once a migration has run, EF
    /// Core records its ID, so it is not applied to the same database again.
    /// </summary>
    [DbContext(typeof(LocalDbContext))]
    [Migration("20251022134304_Add_ComplienceValue")]
    public class Add_ComplienceValue : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The tables are rebuilt: with foreign keys on, dropping a table would delete the rows that refer to it.
            migrationBuilder.Sql("PRAGMA foreign_keys = 0", suppressTransaction: true);

             // Builds the replacement table under a temporary name. ShiftID is declared without
             // NOT NULL, so after this migration a roster item may have no shift. The constraint
             // names reuse those of the old table, so they match once the table is renamed.
             // ShiftID refers to Tasks(TaskID) because the Shift entity in the model below is
             // mapped to the Tasks table with TaskID as its key.
             migrationBuilder.Sql("CREATE TABLE RosterItems1(\r\n                RosterItemID INTEGER NOT NULL CONSTRAINT PK_RosterItems PRIMARY KEY AUTOINCREMENT,\r\n                RosterID INTEGER NOT NULL,\r\n                ShiftID INTEGER,\r\n                UserGroupID INTEGER NULL,\r\n                PersonID INTEGER NULL,\r\n                DayNumber INTEGER NOT NULL,\r\n                CreatedAt TEXT NOT NULL,\r\n                ModifiedAt TEXT NOT NULL,\r\n                DeletedDate TEXT NULL,\r\n                SystemId TEXT NULL,\r\n                JobLocationID INTEGER NULL,\r\n                CONSTRAINT FK_RosterItems_person_PersonID FOREIGN KEY(PersonID) REFERENCES person(PersonID) ON DELETE RESTRICT,\r\n                CONSTRAINT FK_RosterItems_Rosters_RosterID FOREIGN KEY(RosterID) REFERENCES Rosters(RosterID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_RosterItems_Tasks_ShiftID FOREIGN KEY(ShiftID) REFERENCES Tasks(TaskID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_RosterItems_UserGroups_UserGroupID FOREIGN KEY(UserGroupID) REFERENCES UserGroups(UserGroupID) ON DELETE RESTRICT)");

            // Copies every old row and keeps its RosterItemID. Keeping the keys means rows
            // elsewhere that point at a roster item still find it after the swap. SQLite moves the
            // AUTOINCREMENT counter past the highest key inserted. For example, if the largest
            // copied ID is 57, the next roster item inserted normally gets 58 or higher.
            migrationBuilder.Sql("INSERT INTO RosterItems1(RosterItemID, RosterID, ShiftID, UserGroupID, PersonID, DayNumber, CreatedAt, CreatedAt, ModifiedAt, DeletedDate, SystemId, JobLocationID)\r\n                SELECT RosterItemID, RosterID, ShiftID, UserGroupID, PersonID, DayNumber, CreatedAt, CreatedAt, ModifiedAt, DeletedDate, SystemId, JobLocationID FROM RosterItems");

            // This drop must come after the copy, or the rows would be lost. It must also come
            // before the rename, because RosterItems1 cannot take the name RosterItems while the
            // old table still holds it.
            migrationBuilder.Sql("DROP TABLE RosterItems");

            // Other tables name RosterItems in their foreign keys by text. Once the rebuilt table
            // carries that name, those references resolve to it.
            migrationBuilder.Sql("ALTER TABLE RosterItems1 RENAME TO RosterItems");

            // Down recreates this table with an Attributes BLOB column, so the table before this
            // migration has one. Leaving Attributes out of this definition removes that column and
            // its contents. The foreign key to EventLogs names the old EventLogs table here; the
            // same name will cover the rebuilt one once the EventLogs swap below finishes.
            migrationBuilder.Sql("CREATE TABLE EventIdData1(\r\n                EventIdDataID INTEGER NOT NULL CONSTRAINT PK_EventIdData PRIMARY KEY AUTOINCREMENT,\r\n                PeripheralType INTEGER NOT NULL,\r\n                EventLogID INTEGER NOT NULL,\r\n                PeripheralID INTEGER NULL,\r\n                RawData BLOB NULL,\r\n                TemplateData BLOB NULL,\r\n                CONSTRAINT FK_EventIdData_EventLogs_EventLogID FOREIGN KEY(EventLogID) REFERENCES EventLogs(EventLogID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_EventIdData_Peripherals_PeripheralID FOREIGN KEY(PeripheralID) REFERENCES Peripherals(PeripheralID) ON DELETE RESTRICT)");

            // The copy lists only the six kept columns, and EventIdDataID is copied unchanged.
            // ComplianceValues, created later, therefore refers to the same IDs the application
            // already knows. EventLogID values also survive, because the EventLogs rebuild keeps
            // its keys too.
            migrationBuilder.Sql("INSERT INTO EventIdData1(EventIdDataID,PeripheralType,EventLogID,PeripheralID,RawData,TemplateData)\r\n                SELECT EventIdDataID,PeripheralType,EventLogID,PeripheralID,RawData,TemplateData FROM EventIdData");

            // Attributes data is gone once this drop runs. Down can recreate the column but has
            // nothing to refill it from.
            migrationBuilder.Sql("DROP TABLE EventIdData");

            // The rename gives the rebuilt table the name that EventLogs and ComplianceValues
            // depend on. It must happen before ComplianceValues is created, so that the new
            // table's foreign key names the final table.
            migrationBuilder.Sql("ALTER TABLE EventIdData1 RENAME TO EventIdData");

            // This definition is the previous EventLogs definition plus a NonCompliance column.
            // That column is declared with only NOT NULL DEFAULT 0 and no type name. The
            // self-reference on ChangedFromEventLogID names EventLogs rather than EventLogs1.
            // While both tables exist it points at the old table; after the drop and rename it
            // points at the rebuilt table itself. SyncStatus keeps its DEFAULT 2, which applies
            // only to inserts that leave that column out.
            migrationBuilder.Sql("CREATE TABLE EventLogs1(\r\n                EventLogID INTEGER NOT NULL CONSTRAINT PK_EventLogs PRIMARY KEY AUTOINCREMENT,\r\n                EventOrigin INTEGER NOT NULL,\r\n                DeviceID INTEGER NOT NULL,\r\n                PersonID INTEGER NOT NULL,\r\n                TaskID INTEGER NULL,\r\n                EventTimeLocal TEXT NOT NULL,\r\n                EventTime TEXT NOT NULL,\r\n                EventTimeZone INTEGER NOT NULL,\r\n                NextEventID INTEGER NULL,\r\n                PreviousEventID INTEGER NULL,\r\n                EventType INTEGER NOT NULL,\r\n                IsDeleted INTEGER NOT NULL,\r\n                ChangedFromEventLogID INTEGER NULL,\r\n                ShiftStart TEXT NOT NULL,\r\n                ShiftSpanSeconds INTEGER NOT NULL,\r\n                WorkHours INTEGER NOT NULL,\r\n                IsOtEnabled INTEGER NOT NULL,\r\n                OtStart TEXT NULL,\r\n                OtSpanSeconds INTEGER NULL,\r\n                IsLimitOT INTEGER NOT NULL,\r\n                MaxOT INTEGER NULL,\r\n                Description TEXT NULL,\r\n                Latitude REAL NOT NULL,\r\n                Longitude REAL NOT NULL,\r\n                Address TEXT NULL,\r\n                CreatedAt TEXT NOT NULL,\r\n                ModifiedAt TEXT NOT NULL,\r\n                EventlogStatus INTEGER NOT NULL,\r\n                SyncStatus INTEGER NOT NULL DEFAULT 2,\r\n                FaceMaskConfidence INTEGER NULL,\r\n                JobCode TEXT NULL,\r\n                NonCompliance NOT NULL DEFAULT 0,\r\n                CONSTRAINT FK_EventLogs_EventLogs_ChangedFromEventLogID FOREIGN KEY(ChangedFromEventLogID) REFERENCES EventLogs(EventLogID) ON DELETE RESTRICT,\r\n                CONSTRAINT FK_EventLogs_Devices_DeviceID FOREIGN KEY(DeviceID) REFERENCES Devices(DeviceID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_EventLogs_person_PersonID FOREIGN KEY(PersonID) REFERENCES person(PersonID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_EventLogs_Tasks_TaskID FOREIGN KEY(TaskID) REFERENCES Tasks(TaskID) ON DELETE RESTRICT)");

            // NonCompliance is missing from both column lists, so every copied row gets the
            // default 0. For example, if 120 events are copied, all 120 start with NonCompliance =
            // 0. SyncStatus is copied explicitly, so its default of 2 does not replace existing
            // values.
            migrationBuilder.Sql("INSERT INTO EventLogs1(EventLogID,EventOrigin,DeviceID,PersonID,TaskID,EventTimeLocal,EventTime,EventTimeZone,NextEventID,PreviousEventID,EventType,IsDeleted,ChangedFromEventLogID,ShiftStart,ShiftSpanSeconds,WorkHours,IsOtEnabled,OtStart,OtSpanSeconds,IsLimitOT,MaxOT,Description,Latitude,Longitude,Address,CreatedAt,ModifiedAt,EventlogStatus,SyncStatus,FaceMaskConfidence,JobCode)\r\n                SELECT EventLogID,EventOrigin,DeviceID,PersonID,TaskID,EventTimeLocal,EventTime,EventTimeZone,NextEventID,PreviousEventID,EventType,IsDeleted,ChangedFromEventLogID,ShiftStart,ShiftSpanSeconds,WorkHours,IsOtEnabled,OtStart,OtSpanSeconds,IsLimitOT,MaxOT,Description,Latitude,Longitude,Address,CreatedAt,ModifiedAt,EventlogStatus,SyncStatus,FaceMaskConfidence,JobCode FROM EventLogs");

            // EventIdData's foreign key and the self-reference both name EventLogs. Between this
            // drop and the rename below, that name points at no table. With enforcement off,
            // nothing is checked or cascaded in that gap.
            migrationBuilder.Sql("DROP TABLE EventLogs");

            // After this rename, EventIdData rows again point at a table called EventLogs. That
            // table holds the same EventLogID values as before, because the copy preserved them.
            migrationBuilder.Sql("ALTER TABLE EventLogs1 RENAME TO EventLogs");

            // Creates the new table only after EventIdData has been rebuilt, so its foreign key
            // names the final EventIdData. Both parent keys are nullable, and nothing here
            // requires exactly one of them to be set. A row may point at an EventIdData row, an
            // UnIdentifiedIdData row, both, or neither. The Sqlite:Autoincrement annotation makes
            // the key INTEGER PRIMARY KEY AUTOINCREMENT, so IDs freed by deletes are not handed
            // out again. Threshold, Type and Value must all be present.
            migrationBuilder.CreateTable(
                name: "ComplianceValues",
                columns: table => new
                {
                    ComplianceValueID = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EventIdDataID = table.Column<long>(type: "INTEGER", nullable: true),
                    UnIdentifiedIdDataID = table.Column<long>(type: "INTEGER", nullable: true),
                    Threshold = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Value = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // SQLite accepts AUTOINCREMENT only on a single-column INTEGER PRIMARY KEY.
                    // The key must therefore stay this one column; adding a second column would
                    // break the annotation above.
                    table.PrimaryKey("PK_ComplianceValues", x => x.ComplianceValueID);
                    // With Restrict and enforcement on, deleting an EventIdData row that a
                    // ComplianceValues row still refers to fails. This also holds when the delete
                    // comes from a cascade. For example, deleting an EventLog cascades to its
                    // EventIdData rows, and the whole delete fails if any of those rows has
                    // compliance values.
                    table.ForeignKey(
                        name: "FK_ComplianceValues_EventIdData_EventIdDataID",
                        column: x => x.EventIdDataID,
                        principalTable: "EventIdData",
                        principalColumn: "EventIdDataID",
                        onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                    // The principal column is spelled UnidentifiedIdDataID, while the foreign-key
                    // column is UnIdentifiedIdDataID. SQLite compares identifiers without regard
                    // to case, so the reference resolves. Restrict works as above:
                    // UnIdentifiedIdData rows with compliance values block deletes of those rows,
                    // including deletes that cascade from their parents.
                    table.ForeignKey(
                        name: "FK_ComplianceValues_UnIdentifiedIdData_UnIdentifiedIdDataID",
                        column: x => x.UnIdentifiedIdDataID,
                        principalTable: "UnIdentifiedIdData",
                        principalColumn: "UnidentifiedIdDataID",
                        onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Restrict);
                });

            // SQLite does not index foreign-key columns on its own. Without this index, every
            // delete of an EventIdData row would scan ComplianceValues to check the Restrict rule,
            // and loading the values for one parent would scan as well.
            migrationBuilder.CreateIndex(
                name: "IX_ComplianceValues_EventIdDataID",
                table: "ComplianceValues",
                column: "EventIdDataID");

            // Serves the second parent key in the same way. Deletes of UnIdentifiedIdData rows and
            // lookups by that parent use this index instead of scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_ComplianceValues_UnIdentifiedIdDataID",
                table: "ComplianceValues",
                column: "UnIdentifiedIdDataID");

            migrationBuilder.Sql("PRAGMA foreign_keys = 1", suppressTransaction: true);
        }

        /// <summary>
        /// Reverses Up, and some data is lost on the way. This includes all compliance values,
        /// every NonCompliance value, the content of any roster item without a shift, and whatever
        /// the Attributes column held before Up. The child table is removed first, before its
        /// parent tables change.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Enforcement is off for the whole of Down for the same reason as in Up. Each drop in
            // the rebuilds below would otherwise act on rows that refer to the table being
            // dropped.
            migrationBuilder.Sql("PRAGMA foreign_keys = 0", suppressTransaction: true);

            // Dropped first so that no table still refers to EventIdData or UnIdentifiedIdData
            // while they are rebuilt. All compliance rows are deleted with it.
            migrationBuilder.DropTable(
                name: "ComplianceValues");

            // The earlier EventLogs layout, which is the Up definition without NonCompliance.
            // Constraint names, defaults and the self-reference by the name EventLogs stay the
            // same.
            migrationBuilder.Sql("CREATE TABLE EventLogs1(\r\n                EventLogID INTEGER NOT NULL CONSTRAINT PK_EventLogs PRIMARY KEY AUTOINCREMENT,\r\n                EventOrigin INTEGER NOT NULL,\r\n                DeviceID INTEGER NOT NULL,\r\n                PersonID INTEGER NOT NULL,\r\n                TaskID INTEGER NULL,\r\n                EventTimeLocal TEXT NOT NULL,\r\n                EventTime TEXT NOT NULL,\r\n                EventTimeZone INTEGER NOT NULL,\r\n                NextEventID INTEGER NULL,\r\n                PreviousEventID INTEGER NULL,\r\n                EventType INTEGER NOT NULL,\r\n                IsDeleted INTEGER NOT NULL,\r\n                ChangedFromEventLogID INTEGER NULL,\r\n                ShiftStart TEXT NOT NULL,\r\n                ShiftSpanSeconds INTEGER NOT NULL,\r\n                WorkHours INTEGER NOT NULL,\r\n                IsOtEnabled INTEGER NOT NULL,\r\n                OtStart TEXT NULL,\r\n                OtSpanSeconds INTEGER NULL,\r\n                IsLimitOT INTEGER NOT NULL,\r\n                MaxOT INTEGER NULL,\r\n                Description TEXT NULL,\r\n                Latitude REAL NOT NULL,\r\n                Longitude REAL NOT NULL,\r\n                Address TEXT NULL,\r\n                CreatedAt TEXT NOT NULL,\r\n                ModifiedAt TEXT NOT NULL,\r\n                EventlogStatus INTEGER NOT NULL,\r\n                SyncStatus INTEGER NOT NULL DEFAULT 2,\r\n                FaceMaskConfidence INTEGER NULL,\r\n                JobCode TEXT NULL,\r\n                CONSTRAINT FK_EventLogs_EventLogs_ChangedFromEventLogID FOREIGN KEY(ChangedFromEventLogID) REFERENCES EventLogs(EventLogID) ON DELETE RESTRICT,\r\n                CONSTRAINT FK_EventLogs_Devices_DeviceID FOREIGN KEY(DeviceID) REFERENCES Devices(DeviceID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_EventLogs_person_PersonID FOREIGN KEY(PersonID) REFERENCES person(PersonID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_EventLogs_Tasks_TaskID FOREIGN KEY(TaskID) REFERENCES Tasks(TaskID) ON DELETE RESTRICT)");

            // Copies every column except NonCompliance and keeps each EventLogID. EventIdData rows
            // and the self-references between events therefore still match after the swap.
            migrationBuilder.Sql("INSERT INTO EventLogs1(EventLogID,EventOrigin,DeviceID,PersonID,TaskID,EventTimeLocal,EventTime,EventTimeZone,NextEventID,PreviousEventID,EventType,IsDeleted,ChangedFromEventLogID,ShiftStart,ShiftSpanSeconds,WorkHours,IsOtEnabled,OtStart,OtSpanSeconds,IsLimitOT,MaxOT,Description,Latitude,Longitude,Address,CreatedAt,ModifiedAt,EventlogStatus,SyncStatus,FaceMaskConfidence,JobCode)\r\n                SELECT EventLogID,EventOrigin,DeviceID,PersonID,TaskID,EventTimeLocal,EventTime,EventTimeZone,NextEventID,PreviousEventID,EventType,IsDeleted,ChangedFromEventLogID,ShiftStart,ShiftSpanSeconds,WorkHours,IsOtEnabled,OtStart,OtSpanSeconds,IsLimitOT,MaxOT,Description,Latitude,Longitude,Address,CreatedAt,ModifiedAt,EventlogStatus,SyncStatus,FaceMaskConfidence,JobCode FROM EventLogs");

            // NonCompliance values disappear with this drop, because the copy above did not carry
            // them.
            migrationBuilder.Sql("DROP TABLE EventLogs");

            // Restores the name that EventIdData's foreign key and the self-reference use.
            migrationBuilder.Sql("ALTER TABLE EventLogs1 RENAME TO EventLogs");

            // ShiftID is NOT NULL again, so every roster item kept must name a shift in Tasks.
            migrationBuilder.Sql("CREATE TABLE RosterItems1(\r\n                RosterItemID INTEGER NOT NULL CONSTRAINT PK_RosterItems PRIMARY KEY AUTOINCREMENT,\r\n                RosterID INTEGER NOT NULL,\r\n                ShiftID INTEGER NOT NULL,\r\n                UserGroupID INTEGER NULL,\r\n                PersonID INTEGER NULL,\r\n                DayNumber INTEGER NOT NULL,\r\n                CreatedAt TEXT NOT NULL,\r\n                ModifiedAt TEXT NOT NULL,\r\n                DeletedDate TEXT NULL,\r\n                SystemId TEXT NULL,\r\n                JobLocationID INTEGER NULL,\r\n                CONSTRAINT FK_RosterItems_person_PersonID FOREIGN KEY(PersonID) REFERENCES person(PersonID) ON DELETE RESTRICT,\r\n                CONSTRAINT FK_RosterItems_Rosters_RosterID FOREIGN KEY(RosterID) REFERENCES Rosters(RosterID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_RosterItems_Tasks_ShiftID FOREIGN KEY(ShiftID) REFERENCES Tasks(TaskID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_RosterItems_UserGroups_UserGroupID FOREIGN KEY(UserGroupID) REFERENCES UserGroups(UserGroupID) ON DELETE RESTRICT)");

            // Rows whose ShiftID is null cannot go into the NOT NULL column. The filter leaves
            // them out so the insert does not fail, and they are gone once the old table is
            // dropped. For example, if there are 10 items and 2 have no shift, 8 are copied.
            migrationBuilder.Sql("INSERT INTO RosterItems1(RosterItemID, RosterID, ShiftID, UserGroupID, PersonID, DayNumber, CreatedAt, CreatedAt, ModifiedAt, DeletedDate, SystemId, JobLocationID)\r\n                SELECT RosterItemID, RosterID, ShiftID, UserGroupID, PersonID, DayNumber, CreatedAt, CreatedAt, ModifiedAt, DeletedDate, SystemId, JobLocationID FROM RosterItems WHERE ShiftID IS NOT NULL");

            // Runs only after the filtered copy. From here on, roster items without a shift no
            // longer exist.
            migrationBuilder.Sql("DROP TABLE RosterItems");

            // Other tables that refer to RosterItems by name now resolve to this rebuilt table.
            migrationBuilder.Sql("ALTER TABLE RosterItems1 RENAME TO RosterItems");

            // Brings back the Attributes BLOB column as nullable. Apart from that, the table
            // matches the one Up built, including both foreign keys and the key name.
            migrationBuilder.Sql("CREATE TABLE EventIdData1(\r\n                EventIdDataID INTEGER NOT NULL CONSTRAINT PK_EventIdData PRIMARY KEY AUTOINCREMENT,\r\n                PeripheralType INTEGER NOT NULL,\r\n                EventLogID INTEGER NOT NULL,\r\n                PeripheralID INTEGER NULL,\r\n                RawData BLOB NULL,\r\n                TemplateData BLOB NULL,\r\n\t\t        Attributes BLOB NULL,\r\n                CONSTRAINT FK_EventIdData_EventLogs_EventLogID FOREIGN KEY(EventLogID) REFERENCES EventLogs(EventLogID) ON DELETE CASCADE,\r\n                CONSTRAINT FK_EventIdData_Peripherals_PeripheralID FOREIGN KEY(PeripheralID) REFERENCES Peripherals(PeripheralID) ON DELETE RESTRICT)");

            // Attributes is not in the column lists, so it is NULL in every copied row. Only the
            // six columns that Up kept are carried over.
            migrationBuilder.Sql("INSERT INTO EventIdData1(EventIdDataID,PeripheralType,EventLogID,PeripheralID,RawData,TemplateData)\r\n                SELECT EventIdDataID,PeripheralType,EventLogID,PeripheralID,RawData,TemplateData FROM EventIdData");

            // Removes the version of the table without Attributes. Its rows were copied in the
            // previous statement.
            migrationBuilder.Sql("DROP TABLE EventIdData");

            // After this rename, the table is back under the name EventIdData with the column set
            // it had before Up.
            migrationBuilder.Sql("ALTER TABLE EventIdData1 RENAME TO EventIdData");

            // Enforcement comes back on. As in Up, rows written while it was off are not
            // rechecked.
            migrationBuilder.Sql("PRAGMA foreign_keys = 1", suppressTransaction: true);
        }

        /// <summary>
        /// Describes the model as it stands after Up, and EF Core associates this description with
        /// the migration. Entities are named by string, so the description does not depend on the
        /// current model classes. The property and navigation names must still match those classes
        /// exactly. Column types are SQLite storage classes: strings and dates are TEXT, numbers
        /// and booleans are INTEGER, doubles are REAL, and byte arrays are BLOB.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records the EF Core version that produced this model description. It does not change
            // the schema.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.22");

            // Username is the only required string on this entity, so only that column is NOT
            // NULL. The other text columns accept null.
            modelBuilder.Entity("NCheck.Core.Model.AuditLog", b =>
            {
                // ValueGeneratedOnAdd means the database supplies the key on insert. EF Core
                // leaves it unset and reads the value back after saving. Most INTEGER keys below
                // use the same setting.
                b.Property<long>("AuditLogId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("AfterAction")
                    .HasColumnType("TEXT");

                b.Property<int>("AuditAction")
                    .HasColumnType("INTEGER");

                b.Property<string>("BeforeAction")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                // IsRequired makes the column NOT NULL, and EF Core rejects a save with a null
                // Username.
                b.Property<string>("Username")
                    .IsRequired()
                    .HasColumnType("TEXT");

                b.HasKey("AuditLogId");

                b.ToTable("AuditLogs");
            });

            // Stores data tied to one person. PersonID is required and, per the relationship
            // further down, cascades: deleting a person removes their rows here.
            modelBuilder.Entity("NCheck.Core.Model.AuthenticationData", b =>
            {
                b.Property<long>("AuthenticationDataID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<byte[]>("Image")
                    .HasColumnType("BLOB");

                b.Property<bool>("IsDeleted")
                    .HasColumnType("INTEGER");

                b.Property<int>("Modality")
                    .HasColumnType("INTEGER");

                b.Property<long>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<int>("Status")
                    .HasColumnType("INTEGER");

                b.Property<string>("StrData")
                    .HasColumnType("TEXT");

                b.Property<string>("SystemId")
                    .HasColumnType("TEXT");

                b.Property<byte[]>("Template")
                    .HasColumnType("BLOB");

                b.HasKey("AuthenticationDataID");

                // An index on a foreign-key column, which EF Core adds by convention for each
                // relationship. Most HasIndex calls below follow the same pattern.
                b.HasIndex("PersonID");

                b.ToTable("AuthenticationData");
            });

            // Can hang off an EventLog or an UnIdentifiedEventLog, because both keys are nullable.
            // PersonId, by contrast, is always required. Threshold is nullable while Score is not,
            // so a close match may have no threshold recorded.
            modelBuilder.Entity("NCheck.Core.Model.CloseMatch", b =>
            {
                b.Property<long>("CloseMatchID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<long?>("EventLogID")
                    .HasColumnType("INTEGER");

                b.Property<byte[]>("MatchingImage")
                    .HasColumnType("BLOB");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<long>("PersonId")
                    .HasColumnType("INTEGER");

                b.Property<int>("Score")
                    .HasColumnType("INTEGER");

                b.Property<int?>("Threshold")
                    .HasColumnType("INTEGER");

                b.Property<long?>("UnIdentifiedEventLogID")
                    .HasColumnType("INTEGER");

                b.HasKey("CloseMatchID");

                b.HasIndex("EventLogID");

                b.HasIndex("PersonId");

                b.HasIndex("UnIdentifiedEventLogID");

                b.ToTable("CloseMatches");
            });

            // Matches the columns created in Up: a generated key, two optional parent keys, and
            // three required integers. Both parent keys are indexed.
            modelBuilder.Entity("NCheck.Core.Model.ComplianceValue", b =>
            {
                b.Property<long>("ComplianceValueID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<long?>("EventIdDataID")
                    .HasColumnType("INTEGER");

                b.Property<int>("Threshold")
                    .HasColumnType("INTEGER");

                b.Property<int>("Type")
                    .HasColumnType("INTEGER");

                b.Property<long?>("UnIdentifiedIdDataID")
                    .HasColumnType("INTEGER");

                b.Property<int>("Value")
                    .HasColumnType("INTEGER");

                b.HasKey("ComplianceValueID");

                b.HasIndex("EventIdDataID");

                b.HasIndex("UnIdentifiedIdDataID");

                // The table name matches the one passed to CreateTable in Up. The two must stay in
                // step, or later migrations would try to create or rename the table.
                b.ToTable("ComplianceValues");
            });

            // Mapped to the lowercase table customer. OAuth2UserID is a non-nullable long and, per
            // the relationship below, required with cascade, so each customer needs an OAuth2User.
            modelBuilder.Entity("NCheck.Core.Model.Customer", b =>
            {
                b.Property<long>("CustomerID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Address1")
                    .HasColumnType("TEXT");

                b.Property<string>("Address2")
                    .HasColumnType("TEXT");

                b.Property<string>("City")
                    .HasColumnType("TEXT");

                b.Property<string>("Code")
                    .HasColumnType("TEXT");

                b.Property<string>("Comment")
                    .HasColumnType("TEXT");

                b.Property<string>("Company")
                    .HasColumnType("TEXT");

                b.Property<string>("Country")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<int>("CustomerType")
                    .HasColumnType("INTEGER");

                b.Property<string>("Email")
                    .HasColumnType("TEXT");

                b.Property<string>("MobileNo")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<long>("OAuth2UserID")
                    .HasColumnType("INTEGER");

                b.Property<string>("Password")
                    .HasColumnType("TEXT");

                b.Property<string>("PhoneNo")
                    .HasColumnType("TEXT");

                b.Property<long>("SignupCustomerId")
                    .HasColumnType("INTEGER");

                b.Property<string>("StateProvinceRegion")
                    .HasColumnType("TEXT");

                b.Property<byte[]>("Thumbnail")
                    .HasColumnType("BLOB");

                b.Property<string>("VerificationCode")
                    .HasColumnType("TEXT");

                b.Property<string>("ZipOrPostalCode")
                    .HasColumnType("TEXT");

                b.HasKey("CustomerID");

                b.HasIndex("OAuth2UserID");

                // Table names here are used exactly as written. The raw SQL in Up and Down must
                // spell them the same way, as it does with person.
                b.ToTable("customer");
            });

            // A device must belong to a customer. Its location, OAuth2 user, person, user group
            // and default configuration are all optional links. All six foreign keys are indexed.
            modelBuilder.Entity("NCheck.Core.Model.Device", b =>
            {
                b.Property<long>("DeviceID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("AppVersion")
                    .HasColumnType("TEXT");

                b.Property<string>("Application")
                    .HasColumnType("TEXT");

                b.Property<bool>("Blocked")
                    .HasColumnType("INTEGER");

                b.Property<long>("CustomerID")
                    .HasColumnType("INTEGER");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<string>("DeviceCode")
                    .HasColumnType("TEXT");

                b.Property<string>("DeviceMode")
                    .HasColumnType("TEXT");

                b.Property<string>("DevicePassword")
                    .HasColumnType("TEXT");

                b.Property<string>("DeviceUserName")
                    .HasColumnType("TEXT");

                b.Property<string>("HardwareId")
                    .HasColumnType("TEXT");

                b.Property<long?>("LocationID")
                    .HasColumnType("INTEGER");

                b.Property<string>("NetworkId")
                    .HasColumnType("TEXT");

                b.Property<long?>("OAuth2UserID")
                    .HasColumnType("INTEGER");

                b.Property<string>("OperatingSystem")
                    .HasColumnType("TEXT");

                b.Property<string>("OsVersion")
                    .HasColumnType("TEXT");

                b.Property<long?>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<int>("Status")
                    .HasColumnType("INTEGER");

                b.Property<long?>("UserGroupID")
                    .HasColumnType("INTEGER");

                // The property keeps its lowercase first letter. It matches the key name on
                // PeripheralConfiguration, and the relationship further down depends on that.
                b.Property<long?>("peripheralConfigurationID")
                    .HasColumnType("INTEGER");

                b.HasKey("DeviceID");

                b.HasIndex("CustomerID");

                b.HasIndex("LocationID");

                b.HasIndex("OAuth2UserID");

                b.HasIndex("PersonID");

                b.HasIndex("UserGroupID");

                b.HasIndex("peripheralConfigurationID");

                b.ToTable("Devices");
            });

            // Has no Attributes property, which matches the table as Up rebuilds it. EventLogID is
            // required, while PeripheralID is optional.
            modelBuilder.Entity("NCheck.Core.Model.EventIdData", b =>
            {
                b.Property<long>("EventIdDataID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<long>("EventLogID")
                    .HasColumnType("INTEGER");

                b.Property<long?>("PeripheralID")
                    .HasColumnType("INTEGER");

                b.Property<int>("PeripheralType")
                    .HasColumnType("INTEGER");

                b.Property<byte[]>("RawData")
                    .HasColumnType("BLOB");

                b.Property<byte[]>("TemplateData")
                    .HasColumnType("BLOB");

                b.HasKey("EventIdDataID");

                b.HasIndex("EventLogID");

                b.HasIndex("PeripheralID");

                b.ToTable("EventIdData");
            });

            // Describes EventLogs after Up, with NonCompliance included. DateTime properties are
            // stored as TEXT, so time values compare as strings in SQL.
            modelBuilder.Entity("NCheck.Core.Model.EventLog", b =>
            {
                b.Property<long>("EventLogID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Address")
                    .HasColumnType("TEXT");

                b.Property<long?>("ChangedFromEventLogID")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<long>("DeviceID")
                    .HasColumnType("INTEGER");

                b.Property<int>("EventOrigin")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("EventTime")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("EventTimeLocal")
                    .HasColumnType("TEXT");

                b.Property<long>("EventTimeZone")
                    .HasColumnType("INTEGER");

                b.Property<int>("EventType")
                    .HasColumnType("INTEGER");

                b.Property<int>("EventlogStatus")
                    .HasColumnType("INTEGER");

                b.Property<int?>("FaceMaskConfidence")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsDeleted")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsLimitOT")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsOtEnabled")
                    .HasColumnType("INTEGER");

                b.Property<string>("JobCode")
                    .HasColumnType("TEXT");

                b.Property<double>("Latitude")
                    .HasColumnType("REAL");

                b.Property<double>("Longitude")
                    .HasColumnType("REAL");

                b.Property<long?>("MaxOT")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<long?>("NextEventID")
                    .HasColumnType("INTEGER");

                // The column Up adds. It is a non-nullable int, and existing rows hold 0 after the
                // copy.
                b.Property<int>("NonCompliance")
                    .HasColumnType("INTEGER");

                b.Property<long?>("OtSpanSeconds")
                    .HasColumnType("INTEGER");

                b.Property<DateTime?>("OtStart")
                    .HasColumnType("TEXT");

                b.Property<long>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<long?>("PreviousEventID")
                    .HasColumnType("INTEGER");

                b.Property<long>("ShiftSpanSeconds")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("ShiftStart")
                    .HasColumnType("TEXT");

                b.Property<int>("SyncStatus")
                    .HasColumnType("INTEGER");

                b.Property<long?>("TaskID")
                    .HasColumnType("INTEGER");

                b.Property<long>("WorkHours")
                    .HasColumnType("INTEGER");

                b.HasKey("EventLogID");

                b.HasIndex("ChangedFromEventLogID");

                b.HasIndex("DeviceID");

                b.HasIndex("PersonID");

                b.HasIndex("TaskID");

                b.ToTable("EventLogs");
            });

            // The key is TEXT, unlike the INTEGER keys elsewhere. SQLite's integer rowid sequence
            // therefore cannot fill it, even though it is marked as generated on add.
            modelBuilder.Entity("NCheck.Core.Model.ExternalExecutable", b =>
            {
                b.Property<string>("ExternalExecutableID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT");

                b.Property<string>("ExecutablePath")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<string>("Parameters")
                    .HasColumnType("TEXT");

                b.Property<int>("Status")
                    .HasColumnType("INTEGER");

                b.Property<int>("TriggerOn")
                    .HasColumnType("INTEGER");

                b.Property<long?>("peripheralConfigurationID")
                    .HasColumnType("INTEGER");

                b.HasKey("ExternalExecutableID");

                b.HasIndex("peripheralConfigurationID");

                b.ToTable("ExternalExecutables");
            });

            // Every leave record belongs to one person, and it is removed when that person is
            // deleted, through the cascade configured below. LeaveDays is stored as a whole
            // number.
            modelBuilder.Entity("NCheck.Core.Model.LeaveAndMission", b =>
            {
                b.Property<long>("LeaveAndMissionID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("ApprovalStatus")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("EndDate")
                    .HasColumnType("TEXT");

                b.Property<bool>("IsDeleted")
                    .HasColumnType("INTEGER");

                b.Property<long>("LeaveDays")
                    .HasColumnType("INTEGER");

                b.Property<int>("LeavePolicy")
                    .HasColumnType("INTEGER");

                b.Property<long>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("StartDate")
                    .HasColumnType("TEXT");

                b.HasKey("LeaveAndMissionID");

                b.HasIndex("PersonID");

                b.ToTable("LeaveAndMissions");
            });

            // Mapped to the lowercase table oauth2user. Customer, Device and Person all point at
            // it.
            modelBuilder.Entity("NCheck.Core.Model.OAuth2User", b =>
            {
                b.Property<long>("OAuth2UserID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Password")
                    .HasColumnType("TEXT");

                b.Property<string>("UserName")
                    .HasColumnType("TEXT");

                b.HasKey("OAuth2UserID");

                b.ToTable("oauth2user");
            });

            // DeletedAt and ModifiedAt are nullable, so a pass that has never changed or been
            // removed carries nulls there.
            modelBuilder.Entity("NCheck.Core.Model.Pass", b =>
            {
                b.Property<long>("PassId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("DeletedAt")
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<string>("PassCode")
                    .HasColumnType("TEXT");

                b.Property<string>("SystemId")
                    .HasColumnType("TEXT");

                b.HasKey("PassId");

                b.ToTable("Passes");
            });

            // Joins a pass to a person for a time window. ValidTo is nullable, so an assignment
            // may have no end. Both parents are required and cascade.
            modelBuilder.Entity("NCheck.Core.Model.PassAssignment", b =>
            {
                b.Property<long>("PassAssignmentId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("DeletedAt")
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<long>("PassId")
                    .HasColumnType("INTEGER");

                b.Property<long>("PersonId")
                    .HasColumnType("INTEGER");

                b.Property<string>("SystemId")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("ValidFrom")
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("ValidTo")
                    .HasColumnType("TEXT");

                b.HasKey("PassAssignmentId");

                b.HasIndex("PassId");

                b.HasIndex("PersonId");

                b.ToTable("PassAssignments");
            });

            // Each row belongs to one pass and is removed with it. PassIdType tells rows for the
            // same pass apart.
            modelBuilder.Entity("NCheck.Core.Model.PassIdData", b =>
            {
                b.Property<long>("DataId")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Data")
                    .HasColumnType("TEXT");

                b.Property<long>("PassId")
                    .HasColumnType("INTEGER");

                b.Property<int>("PassIdType")
                    .HasColumnType("INTEGER");

                b.HasKey("DataId");

                b.HasIndex("PassId");

                b.ToTable("PassIdData");
            });

            // BaudRate, DataBits, Parity and StopBits are all required numbers, so every
            // peripheral stores serial settings even when they are not used. DeviceID is required
            // and cascades from Device.
            modelBuilder.Entity("NCheck.Core.Model.Peripheral", b =>
            {
                b.Property<long>("PeripheralID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<long>("BaudRate")
                    .HasColumnType("INTEGER");

                b.Property<int>("CommInterface")
                    .HasColumnType("INTEGER");

                b.Property<long>("CurrentMediaFormatId")
                    .HasColumnType("INTEGER");

                b.Property<long>("DataBits")
                    .HasColumnType("INTEGER");

                b.Property<long>("DeviceID")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsConnected")
                    .HasColumnType("INTEGER");

                b.Property<int>("Parity")
                    .HasColumnType("INTEGER");

                b.Property<string>("PeripheralCode")
                    .HasColumnType("TEXT");

                b.Property<string>("PeripheralName")
                    .HasColumnType("TEXT");

                b.Property<int>("PeripheralType")
                    .HasColumnType("INTEGER");

                b.Property<bool>("PeripheralTypeEditable")
                    .HasColumnType("INTEGER");

                b.Property<int>("Status")
                    .HasColumnType("INTEGER");

                b.Property<int>("StopBits")
                    .HasColumnType("INTEGER");

                b.Property<long?>("peripheralConfigurationID")
                    .HasColumnType("INTEGER");

                b.HasKey("PeripheralID");

                b.HasIndex("DeviceID");

                b.HasIndex("peripheralConfigurationID");

                b.ToTable("Peripherals");
            });

            // The key name starts with a lowercase letter, as it does on Device,
            // ExternalExecutable and Peripheral. The foreign keys there match it by that exact
            // name.
            modelBuilder.Entity("NCheck.Core.Model.PeripheralConfiguration", b =>
            {
                b.Property<long>("peripheralConfigurationID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<bool?>("CaptureIdFirst")
                    .HasColumnType("INTEGER");

                b.Property<string>("ConfigurationName")
                    .HasColumnType("TEXT");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<int>("Events")
                    .HasColumnType("INTEGER");

                b.Property<int>("Mode")
                    .HasColumnType("INTEGER");

                b.Property<bool>("VerifyOnDuplicate")
                    .HasColumnType("INTEGER");

                b.HasKey("peripheralConfigurationID");

                b.ToTable("PeripheralConfigurations");
            });

            // Mapped to the lowercase table person, which is the name the raw SQL in Up and Down
            // refers to. CustomerID and OAuth2UserID are optional.
            modelBuilder.Entity("NCheck.Core.Model.Person", b =>
            {
                b.Property<long>("PersonID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Address1")
                    .HasColumnType("TEXT");

                b.Property<string>("Address2")
                    .HasColumnType("TEXT");

                b.Property<string>("Barcode")
                    .HasColumnType("TEXT");

                b.Property<bool>("Blocked")
                    .HasColumnType("INTEGER");

                b.Property<string>("City")
                    .HasColumnType("TEXT");

                b.Property<string>("Country")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<long?>("CustomerID")
                    .HasColumnType("INTEGER");

                b.Property<string>("EMail")
                    .HasColumnType("TEXT");

                b.Property<string>("EmployeeCode")
                    .HasColumnType("TEXT");

                b.Property<string>("FirstName")
                    .HasColumnType("TEXT");

                b.Property<bool>("IsAdmin")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsDeleted")
                    .HasColumnType("INTEGER");

                b.Property<string>("LastName")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<long?>("OAuth2UserID")
                    .HasColumnType("INTEGER");

                b.Property<string>("RFIDCode")
                    .HasColumnType("TEXT");

                b.Property<string>("State")
                    .HasColumnType("TEXT");

                b.Property<int>("SyncStatus")
                    .HasColumnType("INTEGER");

                b.Property<string>("SystemId")
                    .HasColumnType("TEXT");

                b.Property<string>("Telephone")
                    .HasColumnType("TEXT");

                b.Property<string>("ZipCode")
                    .HasColumnType("TEXT");

                b.Property<byte[]>("thumbnail")
                    .HasColumnType("BLOB");

                b.HasKey("PersonID");

                b.HasIndex("CustomerID");

                b.HasIndex("OAuth2UserID");

                b.ToTable("person");
            });

            // The key is simply Id, unlike the other entities whose keys carry their own name.
            // Device.LocationID and RosterItem.JobLocationID point here.
            modelBuilder.Entity("NCheck.Core.Model.PhysicalLocation", b =>
            {
                b.Property<long>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<long?>("CustomerID")
                    .HasColumnType("INTEGER");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<double>("Latitude")
                    .HasColumnType("REAL");

                b.Property<string>("LocationCode")
                    .HasColumnType("TEXT");

                b.Property<double>("Longitude")
                    .HasColumnType("REAL");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.HasIndex("CustomerID");

                b.ToTable("PhysicalLocations");
            });

            // Radius is a required integer. PersonID and UserGroupID are both optional, so a
            // restriction can target a person, a group, both, or neither, while CustomerID is
            // always required.
            modelBuilder.Entity("NCheck.Core.Model.RestrictedLocation", b =>
            {
                b.Property<long>("RestrictedLocationID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Address")
                    .HasColumnType("TEXT");

                b.Property<bool>("AllowBypass")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<long>("CustomerID")
                    .HasColumnType("INTEGER");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<double>("Latitude")
                    .HasColumnType("REAL");

                b.Property<double>("Longitude")
                    .HasColumnType("REAL");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<long?>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<long>("Radius")
                    .HasColumnType("INTEGER");

                b.Property<long?>("UserGroupID")
                    .HasColumnType("INTEGER");

                b.HasKey("RestrictedLocationID");

                b.HasIndex("CustomerID");

                b.HasIndex("PersonID");

                b.HasIndex("UserGroupID");

                b.ToTable("RestrictedLocation");
            });

            // EndDate and DeletedDate are nullable, while StartDate is required. RosterItems
            // cascade from this table through RosterID.
            modelBuilder.Entity("NCheck.Core.Model.Roster", b =>
            {
                b.Property<long>("RosterID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<long>("CustomerID")
                    .HasColumnType("INTEGER");

                b.Property<DateTime?>("DeletedDate")
                    .HasColumnType("TEXT");

                b.Property<DateTime?>("EndDate")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<int>("Repetition")
                    .HasColumnType("INTEGER");

                b.Property<string>("RosterCreator")
                    .HasColumnType("TEXT");

                b.Property<string>("RosterName")
                    .HasColumnType("TEXT");

                b.Property<int>("RosterType")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("StartDate")
                    .HasColumnType("TEXT");

                b.Property<string>("SystemId")
                    .HasColumnType("TEXT");

                b.HasKey("RosterID");

                b.HasIndex("CustomerID");

                b.ToTable("Rosters");
            });

            // Describes RosterItems as Up rebuilds it. ShiftID is nullable here, which matches the
            // column without NOT NULL.
            modelBuilder.Entity("NCheck.Core.Model.RosterItem", b =>
            {
                b.Property<long>("RosterItemID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<int>("DayNumber")
                    .HasColumnType("INTEGER");

                b.Property<DateTime?>("DeletedDate")
                    .HasColumnType("TEXT");

                b.Property<long?>("JobLocationID")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<long?>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<long>("RosterID")
                    .HasColumnType("INTEGER");

                // long? rather than long is the model side of the nullable ShiftID column. A NOT
                // NULL column would reject the nulls this type allows.
                b.Property<long?>("ShiftID")
                    .HasColumnType("INTEGER");

                b.Property<string>("SystemId")
                    .HasColumnType("TEXT");

                b.Property<long?>("UserGroupID")
                    .HasColumnType("INTEGER");

                b.HasKey("RosterItemID");

                b.HasIndex("JobLocationID");

                b.HasIndex("PersonID");

                b.HasIndex("RosterID");

                b.HasIndex("ShiftID");

                b.HasIndex("UserGroupID");

                b.ToTable("RosterItems");
            });

            // Links a roster item to optional people or groups. Its rows cascade when their roster
            // item is deleted.
            modelBuilder.Entity("NCheck.Core.Model.RosterItemPersonGroup", b =>
            {
                b.Property<long>("RosterItemPersonGroupID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<long?>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<long>("RosterItemID")
                    .HasColumnType("INTEGER");

                b.Property<long?>("UserGroupID")
                    .HasColumnType("INTEGER");

                b.HasKey("RosterItemPersonGroupID");

                b.HasIndex("PersonID");

                b.HasIndex("RosterItemID");

                b.HasIndex("UserGroupID");

                b.ToTable("RosterItemPersonGroup");
            });

            // Plain key and value text pairs. Nothing in the model makes Key unique, so the same
            // key could appear more than once.
            modelBuilder.Entity("NCheck.Core.Model.ServiceSetting", b =>
            {
                b.Property<long>("ServiceSettingID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<string>("Key")
                    .HasColumnType("TEXT");

                b.Property<string>("Value")
                    .HasColumnType("TEXT");

                b.HasKey("ServiceSettingID");

                b.ToTable("ServiceSettings");
            });

            // The Shift entity is stored in the Tasks table with TaskID as its key. That is why
            // RosterItems.ShiftID and EventLogs.TaskID both refer to Tasks(TaskID).
            modelBuilder.Entity("NCheck.Core.Model.Shift", b =>
            {
                b.Property<long>("TaskID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<long?>("CheckinEnd")
                    .HasColumnType("INTEGER");

                b.Property<long?>("CheckinStart")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<long>("CustomerID")
                    .HasColumnType("INTEGER");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<long>("EndTimeSeconds")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsDeleted")
                    .HasColumnType("INTEGER");

                b.Property<bool>("LimitOT")
                    .HasColumnType("INTEGER");

                b.Property<long?>("MaxOT")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.Property<string>("Name")
                    .HasColumnType("TEXT");

                b.Property<long?>("OTEnd")
                    .HasColumnType("INTEGER");

                b.Property<long?>("OTStart")
                    .HasColumnType("INTEGER");

                b.Property<bool>("RedlineEnabled")
                    .HasColumnType("INTEGER");

                b.Property<bool>("RestrictCheckin")
                    .HasColumnType("INTEGER");

                b.Property<bool>("RestrictCheckout")
                    .HasColumnType("INTEGER");

                b.Property<bool>("RestrictOT")
                    .HasColumnType("INTEGER");

                b.Property<long>("StartTimeSeconds")
                    .HasColumnType("INTEGER");

                b.Property<string>("SystemId")
                    .HasColumnType("TEXT");

                b.Property<long>("WorkHours")
                    .HasColumnType("INTEGER");

                b.Property<long>("redLine")
                    .HasColumnType("INTEGER");

                b.Property<long?>("СheckoutEnd")
                    .HasColumnType("INTEGER");

                b.Property<long?>("СheckoutStart")
                    .HasColumnType("INTEGER");

                b.HasKey("TaskID");

                b.HasIndex("CustomerID");

                b.ToTable("Tasks");
            });

            // Unlike EventLog, latitude, longitude and address are stored as TEXT. PersonID is
            // optional, since an unidentified event may not be tied to a person.
            modelBuilder.Entity("NCheck.Core.Model.UnIdentifiedEventLog", b =>
            {
                b.Property<long>("UnIdentifiedEventLogID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<long>("CustomerID")
                    .HasColumnType("INTEGER");

                b.Property<long>("DeviceID")
                    .HasColumnType("INTEGER");

                b.Property<int>("ErrorEventType")
                    .HasColumnType("INTEGER");

                b.Property<bool>("IsDeleted")
                    .HasColumnType("INTEGER");

                b.Property<int>("Modality")
                    .HasColumnType("INTEGER");

                b.Property<long?>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("ServerTime")
                    .HasColumnType("TEXT");

                b.Property<int>("SyncStatus")
                    .HasColumnType("INTEGER");

                b.Property<int>("TimeZone")
                    .HasColumnType("INTEGER");

                b.Property<long?>("UserGroupID")
                    .HasColumnType("INTEGER");

                b.Property<string>("address")
                    .HasColumnType("TEXT");

                b.Property<string>("latitude")
                    .HasColumnType("TEXT");

                b.Property<string>("longitude")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("timeLocal")
                    .HasColumnType("TEXT");

                b.HasKey("UnIdentifiedEventLogID");

                b.HasIndex("DeviceID");

                b.HasIndex("PersonID");

                b.ToTable("UnidentifiedEventLogs");
            });

            // The key is spelled UnidentifiedIdDataID, while ComplianceValue's foreign key is
            // UnIdentifiedIdDataID. EF Core matches them through the explicit HasForeignKey below,
            // not by name.
            modelBuilder.Entity("NCheck.Core.Model.UnIdentifiedIdData", b =>
            {
                b.Property<long>("UnidentifiedIdDataID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("IdDataSubType")
                    .HasColumnType("INTEGER");

                b.Property<long>("PeripheralID")
                    .HasColumnType("INTEGER");

                b.Property<byte[]>("RawData")
                    .HasColumnType("BLOB");

                b.Property<byte[]>("TemplateData")
                    .HasColumnType("BLOB");

                b.Property<long>("UnIdentifiedEventLogID")
                    .HasColumnType("INTEGER");

                b.HasKey("UnidentifiedIdDataID");

                b.HasIndex("PeripheralID");

                b.HasIndex("UnIdentifiedEventLogID");

                b.ToTable("UnIdentifiedIdData");
            });

            // Every group belongs to one customer, and groups cascade from it. GroupCode is
            // optional text.
            modelBuilder.Entity("NCheck.Core.Model.UserGroup", b =>
            {
                b.Property<long>("UserGroupID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime>("CreatedAt")
                    .HasColumnType("TEXT");

                b.Property<long>("CustomerID")
                    .HasColumnType("INTEGER");

                b.Property<string>("Description")
                    .HasColumnType("TEXT");

                b.Property<string>("GroupCode")
                    .HasColumnType("TEXT");

                b.Property<DateTime>("ModifiedAt")
                    .HasColumnType("TEXT");

                b.HasKey("UserGroupID");

                b.HasIndex("CustomerID");

                b.ToTable("UserGroups");
            });

            // Joins people to groups. StartDate and EndDate are both nullable, so membership may
            // have no bounds.
            modelBuilder.Entity("NCheck.Core.Model.UserGroupPerson", b =>
            {
                b.Property<long>("UserGroupPersonID")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<DateTime?>("EndDate")
                    .HasColumnType("TEXT");

                b.Property<long>("PersonID")
                    .HasColumnType("INTEGER");

                b.Property<DateTime?>("StartDate")
                    .HasColumnType("TEXT");

                b.Property<long>("UserGroupID")
                    .HasColumnType("INTEGER");

                b.HasKey("UserGroupPersonID");

                b.HasIndex("PersonID");

                b.HasIndex("UserGroupID");

                b.ToTable("UserGroupPeople");
            });

            // From here on, the calls add relationships. They come after all entities are
            // declared, so every HasOne target already exists. IsRequired together with Cascade
            // means the child cannot exist without its parent and is deleted with it.
            modelBuilder.Entity("NCheck.Core.Model.AuthenticationData", b =>
            {
                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany("AuthenticationData")
                    .HasForeignKey("PersonID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // The EventLog and UnIdentifiedEventLog links have no IsRequired, so either may be
            // empty. The Person link is required and cascades.
            modelBuilder.Entity("NCheck.Core.Model.CloseMatch", b =>
            {
                b.HasOne("NCheck.Core.Model.EventLog", "EventLog")
                    .WithMany("CloseMatches")
                    .HasForeignKey("EventLogID");

                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany()
                    .HasForeignKey("PersonId")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.UnIdentifiedEventLog", "UnIdentifiedEventLog")
                    .WithMany("CloseMatchData")
                    .HasForeignKey("UnIdentifiedEventLogID");
            });

            // Both parents expose a ComplianceValues collection. No delete behaviour is given, so
            // EF Core applies its default for optional relationships, which migrations write as
            // the Restrict used in Up.
            modelBuilder.Entity("NCheck.Core.Model.ComplianceValue", b =>
            {
                b.HasOne("NCheck.Core.Model.EventIdData", "EventIdData")
                    .WithMany("ComplianceValues")
                    .HasForeignKey("EventIdDataID");

                b.HasOne("NCheck.Core.Model.UnIdentifiedIdData", "UnIdentifiedIdData")
                    .WithMany("ComplianceValues")
                    .HasForeignKey("UnIdentifiedIdDataID");
            });

            // WithMany with no name means OAuth2User has no collection of customers, although each
            // customer still needs one OAuth2User.
            modelBuilder.Entity("NCheck.Core.Model.Customer", b =>
            {
                b.HasOne("NCheck.Core.Model.OAuth2User", "OAuth2User")
                    .WithMany()
                    .HasForeignKey("OAuth2UserID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Only the Customer link is required and cascades. The other five are optional and
            // have no collection on the other side.
            modelBuilder.Entity("NCheck.Core.Model.Device", b =>
            {
                b.HasOne("NCheck.Core.Model.Customer", "Customer")
                    .WithMany()
                    .HasForeignKey("CustomerID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.PhysicalLocation", "Location")
                    .WithMany()
                    .HasForeignKey("LocationID");

                b.HasOne("NCheck.Core.Model.OAuth2User", "OAuth2User")
                    .WithMany()
                    .HasForeignKey("OAuth2UserID");

                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany()
                    .HasForeignKey("PersonID");

                b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                    .WithMany()
                    .HasForeignKey("UserGroupID");

                b.HasOne("NCheck.Core.Model.PeripheralConfiguration", "DefaultConfiguration")
                    .WithMany()
                    .HasForeignKey("peripheralConfigurationID");
            });

            // Matches the SQL's ON DELETE CASCADE from EventLogs. Deleting an event removes its
            // EventIdData rows, and any compliance values on those rows block that delete through
            // Restrict.
            modelBuilder.Entity("NCheck.Core.Model.EventIdData", b =>
            {
                b.HasOne("NCheck.Core.Model.EventLog", "EventLog")
                    .WithMany("EventLogData")
                    .HasForeignKey("EventLogID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.Peripheral", "Peripheral")
                    .WithMany()
                    .HasForeignKey("PeripheralID");
            });

            // ChangedFrom points an event at another row of the same table. Because it is
            // optional, an event that was never changed has a null ChangedFromEventLogID.
            modelBuilder.Entity("NCheck.Core.Model.EventLog", b =>
            {
                b.HasOne("NCheck.Core.Model.EventLog", "ChangedFrom")
                    .WithMany()
                    .HasForeignKey("ChangedFromEventLogID");

                b.HasOne("NCheck.Core.Model.Device", "Device")
                    .WithMany()
                    .HasForeignKey("DeviceID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany()
                    .HasForeignKey("PersonID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                // The navigation is called Task, but its type is Shift, since the Tasks table
                // stores shifts.
                b.HasOne("NCheck.Core.Model.Shift", "Task")
                    .WithMany()
                    .HasForeignKey("TaskID");
            });

            // A configuration lists its executables through ExternalExecutableList. The link is
            // optional, so an executable may have no configuration.
            modelBuilder.Entity("NCheck.Core.Model.ExternalExecutable", b =>
            {
                b.HasOne("NCheck.Core.Model.PeripheralConfiguration", "PeripheralConfiguration")
                    .WithMany("ExternalExecutableList")
                    .HasForeignKey("peripheralConfigurationID");
            });

            // Required and cascading: a leave record cannot outlive its person.
            modelBuilder.Entity("NCheck.Core.Model.LeaveAndMission", b =>
            {
                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany()
                    .HasForeignKey("PersonID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // An assignment is deleted when either its pass or its person is deleted. Both parents
            // list assignments through PassAssignments.
            modelBuilder.Entity("NCheck.Core.Model.PassAssignment", b =>
            {
                b.HasOne("NCheck.Core.Model.Pass", "Pass")
                    .WithMany("PassAssignments")
                    .HasForeignKey("PassId")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany("PassAssignments")
                    .HasForeignKey("PersonId")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // The Pass side exposes the collection PassIdData, the same name as the entity type.
            modelBuilder.Entity("NCheck.Core.Model.PassIdData", b =>
            {
                b.HasOne("NCheck.Core.Model.Pass", "Pass")
                    .WithMany("PassIdData")
                    .HasForeignKey("PassId")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Peripherals cascade from their device, while the configuration link stays optional.
            modelBuilder.Entity("NCheck.Core.Model.Peripheral", b =>
            {
                b.HasOne("NCheck.Core.Model.Device", "Device")
                    .WithMany("Peripherals")
                    .HasForeignKey("DeviceID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.PeripheralConfiguration", "PeripheralConfiguration")
                    .WithMany()
                    .HasForeignKey("peripheralConfigurationID");
            });

            // Both links are optional. OAuth2User lists its people through People.
            modelBuilder.Entity("NCheck.Core.Model.Person", b =>
            {
                b.HasOne("NCheck.Core.Model.Customer", "Customer")
                    .WithMany()
                    .HasForeignKey("CustomerID");

                b.HasOne("NCheck.Core.Model.OAuth2User", "OAuth2User")
                    .WithMany("People")
                    .HasForeignKey("OAuth2UserID");
            });

            // Optional link, with no collection of locations on Customer.
            modelBuilder.Entity("NCheck.Core.Model.PhysicalLocation", b =>
            {
                b.HasOne("NCheck.Core.Model.Customer", "Customer")
                    .WithMany()
                    .HasForeignKey("CustomerID");
            });

            // Customer is required and cascades. Person and UserGroup each expose
            // RestrictedLocations, so both sides can list the restrictions that apply to them.
            modelBuilder.Entity("NCheck.Core.Model.RestrictedLocation", b =>
            {
                b.HasOne("NCheck.Core.Model.Customer", "Customer")
                    .WithMany()
                    .HasForeignKey("CustomerID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany("RestrictedLocations")
                    .HasForeignKey("PersonID");

                b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                    .WithMany("RestrictedLocations")
                    .HasForeignKey("UserGroupID");
            });

            // Rosters cascade from customers, and roster items cascade from rosters below.
            // Deleting a customer therefore reaches roster items as well.
            modelBuilder.Entity("NCheck.Core.Model.Roster", b =>
            {
                b.HasOne("NCheck.Core.Model.Customer", "Customer")
                    .WithMany()
                    .HasForeignKey("CustomerID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // The Task link uses ShiftID and, after Up, is optional, which agrees with the
            // nullable column. The Roster link stays required with cascade, matching the SQL's ON
            // DELETE CASCADE on RosterID.
            modelBuilder.Entity("NCheck.Core.Model.RosterItem", b =>
            {
                b.HasOne("NCheck.Core.Model.PhysicalLocation", "JobLocation")
                    .WithMany()
                    .HasForeignKey("JobLocationID");

                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany()
                    .HasForeignKey("PersonID");

                b.HasOne("NCheck.Core.Model.Roster", "Roster")
                    .WithMany()
                    .HasForeignKey("RosterID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.Shift", "Task")
                    .WithMany()
                    .HasForeignKey("ShiftID");

                b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                    .WithMany()
                    .HasForeignKey("UserGroupID");
            });

            // Only the RosterItem link is required. Its rows are deleted with the roster item, and
            // RosterItem lists them as RosterItemPersonGroups.
            modelBuilder.Entity("NCheck.Core.Model.RosterItemPersonGroup", b =>
            {
                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany()
                    .HasForeignKey("PersonID");

                b.HasOne("NCheck.Core.Model.RosterItem", "RosterItem")
                    .WithMany("RosterItemPersonGroups")
                    .HasForeignKey("RosterItemID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                    .WithMany()
                    .HasForeignKey("UserGroupID");
            });

            // Shifts belong to a customer and are deleted with it.
            modelBuilder.Entity("NCheck.Core.Model.Shift", b =>
            {
                b.HasOne("NCheck.Core.Model.Customer", "Customer")
                    .WithMany()
                    .HasForeignKey("CustomerID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Device is required and cascades. Person is optional, in keeping with the nullable
            // PersonID.
            modelBuilder.Entity("NCheck.Core.Model.UnIdentifiedEventLog", b =>
            {
                b.HasOne("NCheck.Core.Model.Device", "Device")
                    .WithMany()
                    .HasForeignKey("DeviceID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany()
                    .HasForeignKey("PersonID");
            });

            // Both parents are required and cascade. Deleting a peripheral or an unidentified
            // event removes these rows, unless compliance values refer to them.
            modelBuilder.Entity("NCheck.Core.Model.UnIdentifiedIdData", b =>
            {
                b.HasOne("NCheck.Core.Model.Peripheral", "Peripheral")
                    .WithMany()
                    .HasForeignKey("PeripheralID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.UnIdentifiedEventLog", "UnIdentifiedEventLog")
                    .WithMany("UnIdentifiedIdData")
                    .HasForeignKey("UnIdentifiedEventLogID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // Customer lists its groups through UserGroups, and groups are deleted with their
            // customer.
            modelBuilder.Entity("NCheck.Core.Model.UserGroup", b =>
            {
                b.HasOne("NCheck.Core.Model.Customer", "Customer")
                    .WithMany("UserGroups")
                    .HasForeignKey("CustomerID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });

            // A membership row goes when either its person or its group is deleted. Both sides
            // list memberships as UserGroupPeople.
            modelBuilder.Entity("NCheck.Core.Model.UserGroupPerson", b =>
            {
                b.HasOne("NCheck.Core.Model.Person", "Person")
                    .WithMany("UserGroupPeople")
                    .HasForeignKey("PersonID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();

                b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                    .WithMany("UserGroupPeople")
                    .HasForeignKey("UserGroupID")
                    .OnDelete(Microsoft.EntityFrameworkCore.DeleteBehavior.Cascade)
                    .IsRequired();
            });
#pragma warning restore 612, 618
        }
    }
}
