using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using NCheckDatabase;
using System;

namespace NCheckDatabase.Migrations
{
    [DbContext(typeof(LocalDbContext))]
    [Migration("20191126025332_Update_To_Parameters_ExternalExecutable")]
    partial class Update_To_Parameters_ExternalExecutable
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.4-servicing-10062");

            modelBuilder.Entity("NCheck.Core.Model.AuditLog", b =>
                {
                    b.Property<long>("AuditLogId")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AfterAction");

                    b.Property<int>("AuditAction");

                    b.Property<string>("BeforeAction");

                    b.Property<DateTime>("CreatedAt");

                    b.Property<string>("Description");

                    b.Property<DateTime>("ModifiedAt");

                    b.Property<string>("Username")
                        .IsRequired();

                    b.HasKey("AuditLogId");

                    b.ToTable("AuditLogs");
                });

            modelBuilder.Entity("NCheck.Core.Model.AuthenticationData", b =>
                {
                    b.Property<long>("AuthenticationDataID")
                        .ValueGeneratedOnAdd();

                    b.Property<byte[]>("Image");

                    b.Property<bool>("IsDeleted");

                    b.Property<int>("Modality");

                    b.Property<long>("PersonID");

                    b.Property<int>("Status");

                    b.Property<string>("StrData");

                    b.Property<string>("SystemId");

                    b.Property<byte[]>("Template");

                    b.HasKey("AuthenticationDataID");

                    b.HasIndex("PersonID");

                    b.ToTable("AuthenticationData");
                });

            modelBuilder.Entity("NCheck.Core.Model.Customer", b =>
                {
                    b.Property<long>("CustomerID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Address1");

                    b.Property<string>("Address2");

                    b.Property<string>("City");

                    b.Property<string>("Comment");

                    b.Property<string>("Company");

                    b.Property<string>("Country");

                    b.Property<DateTime>("CreatedAt");

                    b.Property<int>("CustomerType");

                    b.Property<string>("Email");

                    b.Property<string>("MobileNo");

                    b.Property<DateTime>("ModifiedAt");

                    b.Property<string>("Name");

                    b.Property<long>("OAuth2UserID");

                    b.Property<string>("Password");

                    b.Property<string>("PhoneNo");

                    b.Property<long>("SignupCustomerId");

                    b.Property<string>("StateProvinceRegion");

                    b.Property<byte[]>("Thumbnail");

                    b.Property<string>("VerificationCode");

                    b.Property<string>("ZipOrPostalCode");

                    b.HasKey("CustomerID");

                    b.HasIndex("OAuth2UserID");

                    b.ToTable("customer");
                });

