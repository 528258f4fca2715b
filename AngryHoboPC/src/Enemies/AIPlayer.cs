/*
 * Drives one enemy actor. It waits idle until it spots the player, walks toward them and attacks
 * on contact. When hit by a weapon or ability it dodges, staggers, takes poison or slowing, and
 * finally dies. Update does the per-frame bookkeeping: the status-effect timers, the
 * once-per-second sight check, the death countdown and the floating health bar. HandleAI turns
 * currentState into movement targets, and GetAnimationCallBack maps the same state to animation
 * names. The Damage overloads are the entry points for hits, and all life loss goes through
 * DecrementLife, which starts the death sequence, updates the level's enemy count and adds to the
 * player's score.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using GardaVo;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.CommonClasses;
using AngryHoboPC.GameObjects;
using AngryHoboPC.Levels;
using AngryHoboPC.Screens;

namespace AngryHoboPC.Enemies
{
    public class AIPlayer : BDEActor
    {
        private int _Life;
        public int Life { get { return _Life; } }
        private const int MinLife = 0;
        /// <summary>
        /// Public so it can be changed before LoadContent, which copies it into _Life; it also sets
        /// the scale of the health bar width.
        /// </summary>
        public int MaxLife = 100;
        private int playerHitRate = 1000;
        /// <summary>
        /// Game time of the last hit check in the Attack state; it starts at zero, so the first
        /// check passes once more than playerHitRate ms of game time have elapsed.
        /// </summary>
        private System.TimeSpan HitPlayerTimer;
        private Vector3 BackupTarget = Vector3.Zero;
        private int playerDodgeTime = 500;
        private Vector3 DodgeLocation = Vector3.Left;
        private const string BasicWalk = "BasicWalk";
        private const string Action = "Action";
        private const string Attack = "Attack";
        private const string Attacked = "Attacked";
        private const string LeftStep = "LeftStep";
        private Cue HurtCue = null;
        private Cue Noise = null;
        private AIPlayerState currentState;
        private EnemyHealthBar health;
        private Blood blood;
        private enum AIPlayerState
        {
            Idle,
            Patrol,
            Attack,
            Pursue,
            Move,
            Dodge,
            Attacked
        }
        private Random random;
        private List<BDECollisionResult> colResults;
        private int levelNumber;
        private Vector3 LastPosition;
        private bool FoundPlayer = false;
        /// <summary>
        /// Game time in whole milliseconds when the current dodge began; 0 means no dodge is in
        /// progress, and the next Dodge frame starts one.
        /// </summary>
        private int DodgeTime = 0;
        /// <summary>
        /// attackTimer and attackTime limit how long the Attacked state lasts in HandleAI, while
        /// attackedTimer and attackedTime control the reset to Idle in the Damage overloads.
        /// </summary>
        private System.TimeSpan attackTimer;
        private int attackTime = 1000;
        private System.TimeSpan attackedTimer;
        private int attackedTime = 2000;
        private bool Poisoned = false;
        /// <summary>
        /// PoisonedTime and SlowedTime mark when each effect started, and each effect lasts 5000
        /// ms; PoisonedTick marks the last 5-point poison tick.
        /// </summary>
        private System.TimeSpan PoisonedTime;
        private System.TimeSpan PoisonedTick;
        private BDEPointLight hurtLight;
        private bool Slowed = false;
        private System.TimeSpan SlowedTime;
        /// <summary>
        /// Stays zero until the first Update after Dying is set; the actor is removed 5000 ms after
        /// that.
        /// </summary>
        private System.TimeSpan DeathTimer;
        public bool Dying = false;
        private Vector3 DropPosition;
        private BDECollisionHelper colHelper;
        private float enemySpeedMultiplier = 0.5f;
        /// <summary>
        /// Shared by all instances and only ever incremented, so names run Enemy0, Enemy1 and so
        /// on.
        /// </summary>
        private static int EnemyCount = 0;

        /// <summary>
        /// Builds the per-instance helpers (collision helper, random source, blood emitter, and a
        /// collision result list with room for 300 entries) and gives each instance a distinct name
        /// from the static counter.
        /// </summary>
        public AIPlayer()
            : base("enemy", BDELevelObject.BoundingType.Sphere, true)
        {
            Scale = new Vector3(0.9f, 0.9f, 0.9f);
            Acceleration = new Vector3(0, -1, 0);
            CastsShadow = true;
            colHelper = new BDECollisionHelper();
            AdjustmentLimit = 50.0f;

            UseNormalMap = true;
            InitialPitch = -MathHelper.PiOver2;

            health = new EnemyHealthBar();

            blood = new Blood(this);
            
            random = new Random();
            colResults = new List<BDECollisionResult>(300);

            Name = "Enemy" + (EnemyCount++);
        }

        private Player player;
        private double lastCheckSeconds;

        /// <summary>
        /// Resets life, state and effect flags, so a reloaded enemy starts at full life in Idle.
        /// The health bar is recreated and registered with the level along with the blood emitter
        /// and the hurt light.
        /// </summary>
        public override void LoadContent()
        {
            _Life = MaxLife;
            hurtLight = new BDEPointLight();
            this.Yaw = 0;
            this.Pitch = 0;
            this.Roll = 0;
            hurtLight.IsAlive = false;
            hurtLight.LightRadius = 20;
            hurtLight.LightIntensity = 40;
            currentState = AIPlayerState.Idle;
            playerHitRate = 1000; 		//player can be hit every X milliseconds 
            BackupTarget = Vector3.Zero;
            HurtCue = null;
            Noise = null;
            FoundPlayer = false;
            playerDodgeTime = 500; 		//player can dodge for X milliseconds 
            DodgeLocation = Vector3.Left;
            DodgeTime = 0;
            attackTime = 1000; 			//Enemey can attack every X millieconds 
            attackedTime = 2000;		//Enemey stops after being attacked for X milliseconds 
            Poisoned = false;
            Slowed = false;
            Dying = false;
            enemySpeedMultiplier = 0.5f;
            DeathTimer = TimeSpan.Zero;

            health = new EnemyHealthBar();
            Level.AddBillboard(health);
            Level.AddParticle(blood);

            // Enemy speed grows with this level number, which falls back to 1 when the level is
            // not a HoboLevel.
            HoboLevel hoboLevel = Level as HoboLevel;
            if (hoboLevel != null)
                levelNumber = hoboLevel.LevelNumber;
            else
                levelNumber = 1;

            // This dereferences hoboLevel without a null check, so loading requires the level to be a
            // HoboLevel even though the branch above allows for one that is not.
            player = hoboLevel.Player as Player;

            Level.AddLight(hurtLight);

            // The base class loads the model only when none is loaded yet, so later reloads reuse
            // it.
            if (model == null)
                base.LoadContent();
        }

        public override void UnloadContent()
        {
        }

        /// <summary>
        /// Sets GoToPosition, GoToVelocity and FacePosition for the frame from currentState;
        /// contact with the player overrides any state with Attack before the switch runs.
        /// </summary>
        public override void HandleAI(GameTime gameTime, List<BDECollisionResult> Collisions)
        {
            // While dying, the actor heads for a point 20 units above its current position at
            // velocity 50 until Update removes it.
            if (Dying)
            {
                GoToPosition = Position + new Vector3(0, 20, 0);
                GoToVelocity = 50;

                return;
            }

            FaceRate = 0.1f;

            // Speed rises by half a unit per level and is capped at 20. For example, level 4 gives
            // 17, and level 12 would give 21, which is clamped to 20.
            GoToVelocity = 15 + (levelNumber * enemySpeedMultiplier);

            if (GoToVelocity > 20)
                GoToVelocity = 20;


            Vector3 currentPosition = Position;
            float gTime = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f);

            // Any collision with the player this frame forces Attack, even while dodging or
            // staggered.
            foreach (BDECollisionResult result in Collisions)
            {
                if (result.CollisionObject == player)
                {
                    currentState = AIPlayerState.Attack;
                }
            }
           
            switch (currentState)
            {
                    
                case AIPlayerState.Attack:
                    GoToVelocity = 0;
                    // Once per playerHitRate ms, the enemy either switches to Pursue (when the
                    // player is more than 15 units away) or drains 2 sanity; between checks it
                    // stands still at velocity 0.
                    if (gameTime.TotalGameTime.TotalMilliseconds - HitPlayerTimer.TotalMilliseconds > playerHitRate)
                    {
                        HitPlayerTimer = gameTime.TotalGameTime;
                        if (Vector3.Distance(currentPosition, player.Position)>15)
                        {
                            

                            currentState = AIPlayerState.Pursue;
                        }
                        else
                        {
                            player.DecrementSanity(2, gameTime);
                        }
                    }
                    break;

                case AIPlayerState.Move:
                    GoToPosition = player.Position;
                    // Facing uses the enemy's own height, so it turns only around the vertical
                    // axis toward the player.
                    FacePosition = new Vector3(player.Position.X, Position.Y, player.Position.Z);
                    break;

                case AIPlayerState.Pursue:
                    GoToPosition = player.Position;
                    FacePosition = new Vector3(player.Position.X, Position.Y, player.Position.Z);
                    break;

                case AIPlayerState.Attacked:
                    // Subtracting 50 from the 15–20 base leaves the velocity negative while
                    // staggered. The state returns to Idle once more than attackTime ms separate
                    // now from attackTimer, which restarts at that point.
                    GoToVelocity -= 50;
                    if (gameTime.TotalGameTime.TotalMilliseconds - attackTimer.TotalMilliseconds > attackTime)
                    {
                        attackTimer = gameTime.TotalGameTime;
                        currentState = AIPlayerState.Idle;
                    }
                    break;
                
                case AIPlayerState.Dodge:
                    // On the first Dodge frame, the start time is stored and the target is set 10
                    // units along the actor's local X axis, as transformed by Orientation.
                    if (DodgeTime == 0)
                    {
                        DodgeTime = (int)gameTime.TotalGameTime.TotalMilliseconds;
                        GoToPosition = Position - Vector3.Transform((Vector3.Right * -10.0f), Orientation);
                    }
                    
                    // After playerDodgeTime (500 ms), the enemy resumes chasing and clears
                    // DodgeTime so the next dodge starts afresh.
                    if (((int)gameTime.TotalGameTime.TotalMilliseconds - DodgeTime) >= playerDodgeTime)
                    {
                        GoToPosition = player.Position;
                        currentState = AIPlayerState.Move;
                        DodgeTime = 0;
                    }
                    break;
                
                case AIPlayerState.Idle:
                    // Idle only leaves on its own once the sight check in Update has set
                    // FoundPlayer.
                    if (FoundPlayer)
                    {
                        currentState = AIPlayerState.Move;
                    }
 
                    break;
            }

            LastPosition = this.Position;

            // Slowing is applied after the state logic, so it scales whatever velocity was chosen;
            // for example, 20 becomes 6.
            if (Slowed)
            {
                GoToVelocity *= 0.3f;
            }

        }




        /// <summary>
        /// All three animation slots are cleared first, so any slot the chosen state does not use
        /// plays nothing. Attack and Dodge blend at weight 0.5, and the other states at full
        /// weight.
        /// </summary>
        public override void GetAnimationCallBack(ref BDEAnimationBlendingInfo AnimationSettings)
        {
            AnimationSettings.MainAnimation = string.Empty;
            AnimationSettings.AddedAnimation = string.Empty;
            AnimationSettings.BlendedAnimation = string.Empty;

            BlendWeight = 1.0f;

            if (currentState == AIPlayerState.Move || currentState == AIPlayerState.Pursue)
            {
                AnimationSettings.MainAnimation = BasicWalk;
                AnimationSettings.AddedAnimation = Action;
                AnimationSettings.MainAnimationSpeedModifier = 2.0f;
                AnimationSettings.AddedAnimationSpeedModifier = 2.0f;
                BlendWeight = 1.0f;
            }
            else if (currentState == AIPlayerState.Attack)
            {
                AnimationSettings.MainAnimation = Attack;
                AnimationSettings.BlendedAnimation = Action;
                AnimationSettings.MainAnimationSpeedModifier = 4.0f;
                AnimationSettings.AddedAnimationSpeedModifier = 1.0f;
                AnimationSettings.BlendedAnimationSpeedModifier = 4.0f;
                BlendWeight = 0.5f;
            }
            else if (currentState == AIPlayerState.Attacked)
            {
                AnimationSettings.MainAnimation = Attacked;
            }
            else if (currentState == AIPlayerState.Dodge)
            {
                AnimationSettings.MainAnimation = BasicWalk;
                AnimationSettings.AddedAnimation = Action;
                AnimationSettings.BlendedAnimation = LeftStep;
                AnimationSettings.MainAnimationSpeedModifier = 2.0f;
                AnimationSettings.AddedAnimationSpeedModifier = 2.0f;
                AnimationSettings.BlendedAnimationSpeedModifier = 2.0f;
                BlendWeight = 0.5f;
            }
            else
            {
                AnimationSettings.MainAnimation = Action;
            }
        }

        /// <summary>
        /// Order matters here: effect timers and the death countdown run even while dying, and the
        /// health bar and base update are skipped entirely until the player has been found.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            CollisionData colData = default(CollisionData);
       
            // An enemy that falls below Y = -9 is put back at Y = 10.
            if (Position.Y < -9)
                Position = new Vector3(Position.X, 10, Position.Z);

            // random.Next(1, 50) returns 1 to 49, so when no noise is playing, one starts with
            // roughly a 1 in 49 chance per Update.
            if ((Noise == null || !Noise.IsPlaying) && 
                random.Next(1, 50) == 1)
            {
                PlayCue("EnemyNoise", ref Noise);
            }

            hurtLight.LightPosition = Position + new Vector3(0, 10, 0);
            // Poison lasts 5000 ms from PoisonedTime and deals 5 life each time more than 1000 ms
            // have passed since the last tick. The hurt light stays on while slowing is still
            // active.
            if (Poisoned)
            {
                if (gameTime.TotalGameTime.TotalMilliseconds > PoisonedTime.TotalMilliseconds + 5000)
                {
                    Poisoned = false;
                    if (!Slowed)
                        hurtLight.IsAlive = false;
                }
            }
            if (Poisoned)
            {
                if (gameTime.TotalGameTime.TotalMilliseconds > PoisonedTick.TotalMilliseconds + 1000)
                {
                    PoisonedTick = gameTime.TotalGameTime;
                    DecrementLife(5);
                }
            }
            // Slowing ends 5000 ms after SlowedTime, and it turns the light off only if poison has
            // also ended.
            if (Slowed)
            {
                if (gameTime.TotalGameTime.TotalMilliseconds > SlowedTime.TotalMilliseconds + 5000)
                {
                    Slowed = false;
                    if (!Poisoned)
                        hurtLight.IsAlive = false;
                }
            }

            // DeathTimer is captured on the first dying frame, which gives a 5000 ms float before
            // KillAIPlayer removes the actor.
            if (Dying && DeathTimer == TimeSpan.Zero)
                DeathTimer = gameTime.TotalGameTime;

            if ((Dying) && (gameTime.TotalGameTime.TotalMilliseconds > DeathTimer.TotalMilliseconds + 5000))
                KillAIPlayer();

            if (Dying)
            {
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
                return;
            }

            // The sight check runs at most once per second of game time until the player is found;
            // nothing here clears FoundPlayer once it is true.
            if (!FoundPlayer)
            {
                if (gameTime.TotalGameTime.TotalSeconds > lastCheckSeconds + 1)
                {
                    lastCheckSeconds = gameTime.TotalGameTime.TotalSeconds;
                    // A ray from the enemy toward the player collects hits, and the nearest hit
                    // that is neither a player nor another enemy is compared with the player's
                    // distance. If there is no such hit, the depth stays at float.MaxValue, so the
                    // player counts as seen.
                    Ray ray = new Ray(this.Position, player.Position - this.Position);
                    Level.CheckForCollisions(BDELevelObject.BoundingType.Ray, ray, ref colResults);
                    float distanceFromPlayer = (player.Position - this.Position).Length();
                    float minCollisionDepth = float.MaxValue;
                    foreach (BDECollisionResult result in colResults)
                    {
                        if (!(result.CollisionObject is BDEPlayer) && !(result.CollisionObject is AIPlayer))
                        {
                            if (result.CollisionDepth < minCollisionDepth)
                                minCollisionDepth = result.CollisionDepth;
                        }
                    }

                    if (minCollisionDepth > distanceFromPlayer)
                    {
                        FoundPlayer = true;

                        if (currentState == AIPlayerState.Idle)
                            currentState = AIPlayerState.Move;
                    }
                    else
                    {
                        // If the line is blocked, the enemy is still found when it is within 800
                        // units and its bounding sphere intersects the active camera's frustum.
                        BoundingFrustum frustum = GalnoTroGame.ActiveCamera.Frustum;
                        BoundingSphere sphere = this.BoundingSphere;
                        if (distanceFromPlayer < 800)
                            if (colHelper.GetIntersectionNew(ref frustum, ref sphere, out colData))
                            {
                                FoundPlayer = true;

                                if (currentState == AIPlayerState.Idle)
                                    currentState = AIPlayerState.Move;
                            }
                    }
                }
            }

            
            // An enemy that has not found the player skips the health bar placement and the base
            // update.
            if (!FoundPlayer)
                return;

            

            health.Position = Position + (Vector3.Up * 15);
            // The bar width scales with remaining life out of 6 units; for example, 50 of 100 life
            // gives 3.
            health.Width = (6 * ((float)_Life / MaxLife));

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// TotalGameTime.Milliseconds is the 0–999 millisecond part, so the values divisible by 5
        /// (about one call in five) become a dodge with no damage.
        /// </summary>
        public void Damage(int DamageAmount, GameTime gameTime)
        {
            if (gameTime.TotalGameTime.Milliseconds % 5 == 0)
                currentState = AIPlayerState.Dodge;
            else
            {
                currentState = AIPlayerState.Attacked;
                DecrementLife(DamageAmount);
            }


            // If more than attackedTime (2000) ms have passed since attackedTimer was last reset,
            // the state just chosen is replaced with Idle and the timer restarts. Hits within the
            // next 2000 ms keep Dodge or Attacked.
            if (gameTime.TotalGameTime.TotalMilliseconds - attackedTimer.TotalMilliseconds > attackedTime)
            {
                attackedTimer = gameTime.TotalGameTime;
                currentState = AIPlayerState.Idle;
            }
        }

        public void Damage(Weapon weap, GameTime gameTime)
        {
            int dodgeRoll = -1;
            if (weap.DodgePercent > 0)
            {
                // DodgePercent becomes one chance in 100 / DodgePercent, e.g. 25 gives
                // random.Next(4), a one in four chance of zero; dodgeRoll stays -1 when the percent is
                // zero, so no dodge is possible.
                dodgeRoll = random.Next(100 / weap.DodgePercent);
            }
            if (dodgeRoll == 0)
                currentState = AIPlayerState.Dodge;
            else
            {
                currentState = AIPlayerState.Attacked;

                InflictDamage(weap, gameTime);
                // Each landed weapon hit scores 5, on top of the 20 that DecrementLife adds for a
                // kill.
                player.PlayerScore += 5;
            }


            // Same Idle reset window as in the integer overload.
            if (gameTime.TotalGameTime.TotalMilliseconds - attackedTimer.TotalMilliseconds > attackedTime)
            {
                attackedTimer = gameTime.TotalGameTime;
                currentState = AIPlayerState.Idle;
            }
        }

        public void Damage(Ability ability, GameTime gameTime)
        {
            // One ability hit in six sets Dodge. Unlike the weapon overload, the damage is still
            // applied either way and no per-hit score is added.
            int dodgeRoll = random.Next(6);
            if (dodgeRoll == 0)
                currentState = AIPlayerState.Dodge;
            else
                currentState = AIPlayerState.Attacked;

            InflictAbilityDamage(ability, gameTime);
        }

        /// <summary>
        /// Caps at MaxLife only.
        /// </summary>
        private void IncrementLife(int IncreaseAmount)
        {
            _Life += IncreaseAmount;

            if (_Life > MaxLife)
                _Life = MaxLife;
        }

        /// <summary>
        /// Clamps to the MinLife..MaxLife range, so 150 becomes 100 and -5 becomes 0; it does not
        /// start the death sequence.
        /// </summary>
        public void SetLife(int Life)
        {
            _Life = Life;
            if (_Life < MinLife)
                _Life = MinLife;
            else if (_Life > MaxLife)
                _Life = MaxLife;
        }

        /// <summary>
        /// Ignored once Dying is set, so a kill is processed once; life can end below zero by the
        /// overshoot of the final hit.
        /// </summary>
        private void DecrementLife(int DecreaseAmount)
        {
            if (Dying)
                return;
            _Life -= DecreaseAmount;
            
            // random.Next(1, 2) always returns 1, so the hurt sound plays on every hit while it is
            // not already playing.
            if ((HurtCue == null || !HurtCue.IsPlaying) && random.Next(1, 2) == 1)
            {
                PlayCue("EnemyHurt", ref HurtCue);
            }
            
            // On death, Dying is set, which blocks further damage and switches HandleAI and Update
            // to the float-away path. The health bar is hidden, the light turns red, the player
            // scores 20, an item may drop, and the level's enemy counter and its "x N" label are
            // decremented.
            if (_Life <= 0)
            {
                hurtLight.LightColor = Color.Red;
                hurtLight.IsAlive = true;

                health.IsAlive = false;
                Dying = true;
                player.PlayerScore += 20;
                DropStuff();
                HoboLevel hoboLevel = Level as HoboLevel;
                hoboLevel.EnemyCount--;
                hoboLevel.EnemyCountString = "x " + hoboLevel.EnemyCount;
            }
        }

        /// <summary>
        /// Final removal after the 5000 ms death float: the bar, the light and the actor itself are
        /// all marked not alive.
        /// </summary>
        private void KillAIPlayer()
        {
            health.IsAlive = false;
            hurtLight.IsAlive = false;
            IsAlive = false;
        }

        private void DropStuff()
        {
            // random.Next(5) returns 0–4, so one kill in five drops an item, placed at the enemy's
            // X and Z with Y fixed at 5.
            if (random.Next(5) == 1)
            {
                HoboLevel hoboLevel = Level as HoboLevel;
                if (hoboLevel == null) return;

                DropPosition = Position;
                DropPosition.Y = 5;
                hoboLevel.AddItemDrop(DropPosition);
            }
        }

        private void InflictDamage(Weapon weap, GameTime gameTime)
        {
            // Per-hit damage against a MaxLife of 100: Pistol 20, MachineGun 50, Shotgun 75 and
            // Flamethrower 100. Only the flamethrower kills from full life in one hit, and other
            // item ids deal nothing but still fire the blood effect.
            switch ((Items)weap.ItemId)
            {
                case Items.Shotgun:
                    DecrementLife(75);
                    break;
                case Items.Flamethrower:
                    DecrementLife(100);
                    break;
                case Items.Pistol:
                    DecrementLife(20);
                    break;
                case Items.MachineGun:
                    DecrementLife(50);
                    break;
            }
            blood.Fire(gameTime);
        }

        private void InflictAbilityDamage(Ability ability, GameTime gameTime)
        {
            // These checks are independent ifs. Stank deals 90; Breath deals 10 and starts 5 s of
            // poison with a green light; Gas deals 10 and starts 5 s of slowing with a blue light.
            // Reapplying an effect restarts its timer.
            if (ability is HoboStank)
            {
                DecrementLife(90);
            }

            if (ability is HoboBreath)
            {
                hurtLight.IsAlive = true;
                hurtLight.LightColor = Color.Green;
                DecrementLife(10);
                Poisoned = true;
                PoisonedTime = gameTime.TotalGameTime;
            }
            if (ability is HoboGas)
            {
                hurtLight.IsAlive = true;
                hurtLight.LightColor = Color.Blue;
                DecrementLife(10);
                Slowed = true;
                SlowedTime = gameTime.TotalGameTime;
            }
            blood.Fire(gameTime);
        }
    }
}
