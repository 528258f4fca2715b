/*
 * Controls the hobo player: sanity from 0 to 100, ability charge, score text and animation state.
 * HandleInput reads keyboard and gamepad for the controlling player index to set Velocity and Yaw.
 * It also fires, reloads and switches weapons, triggers and cycles abilities, drinks sanity juice
 * and pauses. Update shows static at low sanity, recharges the ability one point every eight
 * updates and runs the base update. It then places the equipped weapon and flame backpack relative
 * to the player. Sanity reaching zero through DecrementSanity, or forceGameOver, ends the game
 * through GameOver.
 */
#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using GardaVo;
using AngryHoboPC.Screens;
using Microsoft.Xna.Framework.GamerServices;
using AngryHoboPC.CommonClasses;
using AngryHoboPC.Levels;
#endregion

namespace AngryHoboPC.PlayerClasses
{
    public class Player : BDEPlayer
    {
        #region Variables
        /// <summary>
        /// GetAnimationCallBack picks the animation from this state; HandleInput here only switches
        /// between Standing and Running.
        /// </summary>
        public enum PlayerState
        {
            Standing, Running, Attacked, Drinking
        }

        // Sanity limits
        private const int MaxSanity = 100;
        private const int MinSanity = 0;

        public PlayerState CurrentState = PlayerState.Standing;
        public int Sanity { get { return _Sanity; } }
        private int _Sanity; // SanityLevel
        public BDEMenuScreen CurrentScreen;
        private InventoryScreen PlayerInventoryGUI;
        /// <summary>
        /// The setter keeps the display string in step, padded to nine digits, so 42 becomes
        /// "000000042".
        /// </summary>
        public int PlayerScore { get { return _playerScore; } set { _playerScore = value; PlayerScoreString = PlayerScore.ToString("000000000"); } }
        public string PlayerScoreString { get; set; }
        public string AmmoCount { get; set; }
        public string DrinksCount { get; set; }
        /// <summary>
        /// Rises from 0 at sanity 50 or above to 1 at sanity 0. At sanity 20 it is (50 − 20) / 50 =
        /// 0.6.
        /// </summary>
        public float Crazy
        {
            get
            {
                return Math.Max((MaxSanity - 50) - _Sanity,0f )/ (float)(MaxSanity - 50);
            }
        }
        /// <summary>
        /// Mirror of Crazy: 0 at sanity 50 or below, 1 at 100. The starting sanity of 80 gives (80
        /// − 50) / 50 = 0.6.
        /// </summary>
        public float Saneness
        {
            get
            {
                return 
                    (float)Math.Max(_Sanity - 50, 0) / (MaxSanity - 50);
            }
        }
        /// <summary>
        /// Charge as a fraction of MaxSanity. The clamps in the increment and decrement methods
        /// keep it within 0–1, so 75 points reads 0.75.
        /// </summary>
        public float AbilityProgress 
        { 
            get 
            {
                if (_AbilityProgress <= 0)
                {
                    return 0;
                }
                return ((float)_AbilityProgress / MaxSanity);
            } 
        }
        /// <summary>
        /// Number of Update calls per charge point, so recharging from 0 to 100 takes 800 updates.
        /// </summary>
        private int AbilityProgressRate = 8;

        Cue Noise;
        Random random;
        public bool debugDrawStats = true;
        public Inventory PlayerInventory;
        private int _AbilityProgress;
        private int AbilityUpdateCounter;
        private float animationBlendRate;
        private int _playerScore;
        public PlayerBackbackAddon flameBackpack;
        /// <summary>
        /// While set, every Update calls GameOver.
        /// </summary>
        public bool forceGameOver = false;
        #endregion

        #region Player Methods

        public Player()
            : base("oldHobo", BDELevelObject.BoundingType.ObjectAlignedBox)
        {
            BDEObjectOrientedBoundingBox boundingBox = new BDEObjectOrientedBoundingBox(new Vector3(0,0,0), new Vector3(4,8,4), Quaternion.Identity);
            SetOOBoundingBox(boundingBox);
            SpecularIntensity = 0.0f;
            SpecularPower = 0.0f;
            Scale = new Vector3(0.9f);
            Acceleration = new Vector3(0, -10, 0);
            InitialPitch = -(float)Math.PI / 2; // -90Deg
            Name = "Player";

            // Starts at sanity 80 and a full charge of 100, so the equipped ability can be
            // triggered right away.
            _Sanity = 80;
            _AbilityProgress = 100;
            PlayerInventory = new Inventory(this);
            PlayerInventoryGUI = new InventoryScreen(this);
            CastsShadow = true;
            random = new Random();
            PlayerScore = 0;

            // Added to the level in LoadContent, and switched on or off when weapon cycling moves
            // into or out of a Flamethrower.
            flameBackpack = new PlayerBackbackAddon(-1, "flamebackpack", BoundingType.None, this);
            
        }


