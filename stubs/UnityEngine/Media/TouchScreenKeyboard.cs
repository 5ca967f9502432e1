// Stand-in for UnityEngine.TouchScreenKeyboard and TouchScreenKeyboardType. There is no on-screen
// keyboard here: Open hands back a keyboard holding the given text, and nothing is shown.
namespace UnityEngine
{
    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7
    }

    public class TouchScreenKeyboard
    {
        TouchScreenKeyboard(string text)
        {
            this.text = text;
        }

        public string text { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            return new TouchScreenKeyboard(text ?? string.Empty);
        }
    }
}
