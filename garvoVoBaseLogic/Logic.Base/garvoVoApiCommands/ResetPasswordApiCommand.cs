using System;

namespace garvoVo.Logic.Base.garvoVoApiCommands
{
    /// <summary>
    /// Sets a new password with the code that was mailed.
    /// </summary>
    [Serializable]
    public class ResetPasswordApiCommand
    {
        public string Email { get; set; }
        public string NewPassword { get; set; }
        public string Token { get; set; }
    }
}
