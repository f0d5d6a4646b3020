/*
 * String keys shared by world states, pre-conditions, post effects and goal states. AIWorldState
 * stores and compares facts by these exact strings, so every place that uses a key must spell it
 * the same way.
 */
namespace Assets.IntenseTPS.Scripts.AI
{
    /// <summary>
    /// Keys of the facts held in an agent's world state, pre-conditions, post effects and goal states.
    /// </summary>
    public static class AIWorldKeys
    {
        public const string isIdle = "isIdle";
        public const string killTarget = "killTarget";
        public const string isInCover = "isInCover";
        public const string AtPos = "AtPos";
        public const string haveWeapon = "haveWeapon";
        public const string weaponLoaded = "weaponLoaded";
        public const string weaponArmed = "weaponArmed";
        public const string haveAmmo = "haveAmmo";
        /// <summary>
        /// Its value is an AIAimType, compared as a boxed enum.
        /// </summary>
        public const string aiAimType = "aiAimType";
        public const string isPathValid = "isPathValid";
        public const string haveTarget = "haveTarget";
        public const string haveCover = "haveCover";
        public const string isCoverValid = "isCoverValid";
        public const string havePredictPos = "havePredictPos";
        public const string haveThrowableType = "haveThrowableType";
        /// <summary>
        /// Its value is an AIDangerType, compared as a boxed enum.
        /// </summary>
        public const string haveDangerType = "haveDangerType";
    }
}