            modelBuilder.Entity("NCheck.Core.Model.Device", b =>
                {
                    b.Property<long>("DeviceID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("AppVersion");

                    b.Property<string>("Application");

                    b.Property<bool>("Blocked");

                    b.Property<long>("CustomerID");

                    b.Property<string>("Description");

                    b.Property<string>("DeviceCode");

                    b.Property<string>("DeviceMode");

                    b.Property<string>("DevicePassword");

                    b.Property<string>("DeviceUserName");

                    b.Property<string>("HardwareId");

                    b.Property<string>("NetworkId");

                    b.Property<long?>("OAuth2UserID");

                    b.Property<string>("OperatingSystem");

                    b.Property<string>("OsVersion");

                    b.Property<long?>("PersonID");

                    b.Property<int>("Status");

                    b.Property<long?>("UserGroupID");

                    b.HasKey("DeviceID");

                    b.HasIndex("CustomerID");

                    b.HasIndex("OAuth2UserID");

                    b.HasIndex("PersonID");

                    b.HasIndex("UserGroupID");

                    b.ToTable("Devices");
                });

            modelBuilder.Entity("NCheck.Core.Model.EventIdData", b =>
                {
                    b.Property<long>("EventIdDataID")
                        .ValueGeneratedOnAdd();

                    b.Property<byte[]>("Attributes");

                    b.Property<long>("EventLogID");

                    b.Property<long?>("PeripheralID");

                    b.Property<int>("PeripheralType");

                    b.Property<byte[]>("RawData");

                    b.Property<byte[]>("TemplateData");

                    b.HasKey("EventIdDataID");

                    b.HasIndex("EventLogID");

                    b.HasIndex("PeripheralID");

                    b.ToTable("EventIdData");
                });

            modelBuilder.Entity("NCheck.Core.Model.EventLog", b =>
                {
                    b.Property<long>("EventLogID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Address");

                    b.Property<long?>("ChangedFromEventLogID");

                    b.Property<DateTime>("CreatedAt");

                    b.Property<string>("Description");

                    b.Property<long>("DeviceID");

                    b.Property<int>("EventOrigin");

                    b.Property<DateTime>("EventTime");

                    b.Property<DateTime>("EventTimeLocal");

                    b.Property<long>("EventTimeZone");

                    b.Property<int>("EventType");

                    b.Property<int>("EventlogStatus");

                    b.Property<bool>("IsDeleted");

                    b.Property<bool>("IsLimitOT");

                    b.Property<bool>("IsOtEnabled");

                    b.Property<double>("Latitude");

                    b.Property<double>("Longitude");

                    b.Property<long?>("MaxOT");

                    b.Property<DateTime>("ModifiedAt");

                    b.Property<long?>("NextEventID");

                    b.Property<long?>("OtSpanSeconds");

                    b.Property<DateTime?>("OtStart");

                    b.Property<long>("PersonID");

                    b.Property<long?>("PreviousEventID");

                    b.Property<long>("ShiftSpanSeconds");

                    b.Property<DateTime>("ShiftStart");

                    b.Property<long?>("TaskID");

                    b.Property<long>("WorkHours");

                    b.HasKey("EventLogID");

                    b.HasIndex("ChangedFromEventLogID");

                    b.HasIndex("DeviceID");

                    b.HasIndex("PersonID");

                    b.HasIndex("TaskID");

                    b.ToTable("EventLogs");
                });

            modelBuilder.Entity("NCheck.Core.Model.ExternalExecutable", b =>
                {
                    b.Property<string>("ExternalExecutableID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ExecutablePath");

                    b.Property<string>("Name");

                    b.Property<string>("Parameters");

                    b.Property<int>("Status");

                    b.Property<int>("TriggerOn");

                    b.Property<long?>("peripheralConfigurationID");

                    b.HasKey("ExternalExecutableID");

                    b.HasIndex("peripheralConfigurationID");

                    b.ToTable("ExternalExecutables");
                });

            modelBuilder.Entity("NCheck.Core.Model.OAuth2User", b =>
                {
                    b.Property<long>("OAuth2UserID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Password");

                    b.Property<string>("UserName");

                    b.HasKey("OAuth2UserID");

                    b.ToTable("oauth2user");
                });

            modelBuilder.Entity("NCheck.Core.Model.Peripheral", b =>
                {
                    b.Property<long>("PeripheralID")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("BaudRate");

                    b.Property<int>("CommInterface");

                    b.Property<long>("CurrentMediaFormatId");

                    b.Property<long>("DataBits");

                    b.Property<long>("DeviceID");

                    b.Property<bool>("IsConnected");

                    b.Property<int>("Parity");

                    b.Property<string>("PeripheralCode");

                    b.Property<string>("PeripheralName");

                    b.Property<int>("PeripheralType");

                    b.Property<bool>("PeripheralTypeEditable");

                    b.Property<int>("Status");

                    b.Property<int>("StopBits");

                    b.Property<long?>("peripheralConfigurationID");

                    b.HasKey("PeripheralID");

                    b.HasIndex("DeviceID");

                    b.HasIndex("peripheralConfigurationID");

                    b.ToTable("Peripherals");
                });

            modelBuilder.Entity("NCheck.Core.Model.PeripheralConfiguration", b =>
                {
                    b.Property<long>("peripheralConfigurationID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ConfigurationName");

                    b.Property<string>("Description");

                    b.Property<int>("Events");

                    b.Property<int>("Mode");

                    b.HasKey("peripheralConfigurationID");

                    b.ToTable("PeripheralConfigurations");
                });

            modelBuilder.Entity("NCheck.Core.Model.Person", b =>
                {
                    b.Property<long>("PersonID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Address1");

                    b.Property<string>("Address2");

                    b.Property<string>("Barcode");

                    b.Property<bool>("Blocked");

                    b.Property<string>("City");

                    b.Property<string>("Country");

                    b.Property<DateTime>("CreatedAt");

                    b.Property<long?>("CustomerID");

                    b.Property<string>("EMail");

                    b.Property<string>("EmployeeCode");

                    b.Property<string>("FirstName");

                    b.Property<bool>("IsAdmin");

                    b.Property<bool>("IsDeleted");

                    b.Property<string>("LastName");

                    b.Property<DateTime>("ModifiedAt");

                    b.Property<long?>("OAuth2UserID");

                    b.Property<string>("RFIDCode");

                    b.Property<string>("State");

                    b.Property<int>("SyncStatus");

                    b.Property<string>("SystemId");

                    b.Property<string>("Telephone");

                    b.Property<string>("ZipCode");

                    b.Property<byte[]>("thumbnail");

                    b.HasKey("PersonID");

                    b.HasIndex("CustomerID");

                    b.HasIndex("OAuth2UserID");

                    b.ToTable("person");
                });

            modelBuilder.Entity("NCheck.Core.Model.RestrictedLocation", b =>
                {
                    b.Property<long>("RestrictedLocationID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Address");

                    b.Property<bool>("AllowBypass");

                    b.Property<DateTime>("CreatedAt");

                    b.Property<long>("CustomerID");

                    b.Property<string>("Description");

                    b.Property<double>("Latitude");

                    b.Property<double>("Longitude");

                    b.Property<DateTime>("ModifiedAt");

                    b.Property<string>("Name");

                    b.Property<long>("PersonID");

                    b.Property<long>("Radius");

                    b.Property<long>("UserGroupID");

                    b.HasKey("RestrictedLocationID");

                    b.HasIndex("CustomerID");

                    b.HasIndex("PersonID");

                    b.HasIndex("UserGroupID");

                    b.ToTable("RestrictedLocation");
                });

            modelBuilder.Entity("NCheck.Core.Model.Roster", b =>
                {
                    b.Property<long>("RosterID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("CreatedAt");

                    b.Property<long>("CustomerID");

                    b.Property<DateTime?>("DeletedDate");

                    b.Property<DateTime?>("EndDate");

                    b.Property<DateTime>("ModifiedAt");

                    b.Property<int>("Repetition");

                    b.Property<string>("RosterName");

                    b.Property<int>("RosterType");

                    b.Property<DateTime>("StartDate");

                    b.Property<string>("SystemId");

                    b.HasKey("RosterID");

                    b.HasIndex("CustomerID");

                    b.ToTable("Rosters");
                });

            modelBuilder.Entity("NCheck.Core.Model.RosterItem", b =>
                {
                    b.Property<long>("RosterItemID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("CreatedAt");

                    b.Property<int>("DayNumber");

                    b.Property<DateTime?>("DeletedDate");

                    b.Property<DateTime>("ModifiedAt");

                    b.Property<long?>("PersonID");

                    b.Property<long>("RosterID");

                    b.Property<long>("ShiftID");

                    b.Property<string>("SystemId");

                    b.Property<long?>("UserGroupID");

                    b.HasKey("RosterItemID");

                    b.HasIndex("PersonID");

                    b.HasIndex("RosterID");

                    b.HasIndex("ShiftID");

                    b.HasIndex("UserGroupID");

                    b.ToTable("RosterItems");
                });

            modelBuilder.Entity("NCheck.Core.Model.ServiceSetting", b =>
                {
                    b.Property<long>("ServiceSettingID")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Key");

                    b.Property<string>("Value");

                    b.HasKey("ServiceSettingID");

                    b.ToTable("ServiceSettings");
                });

            modelBuilder.Entity("NCheck.Core.Model.Shift", b =>
                {
                    b.Property<long>("TaskID")
                        .ValueGeneratedOnAdd();

                    b.Property<long?>("CheckinEnd");

                    b.Property<long?>("CheckinStart");

                    b.Property<DateTime>("CreatedAt");

                    b.Property<long>("CustomerID");

                    b.Property<string>("Description");

                    b.Property<long>("EndTimeSeconds");

                    b.Property<bool>("IsDeleted");

                    b.Property<bool>("LimitOT");

                    b.Property<long?>("MaxOT");

                    b.Property<DateTime>("ModifiedAt");

                    b.Property<string>("Name");

                    b.Property<long?>("OTEnd");

                    b.Property<long?>("OTStart");

                    b.Property<bool>("RedlineEnabled");

                    b.Property<bool>("RestrictCheckin");

                    b.Property<bool>("RestrictCheckout");

                    b.Property<bool>("RestrictOT");

                    b.Property<long>("StartTimeSeconds");

                    b.Property<string>("SystemId");

                    b.Property<long>("WorkHours");

                    b.Property<long>("redLine");

                    b.Property<long?>("СheckoutEnd");

                    b.Property<long?>("СheckoutStart");

                    b.HasKey("TaskID");

                    b.HasIndex("CustomerID");

                    b.ToTable("Tasks");
                });

            modelBuilder.Entity("NCheck.Core.Model.UnIdentifiedEventLog", b =>
                {
                    b.Property<long>("UnIdentifiedEventLogID")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("CustomerID");

                    b.Property<long>("DeviceID");

                    b.Property<int>("ErrorEventType");

                    b.Property<bool>("IsDeleted");

                    b.Property<int>("Modality");

                    b.Property<long?>("PersonID");

                    b.Property<DateTime>("ServerTime");

                    b.Property<int>("TimeZone");

                    b.Property<long?>("UserGroupID");

                    b.Property<string>("address");

                    b.Property<string>("latitude");

                    b.Property<string>("longitude");

                    b.Property<DateTime>("timeLocal");

                    b.HasKey("UnIdentifiedEventLogID");

                    b.HasIndex("DeviceID");

                    b.HasIndex("PersonID");

                    b.ToTable("UnidentifiedEventLogs");
                });

            modelBuilder.Entity("NCheck.Core.Model.UnIdentifiedIdData", b =>
                {
                    b.Property<long>("UnidentifiedIdDataID")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("IdDataSubType");

                    b.Property<long>("PeripheralID");

                    b.Property<byte[]>("RawData");

                    b.Property<byte[]>("TemplateData");

                    b.Property<long>("UnIdentifiedEventLogID");

                    b.HasKey("UnidentifiedIdDataID");

                    b.HasIndex("PeripheralID");

                    b.HasIndex("UnIdentifiedEventLogID");

                    b.ToTable("UnIdentifiedIdData");
                });

            modelBuilder.Entity("NCheck.Core.Model.UserGroup", b =>
                {
                    b.Property<long>("UserGroupID")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("CreatedAt");

                    b.Property<long>("CustomerID");

                    b.Property<string>("Description");

                    b.Property<string>("GroupCode");

                    b.Property<DateTime>("ModifiedAt");

                    b.HasKey("UserGroupID");

                    b.HasIndex("CustomerID");

                    b.ToTable("UserGroups");
                });

            modelBuilder.Entity("NCheck.Core.Model.UserGroupPerson", b =>
                {
                    b.Property<long>("UserGroupPersonID")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("PersonID");

                    b.Property<long>("UserGroupID");

                    b.HasKey("UserGroupPersonID");

                    b.HasIndex("PersonID");

                    b.HasIndex("UserGroupID");

                    b.ToTable("UserGroupPeople");
                });

            modelBuilder.Entity("NCheck.Core.Model.AuthenticationData", b =>
                {
                    b.HasOne("NCheck.Core.Model.Person", "Person")
                        .WithMany("AuthenticationData")
                        .HasForeignKey("PersonID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("NCheck.Core.Model.Customer", b =>
                {
                    b.HasOne("NCheck.Core.Model.OAuth2User", "OAuth2User")
                        .WithMany()
                        .HasForeignKey("OAuth2UserID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("NCheck.Core.Model.Device", b =>
                {
                    b.HasOne("NCheck.Core.Model.Customer", "Customer")
                        .WithMany()
                        .HasForeignKey("CustomerID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.OAuth2User", "OAuth2User")
                        .WithMany()
                        .HasForeignKey("OAuth2UserID");

                    b.HasOne("NCheck.Core.Model.Person", "Person")
                        .WithMany()
                        .HasForeignKey("PersonID");

                    b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                        .WithMany()
                        .HasForeignKey("UserGroupID");
                });

            modelBuilder.Entity("NCheck.Core.Model.EventIdData", b =>
                {
                    b.HasOne("NCheck.Core.Model.EventLog", "EventLog")
                        .WithMany("EventLogData")
                        .HasForeignKey("EventLogID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.Peripheral", "Peripheral")
                        .WithMany()
                        .HasForeignKey("PeripheralID");
                });

            modelBuilder.Entity("NCheck.Core.Model.EventLog", b =>
                {
                    b.HasOne("NCheck.Core.Model.EventLog", "ChangedFrom")
                        .WithMany()
                        .HasForeignKey("ChangedFromEventLogID");

                    b.HasOne("NCheck.Core.Model.Device", "Device")
                        .WithMany()
                        .HasForeignKey("DeviceID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.Person", "Person")
                        .WithMany()
                        .HasForeignKey("PersonID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.Shift", "Task")
                        .WithMany()
                        .HasForeignKey("TaskID");
                });

            modelBuilder.Entity("NCheck.Core.Model.ExternalExecutable", b =>
                {
                    b.HasOne("NCheck.Core.Model.PeripheralConfiguration", "PeripheralConfiguration")
                        .WithMany("ExternalExecutableList")
                        .HasForeignKey("peripheralConfigurationID");
                });

            modelBuilder.Entity("NCheck.Core.Model.Peripheral", b =>
                {
                    b.HasOne("NCheck.Core.Model.Device", "Device")
                        .WithMany("Peripherals")
                        .HasForeignKey("DeviceID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.PeripheralConfiguration", "PeripheralConfiguration")
                        .WithMany()
                        .HasForeignKey("peripheralConfigurationID");
                });

            modelBuilder.Entity("NCheck.Core.Model.Person", b =>
                {
                    b.HasOne("NCheck.Core.Model.Customer", "Customer")
                        .WithMany()
                        .HasForeignKey("CustomerID");

                    b.HasOne("NCheck.Core.Model.OAuth2User", "OAuth2User")
                        .WithMany("People")
                        .HasForeignKey("OAuth2UserID");
                });

            modelBuilder.Entity("NCheck.Core.Model.RestrictedLocation", b =>
                {
                    b.HasOne("NCheck.Core.Model.Customer", "Customer")
                        .WithMany()
                        .HasForeignKey("CustomerID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.Person", "Person")
                        .WithMany("RestrictedLocations")
                        .HasForeignKey("PersonID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                        .WithMany("RestrictedLocations")
                        .HasForeignKey("UserGroupID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("NCheck.Core.Model.Roster", b =>
                {
                    b.HasOne("NCheck.Core.Model.Customer", "Customer")
                        .WithMany()
                        .HasForeignKey("CustomerID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("NCheck.Core.Model.RosterItem", b =>
                {
                    b.HasOne("NCheck.Core.Model.Person", "Person")
                        .WithMany()
                        .HasForeignKey("PersonID");

                    b.HasOne("NCheck.Core.Model.Roster", "Roster")
                        .WithMany()
                        .HasForeignKey("RosterID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.Shift", "Task")
                        .WithMany()
                        .HasForeignKey("ShiftID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                        .WithMany()
                        .HasForeignKey("UserGroupID");
                });

            modelBuilder.Entity("NCheck.Core.Model.Shift", b =>
                {
                    b.HasOne("NCheck.Core.Model.Customer", "Customer")
                        .WithMany()
                        .HasForeignKey("CustomerID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("NCheck.Core.Model.UnIdentifiedEventLog", b =>
                {
                    b.HasOne("NCheck.Core.Model.Device", "Device")
                        .WithMany()
                        .HasForeignKey("DeviceID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.Person", "Person")
                        .WithMany()
                        .HasForeignKey("PersonID");
                });

            modelBuilder.Entity("NCheck.Core.Model.UnIdentifiedIdData", b =>
                {
                    b.HasOne("NCheck.Core.Model.Peripheral", "Peripheral")
                        .WithMany()
                        .HasForeignKey("PeripheralID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.UnIdentifiedEventLog", "UnIdentifiedEventLog")
                        .WithMany("UnIdentifiedIdData")
                        .HasForeignKey("UnIdentifiedEventLogID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("NCheck.Core.Model.UserGroup", b =>
                {
                    b.HasOne("NCheck.Core.Model.Customer", "Customer")
                        .WithMany("UserGroups")
                        .HasForeignKey("CustomerID")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("NCheck.Core.Model.UserGroupPerson", b =>
                {
                    b.HasOne("NCheck.Core.Model.Person", "Person")
                        .WithMany("UserGroupPeople")
                        .HasForeignKey("PersonID")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("NCheck.Core.Model.UserGroup", "UserGroup")
                        .WithMany("UserGroupPeople")
                        .HasForeignKey("UserGroupID")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
