/*
 * Holds the settings of one custom message-box button: its caption, value, help text and cancel or
 * default role. It only stores what callers assign and checks nothing, so any combination is
 * accepted, including null text.
 */
namespace ObroVik.Projects.Common
{
    internal class MessageBoxExButton
    {
        string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        string _value;
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        string _helpText;
        public string HelpText
        {
            get { return _helpText; }
            set { _helpText = value; }
        }
        bool _isCancelButton;
        public bool IsCancelButton
        {
            get { return _isCancelButton; }
            set { _isCancelButton = value; }

        }

        /// <summary>
        /// Starts false like the other unset fields, so a new button is neither default nor cancel
        /// until a caller sets it.
        /// </summary>
        bool defaultButton = false;
        public bool IsDefaultButton
        {
            get { return defaultButton; }
            set { defaultButton = value; }
        }
    }
}
