#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Current and previous keyboard and gamepad states of every player. SKELETON, to be completed.
    /// </summary>
    public class BDEInputState
    {
        public const int MaxInputs = 4;
        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        public KeyboardState GetKeyboardState(PlayerIndex player) { return CurrentKeyboardStates[(int)player]; }
        public GamePadState GetGamePadState(PlayerIndex player) { return CurrentGamePadStates[(int)player]; }
        public KeyboardState GetPreviousKeyboardState(PlayerIndex player) { return LastKeyboardStates[(int)player]; }
        public GamePadState GetPreviousGamePadState(PlayerIndex player) { return LastGamePadStates[(int)player]; }

        public void Update() { throw new NotImplementedException(); }
    }
}
