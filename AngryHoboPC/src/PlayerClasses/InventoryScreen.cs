/*
 * Draws a popup of two inventory columns cut from one texture, items on the left and weapons on
 * the right. Each column shows arrows when rows lie beyond the visible window, and the focused
 * column shows a highlight on its selected row. Selection and scroll state are read from the
 * player's Inventory on each Draw; the screen keeps only the focus flag. NumPad8 and NumPad2 move
 * the selection, NumPad4 and NumPad6 switch focus, and J removes the screen.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GardaVo;
using Microsoft.Xna.Framework.Input;
using AngryHoboPC.PlayerClasses;
using AngryHoboPC.Screens;

namespace AngryHoboPC.PlayerClasses
{
    class InventoryScreen : BDEGameScreen
    {

        Player player;
        Inventory playerInventory;
        SpriteFont font;
        Texture2D InventoryMain;

        /// <summary>
        /// These sizes match the Inventory texture regions: the column body is 102x237 from y 28,
        /// the arrow strips are 102x25 from y 4 and y 265 (just below the body, since 28 + 237 =
        /// 265), and the highlight is 102x48 from x 158.
        /// </summary>
        static int InventoryItemHeight = 237;
        static int InventoryItemWidth = 102;
        static int InventorySelectedHeight = 48;
        static int InventorySelectedWidth = 102;
        static int InventoryPreviousHeight = 25;
        static int InventoryPreviousWidth = 102;


        /// <summary>
        /// False focuses the items column, so NumPad8 and NumPad2 move the item selection and the
        /// highlight is drawn there; true does both for weapons.
        /// </summary>
        bool weaponsFocused = false;

        /// <summary>
        /// Refreshed in Draw, and only for the focused column.
        /// </summary>
        public int ItemSelected
            ;
        public int WeaponSelected;
        public InventoryScreen()
        {
            IsPopup = true;
            IsHUD = false;
        }

        public InventoryScreen(Player player)
        {
            this.player = player;
            IsPopup = true;
            IsHUD = false;
            playerInventory = player.PlayerInventory;
        }

        public override void LoadContent()
        {
            font = GalnoTroGame.ContentManager.Load<SpriteFont>("menufont");
            InventoryMain = GalnoTroGame.ContentManager.Load<Texture2D>("Inventory");
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice gd = ScreenManager.GraphicsDevice;
            SpriteBatch sb = ScreenManager.SpriteBatch;
            sb.Begin();
            // For a 1280x720 viewport the item column starts at x = 640 - 204 = 436 and y = 720 -
            // 711/2 = 720 - 355 = 365, with integer division done after the multiply; it ends at
            // 602, where the down arrow strip begins.
            int x = ((gd.Viewport.Width/2) - (2 * InventoryItemWidth));
            int y =  (gd.Viewport.Height - (3 * InventoryItemHeight/2));
            Rectangle displayArea = new Rectangle(x,y, InventoryItemWidth, InventoryItemHeight);
            sb.Draw(InventoryMain, displayArea, new Rectangle(0, 28, InventoryItemWidth, InventoryItemHeight), Color.White);
            if (playerInventory.FirstDisplayedItemIndex > 0)
            {
                Rectangle displayArea2 = new Rectangle(x, y-InventoryPreviousHeight, InventoryPreviousWidth, InventoryPreviousHeight);
                sb.Draw(InventoryMain, displayArea2, new Rectangle(0, 4, InventoryPreviousWidth, InventoryPreviousHeight), Color.White);
            }
            // The down arrow shows while rows remain past the visible window, e.g. first index 0
            // with 4 shown and a count of 6 gives 4 < 6; the count used here is
            // InventoryAbilityCount.
            if (playerInventory.FirstDisplayedItemIndex + playerInventory.MaxNumberItemDisplayed < playerInventory.InventoryAbilityCount)
            {
                Rectangle displayArea2 = new Rectangle(x, y+InventoryItemHeight, InventoryPreviousWidth, InventoryPreviousHeight);
                sb.Draw(InventoryMain, displayArea2, new Rectangle(0, 265, InventoryPreviousWidth, InventoryPreviousHeight), Color.White);

            }
            
            if (!weaponsFocused)
            {
                ItemSelected = player.PlayerInventory.SelectedItem;
                // The highlight is offset 48 pixels per selected index from the column top, so
                // index 2 lands at y + 96.
                Rectangle displayArea2 = new Rectangle(x, y + InventorySelectedHeight * ItemSelected, InventorySelectedWidth, InventorySelectedHeight);
                sb.Draw(InventoryMain, displayArea2, new Rectangle(158, 0, InventorySelectedWidth, InventorySelectedHeight), Color.White);
            }
            // The weapon column starts one column width right of centre, at x 742 for a 1280-wide
            // viewport, 204 pixels after the item column's end at 538.
            x = ((gd.Viewport.Width / 2) + InventoryItemWidth);
            y = (gd.Viewport.Height - (3 * InventoryItemHeight / 2));
            Rectangle weaponDisplay = new Rectangle(x, y, InventoryItemWidth, InventoryItemHeight);
            sb.Draw(InventoryMain, weaponDisplay, new Rectangle(0, 28, InventoryItemWidth, InventoryItemHeight), Color.White);
            // The weapon column's arrows follow the weapon scroll state.
            if (playerInventory.FirstDisplayedWeaponIndex > 0)
            {
                Rectangle displayArea2 = new Rectangle(x, y - InventoryPreviousHeight, InventoryPreviousWidth, InventoryPreviousHeight);
                sb.Draw(InventoryMain, displayArea2, new Rectangle(0, 4, InventoryPreviousWidth, InventoryPreviousHeight), Color.White);
            }
            if (playerInventory.FirstDisplayedWeaponIndex + playerInventory.MaxNumberItemDisplayed < playerInventory.InventoryWeaponCount)
            {
                Rectangle displayArea2 = new Rectangle(x, y + InventoryItemHeight, InventoryPreviousWidth, InventoryPreviousHeight);
                sb.Draw(InventoryMain, displayArea2, new Rectangle(0, 265, InventoryPreviousWidth, InventoryPreviousHeight), Color.White);

            }

            if(weaponsFocused)
            {
                WeaponSelected = player.PlayerInventory.SelectedWeapon;
                Rectangle displayArea2 = new Rectangle(x, y + InventorySelectedHeight * WeaponSelected, InventorySelectedWidth, InventorySelectedHeight);
                sb.Draw(InventoryMain, displayArea2, new Rectangle(158, 0, InventorySelectedWidth, InventorySelectedHeight), Color.White);
            }

            sb.End();
        }

        public override void HandleInput(BDEInputState input, GameTime gameTime)
        {
            // Input is read for the player index stored by PressStartScreen, which also becomes
            // this screen's ControllingPlayer.
            ControllingPlayer = PressStartScreen.ControllingPlayerIndex;

            GamePadState gamePadState = input.GetGamePadState(ControllingPlayer.Value);
            KeyboardState keyboardState = input.GetKeyboardState(ControllingPlayer.Value);
            KeyboardState previousKeyBoardState = input.GetPreviousKeyboardState(ControllingPlayer.Value);
            // The current keyboard state is replaced by the first entry of CurrentKeyboardStates
            // when it has any, or else polled for PlayerIndex.One, while the previous state still
            // comes from the controlling player.
            if (input.CurrentKeyboardStates.Length > 0)
            {
                keyboardState = input.CurrentKeyboardStates[0];
            }
            else
            {
                keyboardState = Keyboard.GetState(PlayerIndex.One);
            }


            // Each move fires only on the frame the key goes down, so holding it steps once; if
            // NumPad8 and NumPad2 are newly pressed together, the else-if lets NumPad8 win.
            if (keyboardState.IsKeyDown(Keys.NumPad8)  && !previousKeyBoardState.IsKeyDown(Keys.NumPad8))
            {
                if (weaponsFocused)
                {
                    playerInventory.DecrementCurrentlySelectedWeapon();
                }
                else
                {
                    playerInventory.DecrementCurrentlySelectedItem();
                }
            }
            else if (keyboardState.IsKeyDown(Keys.NumPad2) && !previousKeyBoardState.IsKeyDown(Keys.NumPad2))
            {
                if (weaponsFocused)
                {
                    playerInventory.IncrementCurrentlySelectedWeapon(); 
                }
                else
                {
                    playerInventory.IncrementCurrentlySelectedItem();
                }
            }

            // J has no previous-state check and does not return, so the focus checks below still
            // run in the frame the screen asks to be removed.
            if (keyboardState.IsKeyDown(Keys.J))
            {
                ScreenManager.RemoveScreen(this);
            }
            // The two checks run in this order, so a frame that clears weaponsFocused can also see
            // NumPad6. That only happens if both keys are newly pressed in the same frame.
            if (weaponsFocused)
            {
                if (keyboardState.IsKeyDown(Keys.NumPad4) && !previousKeyBoardState.IsKeyDown(Keys.NumPad4))
                {
                    weaponsFocused = false;
                }
            }
            if (!(weaponsFocused))
            {
                if (keyboardState.IsKeyDown(Keys.NumPad6) && !previousKeyBoardState.IsKeyDown(Keys.NumPad6))
                {
                    weaponsFocused = true;
                }
            }
            
        }


    }
}
