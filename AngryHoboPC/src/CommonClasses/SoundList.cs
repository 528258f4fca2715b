/*
 * Keeps the string names of sound cues as constants, grouped by weapons, music, enemies, the hobo
 * and other effects, so callers such as the credits and start screens pass these instead of
 * literals.
 */
namespace AngryHoboPC.CommonClasses
{
    public class SoundList
    {
        //Weapon Sounds
        public const string ShotgunBlast = "Shotgun";
        public const string PistolShot = "PistolShot";
        public const string Flamethrower = "Flamethrower";

        //Music Sounds
        public const string MenuMusic = "MenuMusic";
        public const string LevelMusic = "LevelMusic";

        //Enemy Sounds
        public const string EnemyNoise = "EnemyNoise";
        public const string EnemyHurt = "EnemyHurt";

        //Hobo Sounds
        public const string HoboGas = "HoboGas";
        public const string HoboStank = "HoboStank";
        public const string HoboBreath = "HoboBreath";
        public const string Hobo = "HoboSound";

        //Other
        public const string Pause = "Pause";
        public const string Pickup = "Pickup";

    }
}
