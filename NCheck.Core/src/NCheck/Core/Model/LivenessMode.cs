namespace NCheck.Core.Model
{
    public enum LivenessMode
    {
        /// <summary>
        /// No liveness 
        /// </summary>
        None = 0,
        /// <summary>
        /// Passive liveness
        /// </summary>
        Passive, 
        /// <summary>
        /// Active liveness
        /// </summary>
        Active,
        /// <summary>
        /// Passive and active liveness
        /// </summary>
        PassiveAndActive,
        /// <summary>
        /// Simple (optimized for speed)
        /// </summary>
        Simple,
        /// <summary>
        /// Custom
        /// </summary>
        Custom 

    }
}