        /// <summary>
        /// Loads the player's content.
        /// </summary>
        public override void LoadContent()
        {
            Level.AddGameObject(flameBackpack);
            PlayerInventory.LoadContent();
            base.LoadContent();
        }


        /// <summary>
        /// Handles the player's input.
        /// </summary>
        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {
            // Elapsed time in seconds. When it is zero the whole method returns, so no input,
            // including pause, is handled that frame.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;

            if (elapsedTime == 0)
                return;

            // gets player input state
            GamePadState gamePadState = input.GetGamePadState(PressStartScreen.ControllingPlayerIndex.Value);
            // Every state read uses ControllingPlayerIndex.Value, which throws if no index has
            // been set.
            KeyboardState keyboardState = input.GetKeyboardState(PressStartScreen.ControllingPlayerIndex.Value);
            KeyboardState oldKeyboardState = input.GetPreviousKeyboardState(PressStartScreen.ControllingPlayerIndex.Value);
            GamePadState oldGamePadState = input.GetPreviousGamePadState(PressStartScreen.ControllingPlayerIndex.Value);

            // checks if guide button is pressed
            if (Guide.IsVisible)
            {
                GalnoTroGame.AudioEngine.StopAudio();
                PlayCue("Pause", ref Noise);
                GalnoTroGame.ScreenManager.AddScreen(new PauseScreen(this));
            }

            // Unplugging the gamepad pauses; keyboard-only play, with no pad before either, goes on.
            if (!gamePadState.IsConnected && oldGamePadState.IsConnected)
            {
                GalnoTroGame.AudioEngine.StopAudio();
                PlayCue("Pause", ref Noise);
                GalnoTroGame.ScreenManager.AddScreen(new PauseScreen(this, true));
            }

            // increment and slow down the direction vectors.
            float MovementSpeed = 50 * elapsedTime;
            float TurningSpeed = 4 * elapsedTime;
            float RightMovementSpeed = 0;

            // Move left and right with left analog
            Vector3 Direction = Vector3.Zero;
            Direction.Z = gamePadState.ThumbSticks.Left.Y;
            // Stick X is negated so pushing left gives positive X, the same sign the A key adds
            // below.
            Direction.X = -gamePadState.ThumbSticks.Left.X;

            // turns left and right with the right thumb stick.
            RightMovementSpeed = -gamePadState.ThumbSticks.Right.X;

            // Keys overwrite the stick's Z rather than add to it. With W and S both held, S is
            // checked last and wins with −1.
            if (keyboardState.IsKeyDown(Keys.W) || keyboardState.IsKeyDown(Keys.Up))
            {
                Direction.Z = 1;
            }

            if (keyboardState.IsKeyDown(Keys.S) || keyboardState.IsKeyDown(Keys.Down))
            {
                Direction.Z = -1;
            }

            // Subtracting Vector3.Right gives X −1 and subtracting Vector3.Left gives +1. These
            // add to the stick value, so both keys cancel, and a key plus a full stick reaches
            // magnitude 2.
            if (keyboardState.IsKeyDown(Keys.D))
            {
                Direction -= Vector3.Right;
            }

            if (keyboardState.IsKeyDown(Keys.A))
            {
                Direction -= Vector3.Left;
            }

            // Arrow keys add to the negated right-stick X, so Left turns the same way as pushing
            // the right stick left.
            if (keyboardState.IsKeyDown(Keys.Left))
            {
               RightMovementSpeed += 1;
            }

            if (keyboardState.IsKeyDown(Keys.Right))
            {
                RightMovementSpeed -= 1;
            }

            // checks if Q key is pressed (special attack)
            if (((keyboardState.IsKeyDown(Keys.Q) && !oldKeyboardState.IsKeyDown(Keys.Q)) || (gamePadState.IsButtonDown(Buttons.LeftTrigger) && !oldGamePadState.IsButtonDown(Buttons.LeftTrigger))))
            {
                // Needs an equipped ability, a full charge (100 points gives 1 × 100 = 100) and an
                // ability not yet marked Used. The charge then drops to 0, and setting Used keeps
                // this branch from triggering the same ability again.
                if (PlayerInventory.EquippedAbility != null && this.AbilityProgress * 100 >= 100 && !PlayerInventory.EquippedAbility.Used)
                {
                    PlayerInventory.EquippedAbility.Activate(gameTime);
                    this.DecrementAbilityProgress(MaxSanity);
                    PlayerInventory.EquippedAbility.Used = true;
                }


            }

            // cycles through abilities
            if (gamePadState.IsButtonDown(Buttons.LeftShoulder) && !oldGamePadState.IsButtonDown(Buttons.LeftShoulder))
            {
                PlayerInventory.NextAbility();
            }
          
            // The 2 key and the left shoulder both cycle abilities on a fresh press.
            if (keyboardState.IsKeyDown(Keys.D2) && !oldKeyboardState.IsKeyDown(Keys.D2))
            {
                PlayerInventory.NextAbility();
            }

            // checks if right trigger or F key is pressed
            if (keyboardState.IsKeyDown(Keys.F) || gamePadState.IsButtonDown(Buttons.RightTrigger))
            {
                // Automatic weapons fire on every frame the input is held. Semi-automatic ones
                // fire only when neither F nor the right trigger was down last frame, so holding F
                // also blocks a new trigger press.
                if (!PlayerInventory.EquippedWeapon.semiAuto ||
                    (!oldGamePadState.IsButtonDown(Buttons.RightTrigger) &&
                    !oldKeyboardState.IsKeyDown(Keys.F)))
                {
                    // This path reads EquippedWeapon without a null check, so a weapon must be
                    // equipped whenever fire input arrives.
                    PlayerInventory.EquippedWeapon.FireWeapon(gameTime);

                    // plays sound
                    if ((Noise == null || !Noise.IsPlaying) && random.Next(1, 30) == 1)
                    {
                        PlayCue("HoboSound", ref Noise);
                    }

                    // sets number of ammo.
                    if (PlayerInventory.EquippedWeapon.ItemId == (int)Items.Pistol)
                    {
                        this.AmmoCount = "x INF";
                    }
                    else
                    {
                        this.AmmoCount = "x " + PlayerInventory.EquippedWeapon.Ammo.ToString();
                    }
                }
            }

            Weapon weapon;
            Weapon weapon2;

            // checks if right shoulder is pressed
            if (gamePadState.IsButtonDown(Buttons.RightShoulder) && !oldGamePadState.IsButtonDown(Buttons.RightShoulder))
            {
                // Capturing the weapon before and after cycling makes the backpack toggle only on
                // a change into or out of a Flamethrower. Cycling between two other weapons leaves
                // the backpack as it is.
                weapon = this.PlayerInventory.EquippedWeapon;
                PlayerInventory.NextWeapon(gameTime);
                weapon2 = this.PlayerInventory.EquippedWeapon;

                if (weapon is Flamethrower && !(weapon2 is Flamethrower))
                {
                    flameBackpack.Deactivate();
                }
                else if (!(weapon is Flamethrower) && weapon2 is Flamethrower)
                {
                    flameBackpack.Activate();
                }
            }

            // checks if 1 key is pressed
            if (keyboardState.IsKeyDown(Keys.D1) && !oldKeyboardState.IsKeyDown(Keys.D1))
            {
                // The keyboard 1 key repeats the right-shoulder weapon switch.
                weapon = this.PlayerInventory.EquippedWeapon;
                PlayerInventory.NextWeapon(gameTime);
                weapon2 = this.PlayerInventory.EquippedWeapon;

                if (weapon is Flamethrower && !(weapon2 is Flamethrower))
                {
                    flameBackpack.Deactivate();
                }
                else if (!(weapon is Flamethrower) && weapon2 is Flamethrower)
                {
                    flameBackpack.Activate();
                }
            }

            // checks if X button is pressed
            if (gamePadState.IsButtonDown(Buttons.X) && !oldGamePadState.IsButtonDown(Buttons.X))
            {
                // X on the gamepad and R on the keyboard both start a reload on a fresh press.
                PlayerInventory.EquippedWeapon.StartReload(gameTime);
            }
            
            // checks if R key is pressed
            if (keyboardState.IsKeyDown(Keys.R) && !oldKeyboardState.IsKeyDown(Keys.R))
            {
                PlayerInventory.EquippedWeapon.StartReload(gameTime);
            }

            // checks if P key is pressed
            if (keyboardState.IsKeyDown(Keys.P) && !oldKeyboardState.IsKeyDown(Keys.P))
            {
                // P and Start pause the same way: stop audio, play the pause cue and push a
                // PauseScreen.
                GalnoTroGame.AudioEngine.StopAudio();
                PlayCue("Pause", ref Noise);
                GalnoTroGame.ScreenManager.AddScreen(new PauseScreen(this));
            }

            // Check if the player wants to pause
            if (gamePadState.IsButtonDown(Buttons.Start) && !oldGamePadState.IsButtonDown(Buttons.Start))
            {
                GalnoTroGame.AudioEngine.StopAudio();
                PlayCue("Pause", ref Noise);
                GalnoTroGame.ScreenManager.AddScreen(new PauseScreen(this));
            }

            if (gamePadState.IsButtonDown(Buttons.Y) && !oldGamePadState.IsButtonDown(Buttons.Y))
            {
                // Drinking spends one juice only when one is left, and adds 50 sanity clamped to
                // 100, so 80 becomes 100.
                if (PlayerInventory.NumSanityDrinks > 0)
                {
                    PlayerInventory.RemoveSanityJuice(1);
                    IncrementSanity(50);
                }
            }

            if (keyboardState.IsKeyDown(Keys.U) && !oldKeyboardState.IsKeyDown(Keys.U))
            {
                if (PlayerInventory.NumSanityDrinks > 0)
                {
                    PlayerInventory.RemoveSanityJuice(1);
                    IncrementSanity(50);
                }
            }

            // Calculate the velocity based on our input
            if (Direction.X != 0 || Direction.Z != 0)
            {
                // Any horizontal input adds 0.08 to Y, which becomes an upward velocity of 0.08 ×
                // MovementSpeed.
                Direction.Y = Direction.Y + 0.08f;
                CurrentState = PlayerState.Running;
            }
            else
            {
                CurrentState = PlayerState.Standing;
            }

            if (keyboardState.GetPressedKeys().Length > 0)
            {
                // Direction is rotated into the player's facing only while some keyboard key, any
                // key at all, is down. With gamepad input alone it stays in the unrotated axes.
                Direction = Vector3.Transform(Direction, Orientation);
            }

            // Velocity of the Activator
            //
            // Important: This is a vector. It stores both a direction (direction) 
            // and a magnitude (speed). 
            //
            Velocity = Direction * MovementSpeed;

            // turns the soldier
            Yaw += RightMovementSpeed * TurningSpeed;

            animationBlendRate = Direction.X;
        }

