/*
 * Draws the in-game overlay, sized from the title-safe area. It shows a two-sided sanity bar, a
 * vertical ability bar, the weapon icon and magazine, the ability icon, the level, enemy and drink
 * counts, a pointer toward the nearest living enemy and the score. LoadContent must run before
 * Draw, because it loads every texture and reads the player's level, which must be a HoboLevel.
 * Update watches the enemy count: once no enemies remain it starts a timer, and after
 * nextLevelFadeTime it sets the level's transition flag. Draw shows a level-complete message under
 * the same condition.
 */
using System;
using Microsoft.Xna.Framework;
using GardaVo;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using AngryHoboPC.Enemies;
using AngryHoboPC.Levels;

namespace AngryHoboPC.PlayerClasses
{
    class HUD : BDEGameScreen
    {
        SpriteFont font;
        Texture2D SanityBar;
        Player player;

        #region Textures(Icons)

        Texture2D FlameThrowerIcon;
        Texture2D PistolIcon;
        Texture2D ShotgunIcon;
        Texture2D MachineGunIcon;
        Texture2D HoboStankIcon;
        Texture2D HoboBreathIcon;
        Texture2D HoboGasIcon;

        Texture2D weaponTexture;
        Texture2D abilityTexture;
        Texture2D abilityWrapper;
        Texture2D sanityWrapper;

        Texture2D EnemyIcon;
        Texture2D DrinkIcon;
        Texture2D Bullet;
        Texture2D ShotgunShell;

        Texture2D EnemyPointer;

        #endregion

        /// <summary>
        /// Draw recomputes this from the safe-area width, so the LoadContent value only lasts until
        /// the first frame.
        /// </summary>
        int SanityBarWidth;
        /// <summary>
        /// Draw overwrites this with 65 * 0.5, truncated to 32.
        /// </summary>
        int SanityBarHeight = 65;

        Vector2 titleOrigin;
        Vector2 title2Origin;
        Vector2 fontOrigin = Vector2.Zero;
        /// <summary>
        /// Set by SetClosestEnemyPointers; it keeps its last value when no living enemy is found.
        /// </summary>
        Vector2 EnemyPointerPosition;

        /// <summary>
        /// Alpha 100 makes the bar fills semi-transparent.
        /// </summary>
        Color sanityBarBackgroundColor = new Color(128, 128, 128, 100);
        Color sanityBarCrazyColor = new Color(255, 0, 0, 100);
        Color sanityBarSaneColor = new Color(0, 255, 0, 100);

        const string SanityMessage = "Sanity";
        const string InsanityMessage = "Insanity";

        public string LevelComplete { get;set;}
        public string LevelNumber   { get; set; }

        /// <summary>
        /// Milliseconds between clearing the last enemy and asking the level to move on.
        /// </summary>
        double nextLevelFadeTime = 4000;
        /// <summary>
        /// TimeSpan.Zero means the end-of-level timer has not started yet.
        /// </summary>
        TimeSpan TransitionTime = TimeSpan.Zero;



        public HUD()
            : base()
        {
            IsPopup = false;
            // HUD type screen that does not respond directly to user input
            IsHUD = true;
        }

        /// <summary>
        /// This is the constructor to use, because LoadContent and Draw read player without a null
        /// check.
        /// </summary>
        public HUD(Player player)
            : this()
        {
            this.player = player;
        }

