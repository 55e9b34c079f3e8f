using System.Text.RegularExpressions;

/// <summary>
/// The account login panel; it opens and closes through its zfUGUITweener.
/// </summary>
public class LoginPanel : zfMonoBehaviourSingleton<LoginPanel>
{
    /// <summary>
    /// Whether the text has the form name@domain.tld.
    /// </summary>
    public static bool IsEmail(string text)
    {
        return Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
    }
}
