/*
 * Rebuilds the CloseMatches table in SQLite so that a close match can point at either an EventLogs
 * row or an UnidentifiedEventLogs row and can also hold a matching image. Up and Down follow the
 * same steps. Each renames the live table to Temp_CloseMatches, creates the new shape under the
 * original name, copies the rows across with raw SQL, and then drops the temporary table. The
 * rename has to come first because the new table reuses the same name.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace NCheckDatabase.Migrations
{
    public partial class Modified_CloseMatches_Table : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite's ALTER TABLE cannot change a column's nullability or add a foreign key, so
            // the table is rebuilt instead of altered.
            migrationBuilder.RenameTable("CloseMatches", null, "Temp_CloseMatches");
            // EventLogID and UnIdentifiedEventLogID are both nullable, so a match may belong to
            // either kind of log.
            migrationBuilder.CreateTable
                (name: "CloseMatches",
                columns: table => new
                {
                    CloseMatchID = table.Column<long>(nullable: false).Annotation("Sqlite:Autoincrement", true),
                    EventLogID = table.Column<long>(nullable: true),
                    PersonId = table.Column<long>(nullable: false),
                    UnIdentifiedEventLogID = table.Column<long>(nullable: true),
                    Score = table.Column<int>(nullable: false),
                    MatchingImage = table.Column<byte[]>(nullable: true),
                    Threshold = table.Column<int>(nullable: true),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false),
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CloseMatches", x => x.CloseMatchID);
                    // All three foreign keys cascade: deleting a person, an unidentified event log
                    // or an event log also deletes its close matches.
                    table.ForeignKey(name: "FK_CloseMatches_person_PersonId", column: x => x.PersonId, principalTable: "person", principalColumn: "PersonID", onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(name: "FK_CloseMatches_UnidentifiedEventLogs_UnIdentifiedEventLogID", column: x => x.UnIdentifiedEventLogID, principalTable: "UnidentifiedEventLogs", principalColumn: "UnIdentifiedEventLogID", onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(name: "FK_CloseMatches_EventLogs_EventLogID", column: x => x.EventLogID, principalTable: "EventLogs", principalColumn: "EventLogID", onDelete: ReferentialAction.Cascade);
                });
            // This step creates only the EventLogID index.
            migrationBuilder.CreateIndex("IX_CloseMatches_EventLogID", table: "CloseMatches", column: "EventLogID");
            // CloseMatchID is not copied, so autoincrement assigns new keys. EventLogID and
            // MatchingImage stay null for every copied row, because the old table has neither
            // column.
            migrationBuilder.Sql("INSERT INTO CloseMatches (UnIdentifiedEventLogID,PersonId,Score,Threshold,CreatedAt,ModifiedAt) SELECT UnIdentifiedEventLogID,PersonId,Score,Threshold,CreatedAt,ModifiedAt FROM Temp_CloseMatches;", false);
            // The source rows stay in place until the copy above has run.
            migrationBuilder.DropTable("Temp_CloseMatches");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameTable("CloseMatches", null, "Temp_CloseMatches");
            // This restores the earlier shape, where UnIdentifiedEventLogID is required and there
            // is no EventLogID or MatchingImage.
            migrationBuilder.CreateTable
                (name: "CloseMatches",
                columns: table => new
                {
                    CloseMatchID = table.Column<long>(nullable: false).Annotation("Sqlite:Autoincrement", true),
                    PersonId = table.Column<long>(nullable: false),
                    UnIdentifiedEventLogID = table.Column<long>(nullable: false),
                    Score = table.Column<int>(nullable: false),
                    Threshold = table.Column<int>(nullable: true),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false),
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CloseMatches", x => x.CloseMatchID);
                    table.ForeignKey(name: "FK_CloseMatches_person_PersonId", column: x => x.PersonId, principalTable: "person", principalColumn: "PersonID", onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(name: "FK_CloseMatches_UnidentifiedEventLogs_UnIdentifiedEventLogID", column: x => x.UnIdentifiedEventLogID, principalTable: "UnidentifiedEventLogs", principalColumn: "UnIdentifiedEventLogID", onDelete: ReferentialAction.Cascade);
                });
            // Rows whose UnIdentifiedEventLogID is null, such as matches tied only to an event
            // log, would break the NOT NULL column, so the filter drops them. Their EventLogID and
            // MatchingImage values are lost as well. Unlike Up, this copy keeps the existing
            // CloseMatchID values.
            migrationBuilder.Sql("INSERT INTO CloseMatches (CloseMatchID,UnIdentifiedEventLogID,PersonId,Score,Threshold,CreatedAt,ModifiedAt) SELECT CloseMatchID,UnIdentifiedEventLogID,PersonId,Score,Threshold,CreatedAt,ModifiedAt FROM Temp_CloseMatches WHERE UnIdentifiedEventLogID IS NOT NULL;", false);
            migrationBuilder.DropTable("Temp_CloseMatches");
        }
    }
}
