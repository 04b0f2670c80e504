/*
 * Builds a phone number from on-screen keys as a string of at most nine digits and hands it back
 * through callbacks. The Can* methods keep the length in range. Digits can be added while fewer
 * than nine are present and removed or cleared while any are. Apply is allowed only with zero or
 * exactly nine. Apply passes either an empty string or the digits prefixed with "998"; GoToBack
 * calls the back callback.
 */
using Plugin.Ixtano.App.Wpf.Base;
using System;

namespace Plugin.Ixtano.App.Wpf.Models
{
    internal class PhoneKeyboardModel : BaseModel
    {
        #region Fields

        private const int PhoneNumberMaxSize = 9;
        private string _phone = string.Empty;
        private readonly Action<string> _onApply;
        private readonly Action _onGoToBack;

        #endregion Fields

        #region Properties

        public string Title { get; }

        public string Description { get; }

        public string Phone
        {
            get { return _phone; }

            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged();
                }
            }
        }

        #endregion Properties

        #region Constructors

        public PhoneKeyboardModel() { }

        public PhoneKeyboardModel(string title, string description, Action<string> onApply, Action onGoToBack)
        {
            Title = title;
            Description = description;
            _onApply = onApply;
            _onGoToBack = onGoToBack;
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Appends whatever ToString returns for the command parameter, unchecked; only
        /// CanAddNumber limits the length.
        /// </summary>
        public void AddNumber(object number)
        {
            Phone += number.ToString();

            Console.WriteLine(Phone);
        }

        public bool CanAddNumber()
        {
            return Phone.Length < PhoneNumberMaxSize;
        }

        /// <summary>
        /// Needs at least one character, because Remove with index -1 throws on an empty string;
        /// CanDoBackspace rules that case out.
        /// </summary>
        public void DoBackspace()
        {
            Phone = Phone.Remove(Phone.Length - 1, 1);

            Console.WriteLine(Phone);
        }

        public bool CanDoBackspace()
        {
            return Phone.Length > 0;
        }

        public void ClearNumber()
        {
            Phone = string.Empty;

            Console.WriteLine(Phone);
        }

        public bool CanClear()
        {
            return Phone.Length > 0;
        }

        public void Apply()
        {
            if (Phone.Length == 0)
            {
                _onApply.Invoke(string.Empty);
                return;
            }

            // For example, "123456789" is passed on as "998123456789".
            _onApply.Invoke($@"998{_phone}");
        }

        public bool CanApply()
        {
            return Phone.Length == PhoneNumberMaxSize || Phone.Length == 0;
        }

        public void GoToBack()
        {
            _onGoToBack.Invoke();
        }

        #endregion Public methods
    }
}
