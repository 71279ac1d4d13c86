using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Management;
using System.Runtime.CompilerServices;

// ReSharper disable RedundantAssignment

namespace NCheck.Core.Util
{
    /// <summary>   Inter process communication util. </summary>
    public static class InterProcessCommunicationUtil
    {
        /// <summary>   The logger. </summary>
        private static readonly NCheck.Core.LoggerUtil.ILogger logger;
        /// <summary>   The mutex. </summary>
        private static Mutex mutex;

        /// <summary>   Initializes the <see cref="InterProcessCommunicationUtil"/> class. </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static InterProcessCommunicationUtil()
        {
            logger = NCheck.Core.LoggerUtil.LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            mutex = new Mutex(false, "Mutex");
        }

        /// <summary>   Writes an object to the MMF. </summary>
        /// <param name="mmfFile">      The mmf file. </param>
        /// <param name="objectData">   Information describing the object. </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteObjectToMMF(string mmfFile, object objectData)
        {
            try
            {
                byte[] bytes = ObjectToByteArray(objectData);
                if (bytes != null)
                {
                    mutex.WaitOne();
                    try
                    {
                        using (var mmfFile1 = MemoryMappedFile.CreateFromFile(mmfFile, FileMode.Create, null, bytes.Length))
                        {
                            using (MemoryMappedViewAccessor accessor = mmfFile1.CreateViewAccessor(0, bytes.Length))
                            {
                                accessor.WriteArray(0, bytes, 0, bytes.Length);
                            }
                        }

                        mutex.ReleaseMutex();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                        mutex.ReleaseMutex();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>   Object to byte array. </summary>
        /// <param name="inputObject">  Object to read byte array. </param>
        /// <returns>   The byte array. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ObjectToByteArray(object inputObject)
        {
            try
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                MemoryStream ms = new MemoryStream();
                binaryFormatter.Serialize(ms, inputObject);
                {
                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>   Reads an object from the MMF file. </summary>
        /// <param name="mmfFile">  The MMF file. </param>
        /// <returns>   object from file. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object ReadObjectFromMMF(string mmfFile)
        {
            try
            {
                Mutex m = Mutex.OpenExisting("Mutex");
                m.WaitOne();
                try
                {
                    using (var mmf = MemoryMappedFile.CreateFromFile(mmfFile, FileMode.Open))
                    {
                        using (var accesor = mmf.CreateViewAccessor())
                        {
                            byte[] data = new byte[accesor.Capacity];
                            accesor.ReadArray(0, data, 0, data.Length);
                            m.ReleaseMutex();
                            return ByteArrayToObject(data);
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    m.ReleaseMutex();
                    return null;
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    m.ReleaseMutex();
                    return null;
                }
                finally
                {
                    m.Dispose();
                }
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return null;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>   Byte array to object. </summary>
        /// <param name="buffer">   Buffer for data. </param>
        /// <returns>   The object from buffer. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object ByteArrayToObject(byte[] buffer)
        {
            try
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter() { Binder = new PayLoadBinder() };
                MemoryStream ms = new MemoryStream(buffer);
                return binaryFormatter.Deserialize(ms);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        /// <summary>   Reads only the types that the programs write to the MMF: the payload, its session and an empty object. </summary>
        private sealed class PayLoadBinder : SerializationBinder
        {
            private static readonly Type[] types = { typeof(IPCPayLoad), typeof(SessionInfo), typeof(System.Collections.Generic.List<string>), typeof(string[]), typeof(object) };

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override Type BindToType(string assemblyName, string typeName)
            {
                return types.FirstOrDefault(t => t.FullName == typeName && t.Assembly.FullName == assemblyName) ?? throw new SerializationException("The MMF holds a type that no program writes: " + typeName);
            }
        }

        /// <summary>   Clears the MMF. </summary>
        /// <param name="mmfFile">  The MMF file. </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearMMF(string mmfFile)
        {
            WriteObjectToMMF(mmfFile, new object());
        }
    }
}
