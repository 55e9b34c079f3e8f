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

    /// <summary>
    /// Closes the panel and opens the password reset, which opens it again when cancelled.
    /// </summary>
    public void ForgotPasswordClicked()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        ResetPasswordManager.Instance.Init(() => GetComponent<zfUGUITweener>().StartTransition("Enter"));
    }
}