        /// <summary>
        /// Adds the amount, clamps at MaxSanity and returns the new value, so 80 + 50 gives 100.
        /// </summary>
        public int IncrementSanity(int IncreaseAmount)
        {
            this._Sanity += IncreaseAmount;
            if (_Sanity > Player.MaxSanity)
                _Sanity = Player.MaxSanity;

            return _Sanity;
        }

        /// <summary>
        /// Clamps at MinSanity. Reaching 0 ends the game; any other hit shakes the camera, which
        /// must be an OverheadCamera or the cast throws. From 20, a hit of 30 ends at 0 and calls
        /// GameOver.
        /// </summary>
        public void DecrementSanity(int DecreaseAmount, GameTime gametime)
        {
            this._Sanity -= DecreaseAmount;
            if (_Sanity < MinSanity)
                _Sanity = MinSanity;

            if (_Sanity <= 0)
            {
                GameOver();
            }
            else
            {
                OverheadCamera oc = (OverheadCamera)GalnoTroGame.ActiveCamera;
                oc.Shake(gametime);
            }
        }

        /// <summary>
        /// Needs Level to be a HoboLevel. Stops its music at once, removes CurrentScreen and pushes
        /// a GameOverScreen.
        /// </summary>
        public void GameOver()
        {
            HoboLevel CurrentLevel = (HoboLevel)this.Level;
            CurrentLevel.levelMusic.Stop(AudioStopOptions.Immediate);
            GalnoTroGame.ScreenManager.RemoveScreen(CurrentScreen);
            GalnoTroGame.ScreenManager.AddScreen(new GameOverScreen());
        }

