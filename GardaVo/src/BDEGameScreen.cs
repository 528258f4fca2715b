#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A layer of the screen stack. The base Update runs the transition: a screen moves on while
    /// it is uncovered, off while covered or exiting, and leaves the manager once fully off.
    /// </summary>
    public class BDEGameScreen
    {
        /// <summary>
        /// Set by AddScreen and kept after removal, so a removed screen can still reach the game.
        /// </summary>
        public BDEScreenManager ScreenManager { get; internal set; }
        public PlayerIndex? ControllingPlayer { get; set; }
        /// <summary>
        /// A popup leaves the screens below it drawn.
        /// </summary>
        public bool IsPopup { get; protected set; }
        /// <summary>
        /// A HUD never takes input focus and never covers the screens below it.
        /// </summary>
        public bool IsHUD { get; protected set; }
        public bool IsExiting { get; protected internal set; }
        public TimeSpan TransitionOnTime { get; protected set; }
        /// <summary>
        /// Zero by default, so ExitScreen removes at once a screen that never runs the base Update.
        /// </summary>
        public TimeSpan TransitionOffTime { get; protected set; }
        /// <summary>
        /// 0 when fully on, 1 when fully off.
        /// </summary>
        public float TransitionPosition { get; protected set; }
        public float TransitionAlpha { get { return 1f - TransitionPosition; } }
        public ScreenState ScreenState { get; protected set; }

        public BDEGameScreen()
        {
            TransitionPosition = 1;
        }

        public virtual void LoadContent() { }
        public virtual void UnloadContent() { }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = UpdateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = UpdateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves TransitionPosition toward on (-1) or off (+1); true while still moving.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = time == TimeSpan.Zero ? 1f : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            TransitionPosition = MathHelper.Clamp(TransitionPosition + delta * direction, 0f, 1f);
            return direction < 0 ? TransitionPosition > 0f : TransitionPosition < 1f;
        }

        public virtual void HandleInput(BDEInputState input, GameTime gameTime) { }
        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Removes the screen at once when it has no off transition, otherwise lets it fade off.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }
    }
}
