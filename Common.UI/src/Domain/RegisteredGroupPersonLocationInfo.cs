/*
 * Carries user-group text and location text for a registered person, with IsUserGroup marking the
 * group case. Each setter goes through SetProperty, which raises change notification only when the
 * new value differs from the stored one.
 */
using Prism.Mvvm;

namespace Common.UI.Domain
{
    public class RegisteredGroupPersonLocationInfo : BindableBase
    {
        private string _userGroupInfo;
        public string UserGroupInfo
        {
            get
            {
                return _userGroupInfo;
            }
            set
            {
                SetProperty(ref _userGroupInfo,value);
            }
        }

        private bool _isUserGroup;

        public bool IsUserGroup
        {
            get
            {
                return _isUserGroup;
            }
            set
            {
                SetProperty(ref _isUserGroup, value);
            }
        }

        private string _locationInfo;
        public string LocationInfo
        {
            get
            {
                return _locationInfo;
            }
            set
            {
                SetProperty(ref _locationInfo, value);
            }
        }
    }
}
