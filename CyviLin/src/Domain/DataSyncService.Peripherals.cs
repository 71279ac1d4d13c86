/*
 * Replaces the local database's peripheral configuration and peripheral records with data supplied
 * by the caller, inside one database transaction. It first marks the current device's peripherals
 * as disconnected and deletes every stored configuration together with its external executables.
 * It then stores a copy of the given configuration, links it to the device, and adds or updates
 * each given peripheral by its code. Any failure rolls the transaction back, logs the error and
 * makes the method return false.
 */
using Microsoft.EntityFrameworkCore;
using NCheck.Core.Model;
using NCheck.Core.Service;
using NCheckDatabase;
using NCheckDatabase.Utils;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyviLin.Domain
{
    public partial class DataSyncService
    {
        private bool UpdatePeripheralsAndConfigurations(List<Peripheral> peripherals, PeripheralConfiguration configuration)
        {
            // Settings come from the Prism container and also supply the database path used below.
            Settings settings = ContainerLocator.Container.Resolve<INCheckSettings>().Settings;
            if (settings.RegistrationInfo == null)
            {
                // Without registration info the method does nothing to the database and reports
                // failure, without logging.
                return false;
            }

            logger.Info("Updating peripherals and configurations");
            // Stays true only when the commit is reached; both catch blocks reset it.
            bool isSuccess = true;
            try
            {
                using LocalDbContext dbContext = new LocalDbContext(DbHelper.GetCurrentDbPath(clientInfo, settings), clientInfo.Application);

               

                // Every SaveChanges below runs inside this transaction, so nothing is kept unless
                // the commit is reached.
                using var transaction = dbContext.Database.BeginTransaction();
                try
                {
                    // get device
                    Device? device = dbContext.Devices.FirstOrDefault();
                    // set all peripherals of device false
                    foreach (Peripheral peripheral in dbContext.Peripherals.ToList().Where(p => p.Device == device))
                    {
                        // All peripherals are loaded and then filtered in memory, so only those
                        // linked to the first device are marked disconnected; the loop below sets
                        // the flag again for peripherals present in the new list.
                        peripheral.IsConnected = false;
                    }
                    // remove all peripheral configurations and their external executables
                    List<PeripheralConfiguration> pConfigs = dbContext.PeripheralConfigurations.Include("ExternalExecutableList").ToList();
                    foreach (PeripheralConfiguration pConfig in pConfigs)
                    {
                        // Executables are looked up by configuration ID and removed before their
                        // configuration, so none still refers to it when it is deleted.
                        List<ExternalExecutable> exeList = dbContext.ExternalExecutables.Where(x => x.PeripheralConfiguration.peripheralConfigurationID == pConfig.peripheralConfigurationID).ToList();
                        foreach (ExternalExecutable exe in exeList)
                        {
                            dbContext.ExternalExecutables.Remove(exe);
                        }
                        dbContext.Remove(pConfig);
                        dbContext.SaveChanges();
                    }

                    //Add peripheral configuration and external exe 
                    if (configuration != null)
                    {
                        // A new entity is built from the incoming values rather than adding the
                        // passed object, so its key and executable list are not reused.
                        PeripheralConfiguration savedConfig = dbContext.PeripheralConfigurations.Add(new PeripheralConfiguration
                        {
                            ConfigurationName = configuration.ConfigurationName,
                            Description = configuration.Description,
                            Events = configuration.Events,
                            Mode = configuration.Mode
                        }).Entity;

                        // Each executable is copied and attached to the new configuration, not to
                        // the caller's instance.
                        foreach (ExternalExecutable exe in configuration.ExternalExecutableList)
                        {
                            dbContext.ExternalExecutables.Add(new ExternalExecutable
                            {
                                Name = exe.Name,
                                PeripheralConfiguration = savedConfig,
                                ExecutablePath = exe.ExecutablePath,
                                TriggerOn = exe.TriggerOn,
                                Parameters = exe.Parameters
                            });
                        }
                        // This save gives savedConfig its generated key, which the device link
                        // below reads.
                        dbContext.SaveChanges();

                        // add peripheral configuration to device
                        device.peripheralConfigurationID = savedConfig.peripheralConfigurationID;
                        dbContext.SaveChanges();
                    }

                    if (peripherals != null)
                    {
                        foreach (Peripheral peripheral in peripherals)
                        {
                            // Matching is by PeripheralCode across all stored peripherals, not
                            // only those of this device.
                            Peripheral? existing = dbContext.Peripherals.FirstOrDefault(x => x.PeripheralCode == peripheral.PeripheralCode);

                            // A new peripheral is attached to the device; an existing one keeps
                            // its current device and has its connection flag, name, status and
                            // type overwritten.
                            if (existing == null)
                            {
                                // Add peripheral
                                dbContext.Peripherals.Add(new Peripheral
                                {
                                    PeripheralCode = peripheral.PeripheralCode,
                                    Device = device,
                                    IsConnected = peripheral.IsConnected,
                                    PeripheralName = peripheral.PeripheralName,
                                    PeripheralType = peripheral.PeripheralType,
                                    Status = peripheral.Status
                                });
                                dbContext.SaveChanges();
                            }
                            else
                            {
                                // Update Peripheral
                                existing.IsConnected = peripheral.IsConnected;
                                existing.PeripheralName = peripheral.PeripheralName;
                                existing.Status = peripheral.Status;
                                existing.PeripheralType = peripheral.PeripheralType;
                                dbContext.SaveChanges();
                            }
                        }

                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    isSuccess = false;
                    logger.Error("Offline update peripherals from clent to server failed");
                    logger.Error(ex);
                    // Rolling back discards every deletion, insertion and update made since the
                    // transaction began.
                    transaction.Rollback();
                }
            }
            catch (Exception ex)
            {
                // Reached when opening the context or starting the transaction fails, or when the
                // rollback itself throws.
                isSuccess = false;
                logger.Error(ex);
            }
            logger.Info("Updating peripherals and configurations finished");
            return isSuccess;
        }

    }
}
