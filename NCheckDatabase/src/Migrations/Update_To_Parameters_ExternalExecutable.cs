/*
 * Rebuilds ExternalExecutables with a nullable text Parameters column. Up moves the existing table
 * aside under a temporary name, creates the new table under the original name, copies the rows
 * across, then drops the temporary copy. The rename must come first because both tables share the
 * name, and the drop must come last or the rows would be lost. Down instead alters the table in
 * place.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace NCheckDatabase.Migrations
{
    public partial class Update_To_Parameters_ExternalExecutable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.RenameTable(
                name: "ExternalExecutables",
                newName: "Temp_ExternalExecutables");

            migrationBuilder.CreateTable(
                name: "ExternalExecutables",
                columns: table => new
                {
                    ExternalExecutableID = table.Column<string>(nullable: false),
                    peripheralConfigurationID = table.Column<long>(nullable: true),
                    Name = table.Column<string>(nullable: true),
                    TriggerOn = table.Column<int>(nullable: false),
                    Status = table.Column<int>(nullable: false),
                    ExecutablePath = table.Column<string>(nullable: true),
                    Parameters = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExternalExecutables", x => x.ExternalExecutableID);
                    // The column is nullable, so an executable may have no configuration; a
                    // referenced configuration cannot be deleted while executables still point at
                    // it.
                    table.ForeignKey(
                        name: "FK_ExternalExecutables_PeripheralConfigurations_peripheralConfigurationID",
                        column: x => x.peripheralConfigurationID,
                        principalTable: "PeripheralConfigurations",
                        principalColumn: "peripheralConfigurationID",
                        onDelete: ReferentialAction.Restrict); // Tp keep records On delete set to restrict
                });

            // Parameters is left out of both column lists, so every copied row starts with NULL
            // there.
            migrationBuilder.Sql("INSERT INTO ExternalExecutables (ExternalExecutableID,peripheralConfigurationID,Name,TriggerOn,Status,ExecutablePath) " +
                                 "SELECT ExternalExecutableID,peripheralConfigurationID,Name,TriggerOn,Status,ExecutablePath " +
                                 "FROM Temp_ExternalExecutables;");

            migrationBuilder.DropTable(
                name: "Temp_ExternalExecutables");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Parameters",
                table: "ExternalExecutables");

            // Existing rows get 0 here, and whatever Parameters held is gone once the column above
            // is dropped.
            migrationBuilder.AddColumn<int>(
                name: "Parameter",
                table: "ExternalExecutables",
                nullable: false,
                defaultValue: 0);
        }
    }
}
