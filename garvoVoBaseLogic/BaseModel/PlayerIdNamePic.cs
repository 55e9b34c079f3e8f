/*
 * Serializable record pairing a player's Guid with a name, an image URL and the isAI flag.
 */
using System;

namespace garvoVo.BaseLogic.BaseModel
{
    [Serializable]
    public class PlayerIdNamePic
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public bool isAI { get; set; }
    }
}
