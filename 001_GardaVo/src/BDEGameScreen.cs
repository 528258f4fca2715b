#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace GardaVo
{
    /// <summary>
    /// A layer of the screen stack. SKELETON, to be completed.
    /// </summary>
    public class BDEGameScreen
    {
        public BDEScreenManager ScreenManager { get; internal set; }
        public PlayerIndex? ControllingPlayer { get; set; }
        public bool IsPopup { get; protected set; }
        public bool IsHUD { get; protected set; }
        public bool IsExiting { get; protected internal set; }
        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }
        public float TransitionPosition { get; protected set; }
        public float TransitionAlpha { get { return 1f - TransitionPosition; } }
        public ScreenState ScreenState { get; protected set; }

        public virtual void LoadContent() { }
        public virtual void UnloadContent() { }
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) { throw new NotImplementedException(); }
        public virtual void HandleInput(BDEInputState input, GameTime gameTime) { }
        public virtual void Draw(GameTime gameTime) { }
        public void ExitScreen() { throw new NotImplementedException(); }
    }
}
