/*
 * Bindable view-model for one face found in a multi-face group capture. It holds the matched
 * person, the recording and location flags, the identified image, the bounding-box edges and the
 * match score. A score of zero marks the face as editable. ApplyAssignedPersonCommand moves an
 * identified match from the group face that held it onto this one, resetting the old face and
 * re-pointing the pair.
 */
using NCheck.Core.Model;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Image = System.Drawing.Image;
using Point = System.Windows.Point;

namespace Common.UI.Domain
{
    public class GroupPerson : BindableBase
    {
        private Person _person;
        private bool _isIdentified;
        private bool _markedForRecording;
        private bool _isRecorded;
        private bool _isRecordFailed;
        private bool _islocationRestricted;
        private EventReport _eventRecorded;
        private Bitmap _identifiedImage;
        private float _top;
        private float _bottom;
        private float _left;
        private float _right;
        private int _score;
        public Person Person
        {
            get => _person;
            set => SetProperty(ref _person, value);
        }
        public bool IsIdentified
        {
            get => _isIdentified;
            set => SetProperty(ref _isIdentified, value);
        }

        public bool MarkedForRecording
        {
            get => _markedForRecording;
            set => SetProperty(ref _markedForRecording, value);
        }

        public bool IsRecorded
        {
            get => _isRecorded;
            set => SetProperty(ref _isRecorded, value);
        }

        public bool IsRecordingFailed
        {
            get => _isRecordFailed;
            set => SetProperty(ref _isRecordFailed, value);
        }

        public bool IsLocationRestricted
        {
            get => _islocationRestricted;
            set => SetProperty(ref _islocationRestricted, value);
        }
        public EventReport EventRecorded
        {
            get => _eventRecorded;
            set => SetProperty(ref _eventRecorded, value);
        }
        public Bitmap IdentifiedImage
        {
            get => _identifiedImage;
            set => SetProperty(ref _identifiedImage, value);
        }
        public float Top
        {
            get => _top;
            set => SetProperty(ref _top, value);
        }
        public float Bottom
        {
            get => _bottom;
            set => SetProperty(ref _bottom, value);
        }
        public float Left
        {
            get => _left;
            set => SetProperty(ref _left, value);
        }
        public float Right
        {
            get => _right;
            set => SetProperty(ref _right, value);
        }
        /// <summary>
        /// Setting Score also raises a change notification for IsAllowEditing. That property is
        /// computed from Score and has no setter of its own to notify with.
        /// </summary>
        public int Score
        {
            get => _score;
            set
            {
                SetProperty(ref _score, value);
                RaisePropertyChanged(nameof(IsAllowEditing));
            }
        }
        public bool IsAllowEditing
        {
            // True only when Score is exactly 0. After the command copies a non-zero score here
            // this turns false, and the face the match came from turns true again.
            get => Score.Equals(0);
        }
        public ICommand ApplyAssignedPersonCommand
        {
            get
            {
                // A new command is built on each read of the property, so two reads return
                // distinct instances.
                return new DelegateCommand<MultifaceMatchingPair>((pair) =>
                {
                    try
                    {
                        if ((pair != null))
                        {
                            IdentifiedPersonView identifiedPerson = pair.IdentifiedPerson;
                            GroupPerson oldUser = pair.GroupPerson;
                            // The previous holder of the pair is reset first, so an identified
                            // person stays attached to only one group face. Its score drops to 0,
                            // which makes it editable again.
                            if (oldUser != null)
                            {
                                oldUser.IsIdentified = false;
                                oldUser.Score = 0;
                                oldUser.IdentifiedImage = null;
                                oldUser.IsRecorded = false;
                            }
                            // IsIdentified follows whether the match carries a Person, but the
                            // score and image are copied here either way.
                            IsIdentified = identifiedPerson.Person != null;
                            Score = identifiedPerson.Score;
                            IdentifiedImage = identifiedPerson.IdentifiedImage;
                            // Re-pointing the pair to this face is what lets the next assignment
                            // of the same pair find and reset this one.
                            pair.GroupPerson = this;
                            IsRecorded = false;
                        }

                    }
                    catch (Exception) { }
                });
            }
        }

        /// <summary>
        /// Links one IdentifiedPersonView to the GroupPerson currently holding it. Both properties
        /// raise change notification, so the UI follows reassignments.
        /// </summary>
        public class MultifaceMatchingPair : BindableBase
        {
            private GroupPerson _groupPerson;
            private IdentifiedPersonView _IdentifiedPerson;

            public GroupPerson GroupPerson
            {
                get => _groupPerson;
                set => SetProperty(ref _groupPerson, value);
            }
            public IdentifiedPersonView IdentifiedPerson
            {
                get => _IdentifiedPerson;
                set => SetProperty(ref _IdentifiedPerson, value);
            }
        }
    }
}
