// Stand-in for the biometric SDK's engine (namespace Neurotec.Biometrics): makes templates from
// the images of a subject's faces, fingers and irises, and enrols, identifies, verifies and
// deletes templates in a gallery held in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Neurotec.Collections.ObjectModel;

namespace Neurotec.Biometrics
{
    public sealed class NBiometricTask : IDisposable
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        internal NBiometricTask(NBiometricOperations operations)
        {
            Operations = operations;
        }

        internal NBiometricOperations Operations { get; }

        public NCollection<NSubject> Subjects { get; } = new NCollection<NSubject>();

        public NBiometricStatus Status { get; internal set; }

        public Exception Error { get; internal set; }

        public void SetProperty(string name, object value)
        {
            _properties[name] = value;
        }

        public void Dispose()
        {
        }
    }

    public class NBiometricEngine : IDisposable
    {
        private readonly Dictionary<string, NTemplate> _gallery = new Dictionary<string, NTemplate>();
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        // Lowest score that counts as a match in Identify and Verify.
        public int MatchingThreshold { get; set; } = 48;

        public void SetProperty(string name, object value)
        {
            _properties[name] = value;
        }

        public NBiometricTask CreateTask(NBiometricOperations operations, NSubject subject)
        {
            var task = new NBiometricTask(operations);
            task.Subjects.Add(subject);
            return task;
        }

        public void PerformTask(NBiometricTask task)
        {
            task.Error = null;
            try
            {
                var status = NBiometricStatus.Ok;
                foreach (var subject in task.Subjects)
                {
                    status = Extract(subject, (task.Operations & NBiometricOperations.CreateTemplate) != 0);
                    if (status != NBiometricStatus.Ok)
                    {
                        break;
                    }
                }
                task.Status = status;
            }
            catch (Exception ex)
            {
                task.Error = ex;
                task.Status = NBiometricStatus.InternalError;
            }
        }

        public NBiometricStatus CreateTemplate(NSubject subject)
        {
            var task = CreateTask(NBiometricOperations.CreateTemplate, subject);
            PerformTask(task);
            if (task.Error != null)
            {
                throw task.Error;
            }
            return task.Status;
        }

        private NBiometricStatus Extract(NSubject subject, bool createTemplate)
        {
            var biometrics = subject.Biometrics.ToList();
            if (biometrics.Count == 0)
            {
                return NBiometricStatus.ObjectNotFound;
            }
            foreach (var biometric in biometrics)
            {
                if (biometric.Image == null)
                {
                    var captured = Capture(biometric);
                    if (captured != NBiometricStatus.Ok)
                    {
                        biometric.Status = captured;
                        return captured;
                    }
                }
                NTemplate template = null;
                if (createTemplate)
                {
                    template = new NTemplate();
                    template.AddRecord(biometric.BiometricType, biometric.Image.GetGreyGrid(NTemplate.GridSide));
                }
                biometric.SetObject(template);
                biometric.Status = NBiometricStatus.Ok;
            }
            return NBiometricStatus.Ok;
        }

        // Gets an image for a biometric that has none; the engine has no devices to capture from.
        internal virtual NBiometricStatus Capture(NBiometric biometric)
        {
            return NBiometricStatus.ObjectNotFound;
        }

        public NBiometricStatus Enroll(NSubject subject)
        {
            var template = subject.GetTemplate();
            if (string.IsNullOrEmpty(subject.Id) || template.IsEmpty)
            {
                return NBiometricStatus.BadObject;
            }
            lock (_gallery)
            {
                if (_gallery.ContainsKey(subject.Id))
                {
                    return NBiometricStatus.DuplicateId;
                }
                _gallery.Add(subject.Id, template);
            }
            return NBiometricStatus.Ok;
        }

        public NBiometricStatus Identify(NSubject subject)
        {
            var template = subject.GetTemplate();
            if (template.IsEmpty)
            {
                return NBiometricStatus.BadObject;
            }
            List<NMatchingResult> results;
            lock (_gallery)
            {
                results = _gallery.Select(x => new NMatchingResult(x.Key, NTemplate.Match(template, x.Value)))
                    .Where(x => x.Score >= MatchingThreshold)
                    .OrderByDescending(x => x.Score)
                    .ToList();
            }
            subject.MatchingResults.Clear();
            foreach (var result in results)
            {
                subject.MatchingResults.Add(result);
            }
            return results.Count > 0 ? NBiometricStatus.Ok : NBiometricStatus.MatchNotFound;
        }

        public NBiometricStatus Verify(NSubject reference, NSubject candidate)
        {
            var referenceTemplate = reference.GetTemplate();
            var candidateTemplate = candidate.GetTemplate();
            if (referenceTemplate.IsEmpty || candidateTemplate.IsEmpty)
            {
                return NBiometricStatus.BadObject;
            }
            int score = NTemplate.Match(referenceTemplate, candidateTemplate);
            candidate.MatchingResults.Clear();
            if (score < MatchingThreshold)
            {
                return NBiometricStatus.MatchNotFound;
            }
            candidate.MatchingResults.Add(new NMatchingResult(reference.Id, score));
            return NBiometricStatus.Ok;
        }

        public NBiometricStatus Delete(string id)
        {
            lock (_gallery)
            {
                return _gallery.Remove(id) ? NBiometricStatus.Ok : NBiometricStatus.IdNotFound;
            }
        }

        public void Clear()
        {
            lock (_gallery)
            {
                _gallery.Clear();
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
