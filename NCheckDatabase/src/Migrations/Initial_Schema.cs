using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace NCheckDatabase.Migrations
{
    /// <summary>
    /// The schema as it stood before Add_AuditLog_Table, the first migration of this folder: the tables and columns
    /// that the later migrations alter, copy or rename, and those of the model that no later migration adds.
    /// </summary>
    [DbContext(typeof(LocalDbContext))]
    [Migration("20190801000000_Initial_Schema")]
    public class Initial_Schema : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "oauth2user",
                columns: table => new
                {
                    OAuth2UserID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserName = table.Column<string>(nullable: true),
                    Password = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_oauth2user", x => x.OAuth2UserID);
                });

            migrationBuilder.CreateTable(
                name: "Passes",
                columns: table => new
                {
                    PassId = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SystemId = table.Column<string>(nullable: true),
                    PassCode = table.Column<string>(nullable: true),
                    DeletedAt = table.Column<DateTime>(nullable: true),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Passes", x => x.PassId);
                });

            migrationBuilder.CreateTable(
                name: "PeripheralConfigurations",
                columns: table => new
                {
                    peripheralConfigurationID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Mode = table.Column<int>(nullable: false),
                    Events = table.Column<int>(nullable: false),
                    ConfigurationName = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PeripheralConfigurations", x => x.peripheralConfigurationID);
                });

            migrationBuilder.CreateTable(
                name: "ServiceSettings",
                columns: table => new
                {
                    ServiceSettingID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(nullable: true),
                    Value = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ServiceSettings", x => x.ServiceSettingID);
                });

            migrationBuilder.CreateTable(
                name: "customer",
                columns: table => new
                {
                    CustomerID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Code = table.Column<string>(nullable: true),
                    SignupCustomerId = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Company = table.Column<string>(nullable: true),
                    Comment = table.Column<string>(nullable: true),
                    Password = table.Column<string>(nullable: true),
                    CustomerType = table.Column<int>(nullable: false),
                    Address1 = table.Column<string>(nullable: true),
                    Address2 = table.Column<string>(nullable: true),
                    City = table.Column<string>(nullable: true),
                    Country = table.Column<string>(nullable: true),
                    StateProvinceRegion = table.Column<string>(nullable: true),
                    ZipOrPostalCode = table.Column<string>(nullable: true),
                    PhoneNo = table.Column<string>(nullable: true),
                    MobileNo = table.Column<string>(nullable: true),
                    VerificationCode = table.Column<string>(nullable: true),
                    Email = table.Column<string>(nullable: true),
                    Thumbnail = table.Column<byte[]>(nullable: true),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false),
                    OAuth2UserID = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_customer", x => x.CustomerID);
                    table.ForeignKey(
                        name: "FK_customer_oauth2user_OAuth2UserID",
                        column: x => x.OAuth2UserID,
                        principalTable: "oauth2user",
                        principalColumn: "OAuth2UserID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PassIdData",
                columns: table => new
                {
                    DataId = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Data = table.Column<string>(nullable: true),
                    PassIdType = table.Column<int>(nullable: false),
                    PassId = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PassIdData", x => x.DataId);
                    table.ForeignKey(
                        name: "FK_PassIdData_Passes_PassId",
                        column: x => x.PassId,
                        principalTable: "Passes",
                        principalColumn: "PassId",
                        onDelete: ReferentialAction.Cascade);
                });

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
                    Parameter = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExternalExecutables", x => x.ExternalExecutableID);
                    table.ForeignKey(
                        name: "FK_ExternalExecutables_PeripheralConfigurations_peripheralConfigurationID",
                        column: x => x.peripheralConfigurationID,
                        principalTable: "PeripheralConfigurations",
                        principalColumn: "peripheralConfigurationID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "person",
                columns: table => new
                {
                    PersonID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EMail = table.Column<string>(nullable: true),
                    EmployeeCode = table.Column<string>(nullable: true),
                    RFIDCode = table.Column<string>(nullable: true),
                    Barcode = table.Column<string>(nullable: true),
                    FirstName = table.Column<string>(nullable: true),
                    LastName = table.Column<string>(nullable: true),
                    SystemId = table.Column<string>(nullable: true),
                    CustomerID = table.Column<long>(nullable: true),
                    OAuth2UserID = table.Column<long>(nullable: true),
                    IsAdmin = table.Column<bool>(nullable: false),
                    thumbnail = table.Column<byte[]>(nullable: true),
                    IsDeleted = table.Column<bool>(nullable: false),
                    Blocked = table.Column<bool>(nullable: false),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false),
                    Telephone = table.Column<string>(nullable: true),
                    Address1 = table.Column<string>(nullable: true),
                    Address2 = table.Column<string>(nullable: true),
                    City = table.Column<string>(nullable: true),
                    Country = table.Column<string>(nullable: true),
                    State = table.Column<string>(nullable: true),
                    ZipCode = table.Column<string>(nullable: true),
                    SyncStatus = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_person", x => x.PersonID);
                    table.ForeignKey(
                        name: "FK_person_customer_CustomerID",
                        column: x => x.CustomerID,
                        principalTable: "customer",
                        principalColumn: "CustomerID",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_person_oauth2user_OAuth2UserID",
                        column: x => x.OAuth2UserID,
                        principalTable: "oauth2user",
                        principalColumn: "OAuth2UserID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "PhysicalLocations",
                columns: table => new
                {
                    Id = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerID = table.Column<long>(nullable: true),
                    LocationCode = table.Column<string>(nullable: true),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    Latitude = table.Column<double>(nullable: false),
                    Longitude = table.Column<double>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PhysicalLocations", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PhysicalLocations_customer_CustomerID",
                        column: x => x.CustomerID,
                        principalTable: "customer",
                        principalColumn: "CustomerID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "Rosters",
                columns: table => new
                {
                    RosterID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RosterName = table.Column<string>(nullable: true),
                    RosterCreator = table.Column<string>(nullable: true),
                    StartDate = table.Column<DateTime>(nullable: false),
                    EndDate = table.Column<DateTime>(nullable: true),
                    CustomerID = table.Column<long>(nullable: false),
                    RosterType = table.Column<int>(nullable: false),
                    Repetition = table.Column<int>(nullable: false),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false),
                    DeletedDate = table.Column<DateTime>(nullable: true),
                    SystemId = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Rosters", x => x.RosterID);
                    table.ForeignKey(
                        name: "FK_Rosters_customer_CustomerID",
                        column: x => x.CustomerID,
                        principalTable: "customer",
                        principalColumn: "CustomerID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Tasks",
                columns: table => new
                {
                    TaskID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerID = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    StartTimeSeconds = table.Column<long>(nullable: false),
                    RestrictCheckin = table.Column<bool>(nullable: false),
                    CheckinStart = table.Column<long>(nullable: true),
                    CheckinEnd = table.Column<long>(nullable: true),
                    EndTimeSeconds = table.Column<long>(nullable: false),
                    RestrictCheckout = table.Column<bool>(nullable: false),
                    СheckoutStart = table.Column<long>(nullable: true),
                    СheckoutEnd = table.Column<long>(nullable: true),
                    WorkHours = table.Column<long>(nullable: false),
                    RestrictOT = table.Column<bool>(nullable: false),
                    OTStart = table.Column<long>(nullable: true),
                    OTEnd = table.Column<long>(nullable: true),
                    LimitOT = table.Column<bool>(nullable: false),
                    MaxOT = table.Column<long>(nullable: true),
                    RedlineEnabled = table.Column<bool>(nullable: false),
                    redLine = table.Column<long>(nullable: false),
                    IsDeleted = table.Column<bool>(nullable: false),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false),
                    SystemId = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tasks", x => x.TaskID);
                    table.ForeignKey(
                        name: "FK_Tasks_customer_CustomerID",
                        column: x => x.CustomerID,
                        principalTable: "customer",
                        principalColumn: "CustomerID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "UserGroups",
                columns: table => new
                {
                    UserGroupID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerID = table.Column<long>(nullable: false),
                    Description = table.Column<string>(nullable: true),
                    GroupCode = table.Column<string>(nullable: true),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserGroups", x => x.UserGroupID);
                    table.ForeignKey(
                        name: "FK_UserGroups_customer_CustomerID",
                        column: x => x.CustomerID,
                        principalTable: "customer",
                        principalColumn: "CustomerID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AuthenticationData",
                columns: table => new
                {
                    AuthenticationDataID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SystemId = table.Column<string>(nullable: true),
                    PersonID = table.Column<long>(nullable: false),
                    StrData = table.Column<string>(nullable: true),
                    Modality = table.Column<int>(nullable: false),
                    Status = table.Column<int>(nullable: false),
                    Image = table.Column<byte[]>(nullable: true),
                    Template = table.Column<byte[]>(nullable: true),
                    IsDeleted = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AuthenticationData", x => x.AuthenticationDataID);
                    table.ForeignKey(
                        name: "FK_AuthenticationData_person_PersonID",
                        column: x => x.PersonID,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PassAssignments",
                columns: table => new
                {
                    PassAssignmentId = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    SystemId = table.Column<string>(nullable: true),
                    PersonId = table.Column<long>(nullable: false),
                    PassId = table.Column<long>(nullable: false),
                    ValidFrom = table.Column<DateTime>(nullable: false),
                    ValidTo = table.Column<DateTime>(nullable: true),
                    DeletedAt = table.Column<DateTime>(nullable: true),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PassAssignments", x => x.PassAssignmentId);
                    table.ForeignKey(
                        name: "FK_PassAssignments_Passes_PassId",
                        column: x => x.PassId,
                        principalTable: "Passes",
                        principalColumn: "PassId",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PassAssignments_person_PersonId",
                        column: x => x.PersonId,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "Devices",
                columns: table => new
                {
                    DeviceID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DeviceCode = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    HardwareId = table.Column<string>(nullable: true),
                    OperatingSystem = table.Column<string>(nullable: true),
                    OsVersion = table.Column<string>(nullable: true),
                    NetworkId = table.Column<string>(nullable: true),
                    Status = table.Column<int>(nullable: false),
                    Blocked = table.Column<bool>(nullable: false),
                    CustomerID = table.Column<long>(nullable: false),
                    DeviceUserName = table.Column<string>(nullable: true),
                    DevicePassword = table.Column<string>(nullable: true),
                    DeviceMode = table.Column<string>(nullable: true),
                    OAuth2UserID = table.Column<long>(nullable: true),
                    PersonID = table.Column<long>(nullable: true),
                    UserGroupID = table.Column<long>(nullable: true),
                    LocationID = table.Column<long>(nullable: true),
                    Application = table.Column<string>(nullable: true),
                    AppVersion = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Devices", x => x.DeviceID);
                    table.ForeignKey(
                        name: "FK_Devices_customer_CustomerID",
                        column: x => x.CustomerID,
                        principalTable: "customer",
                        principalColumn: "CustomerID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Devices_PhysicalLocations_LocationID",
                        column: x => x.LocationID,
                        principalTable: "PhysicalLocations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Devices_oauth2user_OAuth2UserID",
                        column: x => x.OAuth2UserID,
                        principalTable: "oauth2user",
                        principalColumn: "OAuth2UserID",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Devices_person_PersonID",
                        column: x => x.PersonID,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_Devices_UserGroups_UserGroupID",
                        column: x => x.UserGroupID,
                        principalTable: "UserGroups",
                        principalColumn: "UserGroupID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "RestrictedLocation",
                columns: table => new
                {
                    RestrictedLocationID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerID = table.Column<long>(nullable: false),
                    Name = table.Column<string>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    Latitude = table.Column<double>(nullable: false),
                    Longitude = table.Column<double>(nullable: false),
                    Address = table.Column<string>(nullable: true),
                    Radius = table.Column<long>(nullable: false),
                    AllowBypass = table.Column<bool>(nullable: false),
                    PersonID = table.Column<long>(nullable: false),
                    UserGroupID = table.Column<long>(nullable: false),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RestrictedLocation", x => x.RestrictedLocationID);
                    table.ForeignKey(
                        name: "FK_RestrictedLocation_customer_CustomerID",
                        column: x => x.CustomerID,
                        principalTable: "customer",
                        principalColumn: "CustomerID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RestrictedLocation_person_PersonID",
                        column: x => x.PersonID,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_RestrictedLocation_UserGroups_UserGroupID",
                        column: x => x.UserGroupID,
                        principalTable: "UserGroups",
                        principalColumn: "UserGroupID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "RosterItems",
                columns: table => new
                {
                    RosterItemID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    RosterID = table.Column<long>(nullable: false),
                    ShiftID = table.Column<long>(nullable: false),
                    UserGroupID = table.Column<long>(nullable: true),
                    PersonID = table.Column<long>(nullable: true),
                    DayNumber = table.Column<int>(nullable: false),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false),
                    DeletedDate = table.Column<DateTime>(nullable: true),
                    SystemId = table.Column<string>(nullable: true),
                    JobLocationID = table.Column<long>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RosterItems", x => x.RosterItemID);
                    table.ForeignKey(
                        name: "FK_RosterItems_PhysicalLocations_JobLocationID",
                        column: x => x.JobLocationID,
                        principalTable: "PhysicalLocations",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_RosterItems_person_PersonID",
                        column: x => x.PersonID,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_RosterItems_Rosters_RosterID",
                        column: x => x.RosterID,
                        principalTable: "Rosters",
                        principalColumn: "RosterID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RosterItems_Tasks_ShiftID",
                        column: x => x.ShiftID,
                        principalTable: "Tasks",
                        principalColumn: "TaskID",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_RosterItems_UserGroups_UserGroupID",
                        column: x => x.UserGroupID,
                        principalTable: "UserGroups",
                        principalColumn: "UserGroupID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "UserGroupPeople",
                columns: table => new
                {
                    UserGroupPersonID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserGroupID = table.Column<long>(nullable: false),
                    PersonID = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserGroupPeople", x => x.UserGroupPersonID);
                    table.ForeignKey(
                        name: "FK_UserGroupPeople_person_PersonID",
                        column: x => x.PersonID,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_UserGroupPeople_UserGroups_UserGroupID",
                        column: x => x.UserGroupID,
                        principalTable: "UserGroups",
                        principalColumn: "UserGroupID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "EventLogs",
                columns: table => new
                {
                    EventLogID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    EventOrigin = table.Column<int>(nullable: false),
                    DeviceID = table.Column<long>(nullable: false),
                    PersonID = table.Column<long>(nullable: false),
                    TaskID = table.Column<long>(nullable: true),
                    EventTimeLocal = table.Column<DateTime>(nullable: false),
                    EventTime = table.Column<DateTime>(nullable: false),
                    EventTimeZone = table.Column<long>(nullable: false),
                    NextEventID = table.Column<long>(nullable: true),
                    PreviousEventID = table.Column<long>(nullable: true),
                    EventType = table.Column<int>(nullable: false),
                    IsDeleted = table.Column<bool>(nullable: false),
                    ChangedFromEventLogID = table.Column<long>(nullable: true),
                    JobCode = table.Column<string>(nullable: true),
                    ShiftStart = table.Column<DateTime>(nullable: false),
                    ShiftSpanSeconds = table.Column<long>(nullable: false),
                    WorkHours = table.Column<long>(nullable: false),
                    IsOtEnabled = table.Column<bool>(nullable: false),
                    OtStart = table.Column<DateTime>(nullable: true),
                    OtSpanSeconds = table.Column<long>(nullable: true),
                    IsLimitOT = table.Column<bool>(nullable: false),
                    MaxOT = table.Column<long>(nullable: true),
                    Description = table.Column<string>(nullable: true),
                    Latitude = table.Column<double>(nullable: false),
                    Longitude = table.Column<double>(nullable: false),
                    Address = table.Column<string>(nullable: true),
                    CreatedAt = table.Column<DateTime>(nullable: false),
                    ModifiedAt = table.Column<DateTime>(nullable: false),
                    EventlogStatus = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventLogs", x => x.EventLogID);
                    table.ForeignKey(
                        name: "FK_EventLogs_EventLogs_ChangedFromEventLogID",
                        column: x => x.ChangedFromEventLogID,
                        principalTable: "EventLogs",
                        principalColumn: "EventLogID",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_EventLogs_Devices_DeviceID",
                        column: x => x.DeviceID,
                        principalTable: "Devices",
                        principalColumn: "DeviceID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_EventLogs_person_PersonID",
                        column: x => x.PersonID,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_EventLogs_Tasks_TaskID",
                        column: x => x.TaskID,
                        principalTable: "Tasks",
                        principalColumn: "TaskID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "Peripherals",
                columns: table => new
                {
                    PeripheralID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    DeviceID = table.Column<long>(nullable: false),
                    PeripheralCode = table.Column<string>(nullable: true),
                    PeripheralName = table.Column<string>(nullable: true),
                    PeripheralType = table.Column<int>(nullable: false),
                    Status = table.Column<int>(nullable: false),
                    IsConnected = table.Column<bool>(nullable: false),
                    peripheralConfigurationID = table.Column<long>(nullable: true),
                    PeripheralTypeEditable = table.Column<bool>(nullable: false),
                    CommInterface = table.Column<int>(nullable: false),
                    BaudRate = table.Column<long>(nullable: false),
                    Parity = table.Column<int>(nullable: false),
                    DataBits = table.Column<long>(nullable: false),
                    StopBits = table.Column<int>(nullable: false),
                    CurrentMediaFormatId = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Peripherals", x => x.PeripheralID);
                    table.ForeignKey(
                        name: "FK_Peripherals_Devices_DeviceID",
                        column: x => x.DeviceID,
                        principalTable: "Devices",
                        principalColumn: "DeviceID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Peripherals_PeripheralConfigurations_peripheralConfigurationID",
                        column: x => x.peripheralConfigurationID,
                        principalTable: "PeripheralConfigurations",
                        principalColumn: "peripheralConfigurationID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "UnidentifiedEventLogs",
                columns: table => new
                {
                    UnIdentifiedEventLogID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CustomerID = table.Column<long>(nullable: false),
                    Modality = table.Column<int>(nullable: false),
                    DeviceID = table.Column<long>(nullable: false),
                    PersonID = table.Column<long>(nullable: true),
                    UserGroupID = table.Column<long>(nullable: true),
                    ServerTime = table.Column<DateTime>(nullable: false),
                    TimeZone = table.Column<int>(nullable: false),
                    timeLocal = table.Column<DateTime>(nullable: false),
                    latitude = table.Column<string>(nullable: true),
                    longitude = table.Column<string>(nullable: true),
                    address = table.Column<string>(nullable: true),
                    ErrorEventType = table.Column<int>(nullable: false),
                    IsDeleted = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UnidentifiedEventLogs", x => x.UnIdentifiedEventLogID);
                    table.ForeignKey(
                        name: "FK_UnidentifiedEventLogs_Devices_DeviceID",
                        column: x => x.DeviceID,
                        principalTable: "Devices",
                        principalColumn: "DeviceID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_UnidentifiedEventLogs_person_PersonID",
                        column: x => x.PersonID,
                        principalTable: "person",
                        principalColumn: "PersonID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "EventIdData",
                columns: table => new
                {
                    EventIdDataID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PeripheralType = table.Column<int>(nullable: false),
                    EventLogID = table.Column<long>(nullable: false),
                    PeripheralID = table.Column<long>(nullable: true),
                    RawData = table.Column<byte[]>(nullable: true),
                    TemplateData = table.Column<byte[]>(nullable: true),
                    Attributes = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventIdData", x => x.EventIdDataID);
                    table.ForeignKey(
                        name: "FK_EventIdData_EventLogs_EventLogID",
                        column: x => x.EventLogID,
                        principalTable: "EventLogs",
                        principalColumn: "EventLogID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_EventIdData_Peripherals_PeripheralID",
                        column: x => x.PeripheralID,
                        principalTable: "Peripherals",
                        principalColumn: "PeripheralID",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "UnIdentifiedIdData",
                columns: table => new
                {
                    UnidentifiedIdDataID = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UnIdentifiedEventLogID = table.Column<long>(nullable: false),
                    IdDataSubType = table.Column<int>(nullable: false),
                    PeripheralID = table.Column<long>(nullable: false),
                    RawData = table.Column<byte[]>(nullable: true),
                    TemplateData = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UnIdentifiedIdData", x => x.UnidentifiedIdDataID);
                    table.ForeignKey(
                        name: "FK_UnIdentifiedIdData_Peripherals_PeripheralID",
                        column: x => x.PeripheralID,
                        principalTable: "Peripherals",
                        principalColumn: "PeripheralID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_UnIdentifiedIdData_UnidentifiedEventLogs_UnIdentifiedEventLogID",
                        column: x => x.UnIdentifiedEventLogID,
                        principalTable: "UnidentifiedEventLogs",
                        principalColumn: "UnIdentifiedEventLogID",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_AuthenticationData_PersonID",
                table: "AuthenticationData",
                column: "PersonID");

            migrationBuilder.CreateIndex(
                name: "IX_customer_OAuth2UserID",
                table: "customer",
                column: "OAuth2UserID");

            migrationBuilder.CreateIndex(
                name: "IX_Devices_CustomerID",
                table: "Devices",
                column: "CustomerID");

            migrationBuilder.CreateIndex(
                name: "IX_Devices_LocationID",
                table: "Devices",
                column: "LocationID");

            migrationBuilder.CreateIndex(
                name: "IX_Devices_OAuth2UserID",
                table: "Devices",
                column: "OAuth2UserID");

            migrationBuilder.CreateIndex(
                name: "IX_Devices_PersonID",
                table: "Devices",
                column: "PersonID");

            migrationBuilder.CreateIndex(
                name: "IX_Devices_UserGroupID",
                table: "Devices",
                column: "UserGroupID");

            migrationBuilder.CreateIndex(
                name: "IX_EventIdData_EventLogID",
                table: "EventIdData",
                column: "EventLogID");

            migrationBuilder.CreateIndex(
                name: "IX_EventIdData_PeripheralID",
                table: "EventIdData",
                column: "PeripheralID");

            migrationBuilder.CreateIndex(
                name: "IX_EventLogs_ChangedFromEventLogID",
                table: "EventLogs",
                column: "ChangedFromEventLogID");

            migrationBuilder.CreateIndex(
                name: "IX_EventLogs_DeviceID",
                table: "EventLogs",
                column: "DeviceID");

            migrationBuilder.CreateIndex(
                name: "IX_EventLogs_PersonID",
                table: "EventLogs",
                column: "PersonID");

            migrationBuilder.CreateIndex(
                name: "IX_EventLogs_TaskID",
                table: "EventLogs",
                column: "TaskID");

            migrationBuilder.CreateIndex(
                name: "IX_ExternalExecutables_peripheralConfigurationID",
                table: "ExternalExecutables",
                column: "peripheralConfigurationID");

            migrationBuilder.CreateIndex(
                name: "IX_PassAssignments_PassId",
                table: "PassAssignments",
                column: "PassId");

            migrationBuilder.CreateIndex(
                name: "IX_PassAssignments_PersonId",
                table: "PassAssignments",
                column: "PersonId");

            migrationBuilder.CreateIndex(
                name: "IX_PassIdData_PassId",
                table: "PassIdData",
                column: "PassId");

            migrationBuilder.CreateIndex(
                name: "IX_Peripherals_DeviceID",
                table: "Peripherals",
                column: "DeviceID");

            migrationBuilder.CreateIndex(
                name: "IX_Peripherals_peripheralConfigurationID",
                table: "Peripherals",
                column: "peripheralConfigurationID");

            migrationBuilder.CreateIndex(
                name: "IX_person_CustomerID",
                table: "person",
                column: "CustomerID");

            migrationBuilder.CreateIndex(
                name: "IX_person_OAuth2UserID",
                table: "person",
                column: "OAuth2UserID");

            migrationBuilder.CreateIndex(
                name: "IX_PhysicalLocations_CustomerID",
                table: "PhysicalLocations",
                column: "CustomerID");

            migrationBuilder.CreateIndex(
                name: "IX_RestrictedLocation_CustomerID",
                table: "RestrictedLocation",
                column: "CustomerID");

            migrationBuilder.CreateIndex(
                name: "IX_RestrictedLocation_PersonID",
                table: "RestrictedLocation",
                column: "PersonID");

            migrationBuilder.CreateIndex(
                name: "IX_RestrictedLocation_UserGroupID",
                table: "RestrictedLocation",
                column: "UserGroupID");

            migrationBuilder.CreateIndex(
                name: "IX_RosterItems_JobLocationID",
                table: "RosterItems",
                column: "JobLocationID");

            migrationBuilder.CreateIndex(
                name: "IX_RosterItems_PersonID",
                table: "RosterItems",
                column: "PersonID");

            migrationBuilder.CreateIndex(
                name: "IX_RosterItems_RosterID",
                table: "RosterItems",
                column: "RosterID");

            migrationBuilder.CreateIndex(
                name: "IX_RosterItems_ShiftID",
                table: "RosterItems",
                column: "ShiftID");

            migrationBuilder.CreateIndex(
                name: "IX_RosterItems_UserGroupID",
                table: "RosterItems",
                column: "UserGroupID");

            migrationBuilder.CreateIndex(
                name: "IX_Rosters_CustomerID",
                table: "Rosters",
                column: "CustomerID");

            migrationBuilder.CreateIndex(
                name: "IX_Tasks_CustomerID",
                table: "Tasks",
                column: "CustomerID");

            migrationBuilder.CreateIndex(
                name: "IX_UnidentifiedEventLogs_DeviceID",
                table: "UnidentifiedEventLogs",
                column: "DeviceID");

            migrationBuilder.CreateIndex(
                name: "IX_UnidentifiedEventLogs_PersonID",
                table: "UnidentifiedEventLogs",
                column: "PersonID");

            migrationBuilder.CreateIndex(
                name: "IX_UnIdentifiedIdData_PeripheralID",
                table: "UnIdentifiedIdData",
                column: "PeripheralID");

            migrationBuilder.CreateIndex(
                name: "IX_UnIdentifiedIdData_UnIdentifiedEventLogID",
                table: "UnIdentifiedIdData",
                column: "UnIdentifiedEventLogID");

            migrationBuilder.CreateIndex(
                name: "IX_UserGroupPeople_PersonID",
                table: "UserGroupPeople",
                column: "PersonID");

            migrationBuilder.CreateIndex(
                name: "IX_UserGroupPeople_UserGroupID",
                table: "UserGroupPeople",
                column: "UserGroupID");

            migrationBuilder.CreateIndex(
                name: "IX_UserGroups_CustomerID",
                table: "UserGroups",
                column: "CustomerID");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "UnIdentifiedIdData");

            migrationBuilder.DropTable(
                name: "EventIdData");

            migrationBuilder.DropTable(
                name: "UnidentifiedEventLogs");

            migrationBuilder.DropTable(
                name: "Peripherals");

            migrationBuilder.DropTable(
                name: "EventLogs");

            migrationBuilder.DropTable(
                name: "UserGroupPeople");

            migrationBuilder.DropTable(
                name: "RosterItems");

            migrationBuilder.DropTable(
                name: "RestrictedLocation");

            migrationBuilder.DropTable(
                name: "Devices");

            migrationBuilder.DropTable(
                name: "PassAssignments");

            migrationBuilder.DropTable(
                name: "AuthenticationData");

            migrationBuilder.DropTable(
                name: "UserGroups");

            migrationBuilder.DropTable(
                name: "Tasks");

            migrationBuilder.DropTable(
                name: "Rosters");

            migrationBuilder.DropTable(
                name: "PhysicalLocations");

            migrationBuilder.DropTable(
                name: "person");

            migrationBuilder.DropTable(
                name: "ExternalExecutables");

            migrationBuilder.DropTable(
                name: "PassIdData");

            migrationBuilder.DropTable(
                name: "customer");

            migrationBuilder.DropTable(
                name: "ServiceSettings");

            migrationBuilder.DropTable(
                name: "PeripheralConfigurations");

            migrationBuilder.DropTable(
                name: "Passes");

            migrationBuilder.DropTable(
                name: "oauth2user");
        }
    }
}
