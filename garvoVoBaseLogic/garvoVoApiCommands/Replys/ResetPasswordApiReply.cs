using System;

namespace garvoVo.BaseLogic.garvoVoApiCommands.Replys
{
    /// <summary>
    /// The answer to a password reset step.
    /// </summary>
    [Serializable]
    public class ResetPasswordApiReply
    {
        public bool Done { get; set; }
        public string ResetPasswordError { get; set; }
    }
}
