// Stand-in for the biometric SDK's templates (namespace Neurotec.Biometrics). A record holds the
// grey levels of the image it was made from, averaged over a 16 x 16 grid. Saved, a template is:
// "NTPL", the record count (Int32), then per record its type (byte: 1 face, 2 finger, 3 iris),
// its length (Int32) and its bytes. Two records of one type score by how close their grids are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Neurotec.Collections.ObjectModel;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
    public sealed class NLRecord
    {
        internal NLRecord(byte[] data) { Data = data; }
        internal byte[] Data { get; }
    }

    public sealed class NFRecord
    {
        internal NFRecord(byte[] data) { Data = data; }
        internal byte[] Data { get; }
    }

    public sealed class NERecord
    {
        internal NERecord(byte[] data) { Data = data; }
        internal byte[] Data { get; }
    }

    public sealed class NLTemplate
    {
        public NCollection<NLRecord> Records { get; } = new NCollection<NLRecord>();
    }

    public sealed class NFTemplate
    {
        public NCollection<NFRecord> Records { get; } = new NCollection<NFRecord>();
    }

    public sealed class NETemplate
    {
        public NCollection<NERecord> Records { get; } = new NCollection<NERecord>();
    }

    public sealed class NTemplate : IDisposable
    {
        internal const int GridSide = 16;
        internal const int MaximalScore = 1000;
        // Mean grey difference per cell at which two records stop matching.
        private const double Tolerance = 8.0;
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("NTPL");

        public NTemplate()
        {
        }

        public NTemplate(byte[] buffer)
        {
            using (var reader = new BinaryReader(new MemoryStream(buffer)))
            {
                if (buffer.Length < 8 || !reader.ReadBytes(4).SequenceEqual(Magic))
                {
                    throw new ArgumentException("The buffer holds no template.", nameof(buffer));
                }
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var type = (NBiometricType)(1 << (reader.ReadByte() - 1));
                    int length = reader.ReadInt32();
                    byte[] data = reader.ReadBytes(length);
                    if (data.Length != length)
                    {
                        throw new ArgumentException("The template is cut short.", nameof(buffer));
                    }
                    AddRecord(type, data);
                }
            }
        }

        public NLTemplate Faces { get; set; }

        public NFTemplate Fingers { get; set; }

        public NETemplate Irises { get; set; }

        public NBuffer Save()
        {
            var records = GetRecords().ToList();
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(Magic);
                writer.Write(records.Count);
                foreach (var record in records)
                {
                    writer.Write((byte)(record.Type == NBiometricType.Face ? 1 : record.Type == NBiometricType.Finger ? 2 : 3));
                    writer.Write(record.Data.Length);
                    writer.Write(record.Data);
                }
                writer.Flush();
                return new NBuffer(stream.ToArray());
            }
        }

        internal void AddRecord(NBiometricType type, byte[] data)
        {
            switch (type)
            {
                case NBiometricType.Face:
                    (Faces ?? (Faces = new NLTemplate())).Records.Add(new NLRecord(data));
                    break;
                case NBiometricType.Finger:
                    (Fingers ?? (Fingers = new NFTemplate())).Records.Add(new NFRecord(data));
                    break;
                case NBiometricType.Iris:
                    (Irises ?? (Irises = new NETemplate())).Records.Add(new NERecord(data));
                    break;
                default:
                    throw new ArgumentException("Unknown record type.", nameof(type));
            }
        }

        internal IEnumerable<(NBiometricType Type, byte[] Data)> GetRecords()
        {
            var faces = Faces?.Records.Select(x => (NBiometricType.Face, x.Data)) ?? Enumerable.Empty<(NBiometricType, byte[])>();
            var fingers = Fingers?.Records.Select(x => (NBiometricType.Finger, x.Data)) ?? Enumerable.Empty<(NBiometricType, byte[])>();
            var irises = Irises?.Records.Select(x => (NBiometricType.Iris, x.Data)) ?? Enumerable.Empty<(NBiometricType, byte[])>();
            return faces.Concat(fingers).Concat(irises);
        }

        internal bool IsEmpty => !GetRecords().Any();

        // The best score of any two records of the same type; 0 when none are alike.
        internal static int Match(NTemplate first, NTemplate second)
        {
            int best = 0;
            foreach (var a in first.GetRecords())
            {
                foreach (var b in second.GetRecords().Where(x => x.Type == a.Type && x.Data.Length == a.Data.Length))
                {
                    double difference = 0;
                    for (int i = 0; i < a.Data.Length; i++)
                    {
                        difference += Math.Abs(a.Data[i] - b.Data[i]);
                    }
                    difference /= Math.Max(1, a.Data.Length);
                    int score = difference >= Tolerance ? 0 : (int)Math.Round(MaximalScore * (Tolerance - difference) / Tolerance);
                    best = Math.Max(best, score);
                }
            }
            return best;
        }

        public void Dispose()
        {
        }
    }
}
