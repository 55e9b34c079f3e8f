using System;

namespace garvoVo.Logic.Base.garvoVoApiCommands
{
    /// <summary>
    /// Asks to mail a password reset code to Email.
    /// </summary>
    [Serializable]
    public class CreatePasswordResetTokenApiCommand
    {
        public string Email { get; set; }
    }
}
