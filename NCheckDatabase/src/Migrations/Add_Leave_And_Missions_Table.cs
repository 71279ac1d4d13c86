/*
 * Adds a LeaveAndMissions table of per-person date ranges, day counts and integer-coded policy and
 * approval values, linked to the person table; Down reverses Up by dropping it.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace NCheckDatabase.Migrations
{
    public partial class Add_Leave_And_Missions_Table : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column is non-nullable, so each insert must supply all values, IsDeleted
            // included.
            migrationBuilder.CreateTable(
                name: "LeaveAndMissions",
                columns: table => new
                {
                    LeaveAndMissionID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PersonID = table.Column<long>(nullable: false),
                    StartDate = table.Column<System.DateTime>(nullable: false),
                    EndDate = table.Column<System.DateTime>(nullable: false),
                    LeaveDays = table.Column<long>(nullable: false),
                    LeavePolicy = table.Column<int>(nullable: false),
                    ApprovalStatus = table.Column<int>(nullable: false),
                    IsDeleted = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // The key is the SQLite autoincrement column declared above.
                    table.PrimaryKey("PK_LeaveAndMissions", x => x.LeaveAndMissionID);
                    // Deleting a person row also deletes that person's leave and mission rows.
                    table.ForeignKey(
                        name: "FK_LeaveAndMissions_person_PersonID",
                        column: x => x.PersonID,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes the foreign key so lookups and cascades by person avoid scanning the whole
            // table.
            migrationBuilder.CreateIndex(
                name: "IX_LeaveAndMissions_PersonID",
                table: "LeaveAndMissions",
                column: "PersonID");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table removes its index and foreign key with it, so no separate drop
            // steps are needed.
            migrationBuilder.DropTable(
                name: "LeaveAndMissions");
        }
    }
}
