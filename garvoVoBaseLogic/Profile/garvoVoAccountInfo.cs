using System;

namespace garvoVo.BaseLogic.Profile
{
    [Serializable]
    public class garvoVoAccountInfo
    {
        public Guid garvoVoId { get; set; }
        public string DisplayName { get; set; }
        public string ProfilePicUrl { get; set; }
    }
}