        public override void LoadContent()
        {
            font = GalnoTroGame.ContentManager.Load<SpriteFont>("menufont");
            SanityBar = GalnoTroGame.ContentManager.Load<Texture2D>("HealthBar");
            FlameThrowerIcon = GalnoTroGame.ContentManager.Load<Texture2D>("FlameIcon");
            PistolIcon = GalnoTroGame.ContentManager.Load<Texture2D>("PistolIcon");
            ShotgunIcon = GalnoTroGame.ContentManager.Load<Texture2D>("ShotgunIcon");
            MachineGunIcon = GalnoTroGame.ContentManager.Load<Texture2D>("TommyGunIcon");
            HoboStankIcon = GalnoTroGame.ContentManager.Load<Texture2D>("StankIcon");
            HoboBreathIcon = GalnoTroGame.ContentManager.Load<Texture2D>("BreathIcon");
            HoboGasIcon = GalnoTroGame.ContentManager.Load<Texture2D>("GasIcon");
            abilityWrapper = GalnoTroGame.ContentManager.Load<Texture2D>("AbilityBarWrapper");
            sanityWrapper = GalnoTroGame.ContentManager.Load<Texture2D>("HealthBarWrapper");
            EnemyIcon = GalnoTroGame.ContentManager.Load<Texture2D>("EnemyIcon");
            DrinkIcon = GalnoTroGame.ContentManager.Load<Texture2D>("DrinkIcon");
            Bullet = GalnoTroGame.ContentManager.Load<Texture2D>("BulletT");
            ShotgunShell = GalnoTroGame.ContentManager.Load<Texture2D>("ShotgunShell");
            EnemyPointer = GalnoTroGame.ContentManager.Load<Texture2D>("EnemyIcon");

            // Only a starting value; see SanityBarWidth.
            SanityBarWidth = 60 * SanityBar.Width / 100;
            titleOrigin = font.MeasureString(SanityMessage);
            title2Origin = font.MeasureString(InsanityMessage);

            // With the as cast, a level that is not a HoboLevel becomes null, and the next line
            // then throws.
            var level = (player.Level as HoboLevel);
            LevelNumber = level.LevelNumber.ToString();
            LevelComplete = "Level " + level.LevelNumber.ToString() + " complete";
        }

