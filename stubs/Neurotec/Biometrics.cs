// Stand-in for the biometric SDK's subjects and their faces, fingers and irises (namespace
// Neurotec.Biometrics). Extraction finds one object in every image: the whole picture.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Neurotec.Collections.ObjectModel;
using Neurotec.Images;

namespace Neurotec.Biometrics
{
    public abstract class NBiometric : INotifyPropertyChanged, IDisposable
    {
        private NImage _image;
        private NBiometricStatus _status;

        public event PropertyChangedEventHandler PropertyChanged;

        public NImage Image
        {
            get { return _image; }
            set { _image = value; OnPropertyChanged(nameof(Image)); }
        }

        public NBiometricStatus Status
        {
            get { return _status; }
            internal set { _status = value; OnPropertyChanged(nameof(Status)); }
        }

        public bool HasMoreSamples { get; set; }

        public NBiometricCaptureOptions CaptureOptions { get; set; }

        internal abstract NBiometricType BiometricType { get; }

        public void Reset()
        {
            ClearObjects();
            Status = NBiometricStatus.None;
        }

        internal abstract void ClearObjects();

        internal abstract void SetObject(NTemplate template);

        internal abstract IEnumerable<NTemplate> GetTemplates();

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
        }
    }

    public abstract class NBiometricAttributes : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public NBiometricStatus Status { get; internal set; }

        public NTemplate Template { get; internal set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public sealed class NLAttributes : NBiometricAttributes
    {
        // The value the SDK gives for an attribute it did not determine; this stand-in determines none.
        private const byte NotDetermined = 254;

        private Rectangle _boundingRect;

        // Set once the face is found in the image, as the SDK reports each attribute it determines.
        public Rectangle BoundingRect
        {
            get { return _boundingRect; }
            internal set { _boundingRect = value; OnPropertyChanged(nameof(BoundingRect)); }
        }

        public float Yaw { get; internal set; }

        public float Roll { get; internal set; }

        public float LivenessTargetYaw { get; internal set; }

        public NLivenessAction LivenessAction { get; internal set; }

        public NIcaoWarnings IcaoWarnings { get; internal set; }

        public byte GetAttributeValue(NBiometricAttributeId attributeId)
        {
            return NotDetermined;
        }
    }

    public sealed class NFAttributes : NBiometricAttributes
    {
    }

    public sealed class NEAttributes : NBiometricAttributes
    {
    }

    public sealed class NFace : NBiometric
    {
        public NCollection<NLAttributes> Objects { get; } = new NCollection<NLAttributes>();

        internal override NBiometricType BiometricType => NBiometricType.Face;

        internal override void ClearObjects() => Objects.Clear();

        internal override void SetObject(NTemplate template)
        {
            Objects.Clear();
            var face = new NLAttributes { Status = NBiometricStatus.Ok, Template = template };
            Objects.Add(face);
            face.BoundingRect = new Rectangle(0, 0, (int)Image.Width, (int)Image.Height);
        }

        internal override IEnumerable<NTemplate> GetTemplates() => Objects.Select(x => x.Template);
    }

    public sealed class NFinger : NBiometric
    {
        public NFPosition Position { get; set; }

        public NCollection<NFAttributes> Objects { get; } = new NCollection<NFAttributes>();

        internal override NBiometricType BiometricType => NBiometricType.Finger;

        internal override void ClearObjects() => Objects.Clear();

        internal override void SetObject(NTemplate template)
        {
            Objects.Clear();
            Objects.Add(new NFAttributes { Status = NBiometricStatus.Ok, Template = template });
        }

        internal override IEnumerable<NTemplate> GetTemplates() => Objects.Select(x => x.Template);
    }

    public sealed class NIris : NBiometric
    {
        public NEPosition Position { get; set; }

        public NCollection<NEAttributes> Objects { get; } = new NCollection<NEAttributes>();

        internal override NBiometricType BiometricType => NBiometricType.Iris;

        internal override void ClearObjects() => Objects.Clear();

        internal override void SetObject(NTemplate template)
        {
            Objects.Clear();
            Objects.Add(new NEAttributes { Status = NBiometricStatus.Ok, Template = template });
        }

        internal override IEnumerable<NTemplate> GetTemplates() => Objects.Select(x => x.Template);
    }

    public sealed class NMatchingResult
    {
        internal NMatchingResult(string id, int score)
        {
            Id = id;
            Score = score;
        }

        public string Id { get; }

        public int Score { get; }
    }

    public sealed class NSubject : IDisposable
    {
        private NTemplate _template;

        public string Id { get; set; }

        public NCollection<NFace> Faces { get; } = new NCollection<NFace>();

        public NCollection<NFinger> Fingers { get; } = new NCollection<NFinger>();

        public NCollection<NIris> Irises { get; } = new NCollection<NIris>();

        public NCollection<NMatchingResult> MatchingResults { get; } = new NCollection<NMatchingResult>();

        public static NSubject FromMemory(byte[] buffer)
        {
            return new NSubject { _template = new NTemplate(buffer) };
        }

        public void Clear()
        {
            Faces.Clear();
            Fingers.Clear();
            Irises.Clear();
            MatchingResults.Clear();
            _template = null;
        }

        internal IEnumerable<NBiometric> Biometrics => Faces.Cast<NBiometric>().Concat(Fingers).Concat(Irises);

        // The template loaded into the subject, else the records of all its extracted objects.
        internal NTemplate GetTemplate()
        {
            if (_template != null)
            {
                return _template;
            }
            var template = new NTemplate();
            foreach (var part in Biometrics.SelectMany(x => x.GetTemplates()).Where(x => x != null))
            {
                foreach (var record in part.GetRecords())
                {
                    template.AddRecord(record.Type, record.Data);
                }
            }
            return template;
        }

        public void Dispose()
        {
        }
    }
}