        /// <summary>
        /// Clamped to MaxSanity, the same 100 that counts as a full charge.
        /// </summary>
        public void IncrementAbilityProgress(int amount)
        {
            _AbilityProgress += amount;

            if (_AbilityProgress > MaxSanity)
                _AbilityProgress = MaxSanity;

        }

        /// <summary>
        /// Clamped at 0. Activation passes MaxSanity, draining a full charge to zero.
        /// </summary>
        public void DecrementAbilityProgress(int amount)
        {
            _AbilityProgress -= amount;

            if (_AbilityProgress < 0)
                _AbilityProgress = 0;
        }

        /// <summary>
        /// All three animation names are cleared and BlendWeight reset to 1 first, so states that
        /// set only MainAnimation keep nothing left over from Running. Running blends walk, action
        /// and step at double speed with a weight of 0.5.
        /// </summary>
        public override void GetAnimationCallBack(ref BDEAnimationBlendingInfo AnimationSettings)
        {
            AnimationSettings.MainAnimation = string.Empty;
            AnimationSettings.AddedAnimation = string.Empty;
            AnimationSettings.BlendedAnimation = string.Empty;
            BlendWeight = 1f;

            if (CurrentState == PlayerState.Running)
            {
                AnimationSettings.MainAnimation = "BasicWalk";
                AnimationSettings.AddedAnimation = "Action";
                AnimationSettings.BlendedAnimation = "LeftStep";

                AnimationSettings.MainAnimationSpeedModifier = 2;
                AnimationSettings.AddedAnimationSpeedModifier = 2;
                AnimationSettings.BlendedAnimationSpeedModifier = 2;

                BlendWeight = 0.5f;
            }
            else if (CurrentState == PlayerState.Standing)
            {
                AnimationSettings.MainAnimation = "Action";
                AnimationSettings.MainAnimationSpeedModifier = 2f;

            }
            else if (CurrentState == PlayerState.Attacked)
            {
                AnimationSettings.MainAnimation = "Attacked";
            }
            else if (CurrentState == PlayerState.Drinking)
            {
                AnimationSettings.MainAnimation = "Drinking";
            }
            else
            {
                AnimationSettings.MainAnimation = "Action";
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (forceGameOver)
                GameOver();

            // Static shows below 20 sanity; exactly 20 turns it off.
            if (this.Sanity < 20)
            {
                Level.EnableStatic = true;
            }
            else
            {
                Level.EnableStatic = false;
            }

            // The counter reaches AbilityProgressRate on every eighth call, which gives one point
            // and starts the count over.
            this.AbilityUpdateCounter++;
            // updates ability progress
            if(AbilityUpdateCounter >= AbilityProgressRate)
            {
                this.IncrementAbilityProgress(1);
                AbilityUpdateCounter = 0;
            }

           

            // Runs after the state changes above. The weapon and backpack are placed after it, so
            // they use Position and Yaw as the base update leaves them.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (PlayerInventory.EquippedWeapon != null)
            {
                var newPosition = Position;
                // The offset is rotated by the orientation so the weapon keeps its place relative
                // to the player's facing. Its yaw adds the weapon's YawOffset, which is −1.5 for
                // the shotgun.
                newPosition += Vector3.Transform(PlayerInventory.EquippedWeapon.Offset, this.Orientation);
                PlayerInventory.EquippedWeapon.Position = newPosition;

                PlayerInventory.EquippedWeapon.Yaw = this.Yaw + PlayerInventory.EquippedWeapon.YawOffset;

                // Backpack placement sits inside the weapon check and runs only while the backpack
                // IsAlive.
                if (flameBackpack.IsAlive )
                {
                    var newPositionFire = Position;
                    newPositionFire += Vector3.Transform(flameBackpack.Offset, this.Orientation);
                    flameBackpack.Position = newPositionFire;
                    flameBackpack.Yaw = this.Yaw + flameBackpack.YawOffset;
                }
            }
        }

        #endregion
    }
}