        public override void Draw(GameTime gameTime)
        {

            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // Halves sizes taken from texture dimensions, such as the wrapper heights.
            float ScreenSpaceRelationship = 0.5f;

            spriteBatch.Begin();

            Rectangle titleSafeArea = graphics.Viewport.TitleSafeArea;
            Vector2 TitleSafeArea = new Vector2(titleSafeArea.Left, titleSafeArea.Top);
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            
            // Determine the origin of the action bar, 20% of the screen width form the left, and near the bottom of the screen.
            Vector2 origin = new Vector2(titleSafeArea.Width / 5, titleSafeArea.Height - 1);
            Vector2 actionBarOrigin = new Vector2(titleSafeArea.Width, titleSafeArea.Height - 1);
            
            // Calculate the left and right justified text positions (in title safe area...the stuff that will be shown on a projector or CRT)
            Vector2 leftJustifiedPosition = TitleSafeArea + new Vector2(0, 0);
            // Starts 10% of the width in from the left edge, plus half a weapon icon; the score is
            // drawn here.
            Vector2 rightJustifiedPosition = new Vector2(titleSafeArea.Left + (int)(titleSafeArea.Width * 0.1f) + FlameThrowerIcon.Width / 2, titleSafeArea.Top);
            
            Color textShadowColor = new Color(192, 192, 192) * TransitionAlpha;
            
            // Scale of the HUD text
            float scale = 1.25f;
            
            // Some math to keep the position of the sanity bar within an acceptable range as it transitions in
            origin.Y = (origin.Y) - (transitionOffset * 100f);

            // Both the sanity bar height and the ability bar placement derive from this scaled
            // wrapper height.
            int sanityWrapperHeight = (int)(sanityWrapper.Height * ScreenSpaceRelationship);

            // BRING IN THE SANITY
            int barWidthSane = (int)(((float)SanityBar.Width) / 3 * player.Saneness);
            int barWidthCrazy = (int)(((float)SanityBar.Width) / 3 * player.Crazy);

            // 30% of the safe width; e.g. a 1280-wide area gives 384.
            SanityBarWidth = 18 * titleSafeArea.Width / 60;
            SanityBarHeight = (int)(65f * ScreenSpaceRelationship);
            // 55% of the safe width; e.g. 1280 gives 704.
            int sanityWrapperWidth = 11 * titleSafeArea.Width / 20;

            // 39.2% of the width in integer math; e.g. 196 * 1280 / 500 = 501.
            int xSanityWrapperPosition = 196 * titleSafeArea.Width / 500 + titleSafeArea.Left;
            // Scales the bottom of the safe area by 1.049 and then lifts the result by the wrapper
            // height.
            int ySanityBarPosition = (int)((titleSafeArea.Height + titleSafeArea.Top) * 1.049f) - sanityWrapperHeight;
            // 52.5% of the width; e.g. 1280 gives 672, so the bar's midpoint is at 672 + 192 =
            // 864.
            int xSanityBarPosition = 105 * titleSafeArea.Width / 200 + titleSafeArea.Left;

            Rectangle sanityBarBackground = new Rectangle(xSanityBarPosition, ySanityBarPosition, SanityBarWidth, SanityBarHeight);
            // Every bar samples the texture from row 45 down; the grey background spans the full
            // bar width.
            spriteBatch.Draw(SanityBar, sanityBarBackground, new Rectangle(0, 45, SanityBarWidth, SanityBarHeight), sanityBarBackgroundColor);
            
            // The red "crazy" part starts at the bar's midpoint and grows to the right.
            Rectangle sanityBarCrazy = new Rectangle(xSanityBarPosition + SanityBarWidth / 2, ySanityBarPosition, barWidthCrazy, SanityBarHeight);
            spriteBatch.Draw(SanityBar, sanityBarCrazy, new Rectangle(0, 45, barWidthCrazy, SanityBarHeight), sanityBarCrazyColor);
            
            // The green "sane" part ends at the midpoint and grows to the left, so the two fills
            // meet in the centre.
            Rectangle sanityBarSane = new Rectangle(xSanityBarPosition + SanityBarWidth/2 - barWidthSane, ySanityBarPosition, barWidthSane, SanityBarHeight);
            spriteBatch.Draw(SanityBar, sanityBarSane, new Rectangle(0, 45, barWidthSane, SanityBarHeight), sanityBarSaneColor);

            // The wrapper is drawn after the fills so it frames them; its bottom edge sits on the
            // bottom of the safe area.
            Rectangle sanityWrapperArea = new Rectangle(xSanityWrapperPosition, titleSafeArea.Height - sanityWrapperHeight + titleSafeArea.Top, sanityWrapperWidth, sanityWrapperHeight);
            spriteBatch.Draw(sanityWrapper, sanityWrapperArea, new Rectangle(0, 0, sanityWrapper.Width, sanityWrapper.Height), new Color(255, 255, 255, 200));


            int wrapperWidth = (int)(abilityWrapper.Width * ScreenSpaceRelationship);
            int leftwardAmount = (int)(sanityWrapperHeight * 0.69f);
            // The ability bar is 1.2 times the sanity bar height, e.g. 32 * 1.2 = 38.
            int abilityBarHeight = (int)(this.SanityBarHeight * 1.2f);
            int abilityLocation = titleSafeArea.Top + (int)(titleSafeArea.Height * 0.05);
            int abilityHeight = (int)(titleSafeArea.Height * 0.8f) + titleSafeArea.Top;

            // BRING IN THE ABILITY
            int abilityBarWidth = 25 * titleSafeArea.Height / 60;
            int drawWidth = (int)(abilityBarWidth * player.AbilityProgress);
            Rectangle abilityBarBackground = new Rectangle(titleSafeArea.Left + leftwardAmount, abilityLocation + abilityHeight / 4, abilityBarWidth, abilityBarHeight);
            // PiOver2 radians = 90 degrees
            spriteBatch.Draw(SanityBar, abilityBarBackground, new Rectangle(0, 45, abilityBarWidth, abilityHeight), sanityBarBackgroundColor, MathHelper.PiOver2, fontOrigin, SpriteEffects.None, 0);
            // Moving the fill down by abilityBarWidth - drawWidth anchors it at the bottom end, so
            // it grows upward; e.g. 300 - 120 moves it down 180.
            Rectangle abilityBarSize = new Rectangle(titleSafeArea.Left + leftwardAmount, abilityLocation + abilityHeight / 4 + abilityBarWidth - drawWidth, (int)(abilityBarWidth * ((float)drawWidth / abilityBarWidth)), abilityBarHeight);
            spriteBatch.Draw(SanityBar, abilityBarSize, new Rectangle(0, 45, drawWidth, abilityHeight), sanityBarCrazyColor, MathHelper.PiOver2, fontOrigin, SpriteEffects.None, 0);
            
            // The wrapper is drawn last so it frames the rotated bars.
            spriteBatch.Draw(abilityWrapper, new Rectangle(titleSafeArea.Left, abilityLocation, wrapperWidth, abilityHeight), new Color(255, 255, 255, 240));
            
            Vector2 messageSize = font.MeasureString(player.AmmoCount);
            // The 10% margin keeps the right-aligned ammo text clear of the safe-area edge.
            messageSize = messageSize * 1.1f;

            // Position of the ammo count.
            Vector2 pos = new Vector2(titleSafeArea.Width - messageSize.X + titleSafeArea.Left, (float)titleSafeArea.Top);
            spriteBatch.DrawString(font, player.AmmoCount, pos, new Color(255, 0, 0, 100), 0f, fontOrigin, 1f, SpriteEffects.None, 0f);


            // Displays the equipped weapon icon.
            Rectangle weaponIconRegion = new Rectangle((int)(titleSafeArea.Width + titleSafeArea.Left - FlameThrowerIcon.Width * 0.6f - messageSize.X), titleSafeArea.Top, FlameThrowerIcon.Width / 2, FlameThrowerIcon.Height / 2);

            // Any item id not listed here shows the flame-thrower icon.
            switch (player.PlayerInventory.EquippedWeapon.ItemId)
            {
                case (int)CommonClasses.Items.Shotgun:
                weaponTexture = ShotgunIcon;
                break;
                case (int)CommonClasses.Items.Pistol:
                weaponTexture = PistolIcon;
                break;
                case (int)CommonClasses.Items.MachineGun:
                weaponTexture = MachineGunIcon;
                break;
                default:
                weaponTexture = FlameThrowerIcon;
                break;
            }
            spriteBatch.Draw(weaponTexture, weaponIconRegion, Color.White);

            // Displays the ammo count left like bullets.
            int bulletRenderX = (int)(titleSafeArea.Width * 0.95f) + titleSafeArea.Left;
            int bulletRenderY = titleSafeArea.Top + weaponIconRegion.Height;

            for (int i = 0; i < (player.PlayerInventory.EquippedWeapon.LeftInMagazine); i++)
            {
                // Each icon is drawn at half size, a quarter of its width left of the one before,
                // so neighbouring icons overlap; e.g. 6 rounds give 6 icons.
                Rectangle bulletRegion = new Rectangle(bulletRenderX - (int)(Bullet.Width * 0.25f) * i, bulletRenderY, (int)(Bullet.Width * 0.5f), (int)(Bullet.Height * 0.5f));
                switch (player.PlayerInventory.EquippedWeapon.ItemId)
                {
                    case (int)CommonClasses.Items.Shotgun:
                        spriteBatch.Draw(ShotgunShell, bulletRegion, Color.White);
                        break;
                    case (int)CommonClasses.Items.MachineGun:
                    case (int)CommonClasses.Items.Pistol:
                        spriteBatch.Draw(Bullet, bulletRegion, Color.White);
                        break;
                    // Weapons other than these three draw no magazine icons, although the loop
                    // still runs.
                    default:
                        break;
                }
            }

            // Displays the player's current ability or power.

            Rectangle abilityRegion = new Rectangle(titleSafeArea.Left + (int)(titleSafeArea.Width * 0.07f), titleSafeArea.Top, FlameThrowerIcon.Width / 2, FlameThrowerIcon.Height / 2);

            // An ability outside these three cases gets no icon; the null check below skips the
            // draw.
            switch (player.PlayerInventory.EquippedAbility.AbilityID)
            {
                case CommonClasses.Abilities.Breath:
                    abilityTexture = HoboBreathIcon;
                    break;
                case CommonClasses.Abilities.Gas:
                    abilityTexture = HoboGasIcon;
                    break;
                case CommonClasses.Abilities.Stank:
                    abilityTexture = HoboStankIcon;
                    break;
                default:
                    abilityTexture = null;
                    break;
            }

            if (abilityTexture != null)
                spriteBatch.Draw(abilityTexture, abilityRegion, Color.White);


            //Displays the current level
            var level = (player.Level as HoboLevel);
            Vector2 LevelMessageSize = font.MeasureString(LevelNumber);

            // The level number is right-aligned in the bottom-right corner, with a 40% margin on
            // its width.
            Vector2 levelPosition = new Vector2(titleSafeArea.Width - (LevelMessageSize.X * 1.4f) + titleSafeArea.Left, titleSafeArea.Height - LevelMessageSize.Y + titleSafeArea.Top);
            spriteBatch.DrawString(font, LevelNumber, levelPosition, new Color(255, 0, 0, 100), 0f, fontOrigin, scale, SpriteEffects.None, 0f);

            // Displays the remaining enemies on the level
            Vector2 enemyCountPosition = new Vector2(titleSafeArea.Left + (int)((float)EnemyIcon.Width *1), titleSafeArea.Height + titleSafeArea.Top - EnemyIcon.Height / 4);
            spriteBatch.DrawString(font, level.EnemyCountString, enemyCountPosition, new Color(255, 0, 0, 100), 0f, fontOrigin, scale, SpriteEffects.None, 0f);

            Rectangle enemyCountIconPosition = new Rectangle(titleSafeArea.Left+EnemyIcon.Width/2, titleSafeArea.Height + titleSafeArea.Top - EnemyIcon.Height / 2, EnemyIcon.Width / 2, EnemyIcon.Height / 2);
            spriteBatch.Draw(EnemyIcon, enemyCountIconPosition, Color.White);

            // Displays the remaining drinks in the inventory
            Vector2 drinkMessageSize = font.MeasureString(player.DrinksCount) * 1.2f;
            // bulletRenderY already includes Top and the icon height, so the drink counter sits
            // two icon heights plus twice Top below the top edge.
            int drinkCounterPositionHeight = titleSafeArea.Top + weaponIconRegion.Height + bulletRenderY;
            
            Vector2 drinkCounterPosition = new Vector2(titleSafeArea.Width - drinkMessageSize.X + titleSafeArea.Left, drinkCounterPositionHeight);
            spriteBatch.DrawString(font, player.DrinksCount, drinkCounterPosition, new Color(255, 0, 0, 100), 0f, fontOrigin, 1f, SpriteEffects.None, 0f);

            Rectangle drinksCountIconPosition = new Rectangle((int)(titleSafeArea.Width - DrinkIcon.Width/3 - drinkMessageSize.X) + titleSafeArea.Left, drinkCounterPositionHeight - DrinkIcon.Height / 4, DrinkIcon.Width / 2, DrinkIcon.Height / 2);
            spriteBatch.Draw(DrinkIcon, drinksCountIconPosition, Color.White);

            
            // Uses the same test as Update, so the message stays up during the whole wait before
            // the next level.
            if (level.RemainingEnemiesCount() <= 0)
            {
                var size = font.MeasureString(LevelComplete);
                spriteBatch.DrawString(font, LevelComplete, new Vector2(titleSafeArea.Width / 2 - size.X/2 + titleSafeArea.Left, titleSafeArea.Height / 2 - size.Y / 2 + titleSafeArea.Top), new Color(255, 0, 0, 100));
            }

            // Runs on every frame, so the pointer follows the player as they move.
            SetClosestEnemyPointers();

            //Draw direction to next enemy pointer
            float enemyPointerReducer = 0.3f;
            Rectangle enemyPointerDirection = new Rectangle((int)EnemyPointerPosition.X, (int)EnemyPointerPosition.Y, (int)(EnemyPointer.Width * enemyPointerReducer), (int)(EnemyPointer.Height * enemyPointerReducer));
            spriteBatch.Draw(EnemyPointer,enemyPointerDirection, new Color(255, 255, 255, 10));


            // The top-left copy of the score appears only when debugDrawStats is off; the copy at
            // rightJustifiedPosition is always drawn.
            if (!player.debugDrawStats)
                spriteBatch.DrawString(font, player.PlayerScoreString, leftJustifiedPosition, new Color(255, 0, 0, 100), 0f, fontOrigin, scale, SpriteEffects.None, 0f);
            spriteBatch.DrawString(font, player.PlayerScoreString, rightJustifiedPosition, new Color(255, 0, 0, 100), 0f, fontOrigin, scale, SpriteEffects.None, 0f);
            
            spriteBatch.End();
        }

