using System;

namespace garvoVo.Logic.INS.Model.Precondition
{
    [Serializable]
    public class PreconditionBase
    {
        public PreconditionType Type { get; set; }
        /// <summary>
        /// While this is false, the precondition is held inactive behind another one.
        /// </summary>
        public bool Unblocked { get; set; }//works as a precondition to a precondition, for example, MushroomUsed needs to be enabled in order for the others to be active
    }
}
