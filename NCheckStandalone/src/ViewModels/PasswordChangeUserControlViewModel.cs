/*
 * Backs a password-change form whose three password boxes each report changes through a command
 * that receives the PasswordBox control itself. Each handler keeps the control, copies its text
 * into a string property, and recomputes IsDataValid from ValidatePwd. ValidatePwd also sets a
 * strength score from 0 to 20 and the error message shown to the user. The form is valid only when
 * the new password meets the shared policy and the confirmation matches it exactly. Reset clears
 * whichever boxes have been seen and zeroes the score.
 */
using MaterialDesignThemes.Wpf;
using NCheck.Core;
using NCheck.Core.LoggerUtil;
using NCheck.Core.Resources;
using NCheck.Core.Util;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using PasswordPolicy = NCheck.Core.Util.URLUtils.PasswordPolicy;

namespace NCheckStandalone.ViewModels
{
    public class PasswordChangeUserControlViewModel : BindableBase
    {
        private static readonly ILogger _logger = LoggerManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The controls are kept because PasswordBox.Password cannot be bound, and Reset needs them
        /// to clear the typed text.
        /// </summary>
        private PasswordBox databasePasswordBox;
        private PasswordBox currentPasswordBox;
        private PasswordBox confirmpasswordBox;

        public bool IsDatabasePwd
        {
            get => isDatabasePwd;
            set => SetProperty(ref isDatabasePwd, value);
        }
        private bool isDatabasePwd;
        public bool IsDataValid
        {
            get => isDataValid;
            set => SetProperty(ref isDataValid, value);
        }
        private bool isDataValid;
        public bool IsDefaultDbPwd
        {
            get => isdatabase;
            set => SetProperty(ref isdatabase, value);
        }
        private bool isdatabase;
        public string NewPasswordDb
        {
            get => newPasswordDb;
            set
            {
                SetProperty(ref newPasswordDb, value);
                // The score is zeroed on every change and then recomputed by ValidatePwd, which
                // the change handler calls right after this setter.
                this.PasswordScore = 0;
                PasswordPolicy.ValidatePwd(value, value);
            }
        }
        private string newPasswordDb;

        public int PasswordScore
        {
            get => passwordScore;
            set => SetProperty(ref passwordScore, value);
        }
        private int passwordScore;
        public string CurrentPasswordDb
        {
            get => currentPasswordDb;
            set => SetProperty(ref currentPasswordDb, value);
        }
        private string currentPasswordDb;
        public string ConfirmPasswordDb
        {
            get => confirmPasswordDb;
            set => SetProperty(ref confirmPasswordDb,value);
        }
        private string confirmPasswordDb;
        public string PasswordErrorMessageDb
        {
            get => passwordErrorMessageDb;
            set => SetProperty(ref passwordErrorMessageDb, value);
        }
        private string passwordErrorMessageDb;
        public string UerInstruction
        {
            get => uerInstruction;
            set => SetProperty(ref uerInstruction, value);
        }
        private string uerInstruction;

        public ICommand NewPasswordDbChangedCommand { get; set; }
        public ICommand ConfirmedPasswordDbChangedCommand { get; set; }
        public ICommand CurrentPasswordDbChangedCommand { get; set; }

        public PasswordChangeUserControlViewModel()
        {
            this.IsDatabasePwd = true;
            // The form starts invalid until a change handler runs ValidatePwd.
            this.IsDataValid = false;
            this.IsDefaultDbPwd = false;
            NewPasswordDbChangedCommand = new DelegateCommand<object>(OnDbNewPaswordChanged);
            ConfirmedPasswordDbChangedCommand = new DelegateCommand<object>(OnConfirmPasswordDbChanged);
            CurrentPasswordDbChangedCommand = new DelegateCommand<object>(OnCurrentPasswordDbChanged);
        }
        private void OnCurrentPasswordDbChanged(object c)
        {
            // The direct cast throws for any non-null parameter that is not a PasswordBox; a null
            // parameter is skipped.
            currentPasswordBox = (PasswordBox)c;
            if (currentPasswordBox != null)
            {
                CurrentPasswordDb = currentPasswordBox.Password;
                IsDataValid = ValidatePwd();
            }
        }
        private void OnConfirmPasswordDbChanged(object c)
        {
            confirmpasswordBox = (PasswordBox)c;
            if (confirmpasswordBox != null)
            {
                ConfirmPasswordDb = confirmpasswordBox.Password;
                IsDataValid = ValidatePwd();
            }
        }
        private void OnDbNewPaswordChanged(object c)
        {
            // Unlike the other two handlers, a parameter that is not a PasswordBox yields null
            // here and is ignored.
            databasePasswordBox = c as PasswordBox;
            if (databasePasswordBox != null)
            {
                NewPasswordDb = databasePasswordBox.Password;
                IsDataValid = ValidatePwd();
            }
        }
        /// <summary>
        /// Returns true only when the new password passes the policy and the confirmation equals
        /// it; CurrentPasswordDb plays no part in the result.
        /// </summary>
        private bool ValidatePwd()
        {
            if (string.IsNullOrEmpty(NewPasswordDb))
            {
                PasswordScore = 0;
                PasswordErrorMessageDb = string.Empty;
                return false;
            }
            // The length-based score is kept only when the policy fails: "abc" scores 5, "abcdefg"
            // 10 and "abcdefgh" 15, while any password that passes the policy scores 20 whatever
            // its length.
            int score = 0;
            if (NewPasswordDb.Length < 4)
                score = 5;
            else if (NewPasswordDb.Length < 8)
                score = 10;
            else
                score = 15;
            if (!PasswordPolicy.ValidatePwd(NewPasswordDb, NewPasswordDb))
            {
                PasswordScore = score;
                PasswordErrorMessageDb = Resource.PasswordIsNotStrongEnough_Str;
                return false;
            }
            else
            {
                 score = 20;
                PasswordScore = score;
            }
            // string.Equals compares ordinally, so the confirmation must match case for case; a
            // strong password with no confirmation keeps its score of 20 but stays invalid.
            if (string.IsNullOrEmpty(ConfirmPasswordDb) || (!this.NewPasswordDb.Equals(this.ConfirmPasswordDb)))
            {
                PasswordErrorMessageDb = Resource.ConfirmPassword_Str;
                return false;
            }
            else
            {
                PasswordErrorMessageDb = "";
                return true;
            }
        }

        public void Reset()
        {
            // Only boxes already passed to a command are known here; the string properties and
            // IsDataValid are left unchanged.
            if (confirmpasswordBox != null)
            confirmpasswordBox.Password = string.Empty;
            if(databasePasswordBox != null)
            databasePasswordBox.Password = string.Empty;
            if(currentPasswordBox != null)
            currentPasswordBox.Password= string.Empty;
            this.PasswordScore = 0;
        }
    }
}