        /// <summary>
        /// E.g. if the last enemy dies at 60000 ms, TransitionTime is fixed then, and the flag is
        /// set on the first Update after 64000 ms.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            var level = (player.Level as HoboLevel);

            if (level.RemainingEnemiesCount() <= 0)
            {
                // Only the first Update with no enemies left records the start, so the wait is
                // measured from that frame.
                if (TransitionTime == TimeSpan.Zero)
                    TransitionTime = gameTime.TotalGameTime;

                double timeDiff = gameTime.TotalGameTime.TotalMilliseconds - TransitionTime.TotalMilliseconds;
                if (timeDiff > nextLevelFadeTime)
                {
                    level.transitionToNextLevel = true;
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

        /// <summary>
        /// Scans every level object for the nearest AIPlayer that is alive and not dying, then
        /// places the pointer on a circle around the centre of the safe area.
        /// </summary>
        private void SetClosestEnemyPointers()
        {
            //Find closest enemy
            AIPlayer closestEnemy = null;
            float closestDistance = float.MaxValue;

            foreach (BDELevelObject obj in player.Level.AllLevelObjects)
            {
                if (obj is AIPlayer)
                {
                    AIPlayer enemy = obj as AIPlayer;
                    if (enemy.IsAlive && !enemy.Dying)
                    {
                        var dist = Vector3.Distance(player.Position, obj.Position);
                        // Using <= means that among enemies at equal distance, the last one found
                        // wins.
                        if (dist <= closestDistance)
                        {
                            closestDistance = dist;
                            closestEnemy = enemy;
                        }
                    }
                }
            }
            // With no living enemies the previous pointer position is kept.
            if (closestEnemy == null)
                return;

            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            Rectangle titleSafeArea = graphics.Viewport.TitleSafeArea;

            // The circle's centre is moved 20 pixels left of the safe area's middle.
            Vector2 centerScreen = new Vector2(titleSafeArea.Width / 2 - 20, titleSafeArea.Height / 2);

            // The vector runs from the enemy to the player; after normalising, it is scaled to 90%
            // of half the safe height, e.g. 0.9 * 360 = 324 pixels for a 720-high area.
            var screenVector = (player.Position - closestEnemy.Position);
            screenVector.Normalize();
            screenVector *= (centerScreen.Y * 0.9f);
            // World X maps to screen X and world Z to screen Y; height is ignored.
            EnemyPointerPosition = centerScreen + new Vector2(screenVector.X, screenVector.Z);
            
        }

    }
}
