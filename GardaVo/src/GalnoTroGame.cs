using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GardaVo
{
    /// <summary>
    /// Engine entry point. Its state is static, so every new instance overwrites what the previous
    /// one set.
    /// </summary>
    public class GalnoTroGame : Game
    {
        /// <summary>
        /// Instance of the audio engine.
        /// </summary>
        public static BDEAudioEngine AudioEngine;

        public static bool Initialized = false;

        /// <summary>
        /// Forces the game to update/draw in a single thread if true
        /// </summary>
        public static bool SuppressThreading = false;

        /// <summary>
        /// Draws bounding boxes on all of the objects in the game.
        /// </summary>
        public static bool ShowBoundingBoxes = false;

        /// <summary>
        /// The aspect ratio of the game.
        /// </summary>
        public static float AspectRatio;

        /// <summary>
        /// The Game Frame Rate Counter, which keeps track of what FPS the game is running at.
        /// </summary>
        public static BDEFrameRateCounter FrameRate;

        /// <summary>
        /// The Garbage Amount Counter, which keeps track of how many objects are deleted per frame.
        /// </summary>
        public static BDEGarbageCounter GarbageCounter;


        /// <summary>
        ///  manages all of the game screens.
        /// </summary>
        private static BDEScreenManager screenManager;

        /// <summary>
        /// A Graphics Device Service to pass, so games can access the underlying GraphicsDevice.
        /// </summary>
        private static IGraphicsDeviceService _graphicsDeviceService;

        private static Game _game;

        private static BDECamera _activeCamera;


        /* Statics */
        public static BDEScreenManager ScreenManager
        {
            get { return screenManager; }
            set { screenManager = value; }
        }

        public static IGraphicsDeviceService GraphicsDeviceService
        {
            get { return _graphicsDeviceService; }
            set { _graphicsDeviceService = value; }
        }

        public static Game Game
        {
            get { return _game; }
            set
            {
                _game = value;
                // Also rebinds the static content manager to the new game's Content; a null value
                // throws here.
                _contentManager = _game.Content;
            }
        }

        /// <summary>
        /// The currently active camera for the game.
        /// </summary>
        public static BDECamera ActiveCamera
        {
            get { return _activeCamera; }
            set { _activeCamera = value; }
        }

        /// <summary>
        /// The content manager that must be used to load ALL assets.
        /// </summary>
        protected static ContentManager _contentManager;

        /// <summary>
        /// The content manager that must be used to load ALL assets.
        /// </summary>
        public static ContentManager ContentManager
        {
            get { return _contentManager; }
        }

        /// <summary>
        /// Creates a new instance of GalnoTroGame
        /// </summary>
        /// <param name="service">GraphicsDeviceManager implementation of IGraphicsDeviceService</param>
        /// <param name="contentManager">The content manager that must be used to load ALL assets.</param>
        public GalnoTroGame(IGraphicsDeviceService service, ContentManager contentManager)
        {
            _graphicsDeviceService = service;
            _contentManager = contentManager;

            // Game.Content and the static ContentManager refer to the same manager, so assets load
            // through one cache.
            this.Content = contentManager;

            Setup();
        }

        /// <summary>
        /// Creates a new instance of GalnoTroGame
        /// </summary>
        public GalnoTroGame()
            : this(60)
        {

        }

        /// <summary>
        /// Creates a new instance of GalnoTroGame
        /// </summary>
        /// <param name="TargetFrameRate"></param>
        public GalnoTroGame(long TargetFrameRate)
            : base()
        {
            GraphicsDeviceManager newGraphicsManager = new GraphicsDeviceManager(this);
            _graphicsDeviceService = newGraphicsManager;

            newGraphicsManager.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(GraphicsDeviceManagers_PreparingDeviceSettings);
            newGraphicsManager.PreferMultiSampling = false;

            // With a fixed step, Update is called at the TargetElapsedTime rate set below, not
            // once per drawn frame.
            this.IsFixedTimeStep = true;

            newGraphicsManager.SynchronizeWithVerticalRetrace = true;

            // TimeSpan counts 100 ns ticks, 10,000,000 per second; 60 gives 166,666 ticks, about
            // 16.67 ms. Zero throws DivideByZeroException.
            this.TargetElapsedTime = new TimeSpan(10000000 / TargetFrameRate);

            // 1280x720 yields the 16:9 AspectRatio, about 1.778, computed in Initialize.
            newGraphicsManager.PreferredBackBufferWidth = 1280;
            newGraphicsManager.PreferredBackBufferHeight = 720;

            Setup();
        }

        /// <summary>
        /// Creates the engine's game components and registers them with the game.
        /// </summary>
        private void Setup()
        {
            // instantiate our screen manager.
            screenManager = new BDEScreenManager(this);
            // Setup runs from every constructor, so each instance replaces the static screen
            // manager, counters and audio engine.
            FrameRate = new BDEFrameRateCounter(this);
            GarbageCounter = new BDEGarbageCounter(this);
            AudioEngine = new BDEAudioEngine();
            
            // put it in the base Game Components collection, so its 
            // Update() method gets called.

            Components.Add(screenManager);
            // As registered components these are driven by the game loop rather than called
            // directly.
            Components.Add(FrameRate);
            Components.Add(GarbageCounter);

            SuppressThreading = false;

        }

        /// <summary>
        /// Allows the subclass to initialize the game and perform any 
        /// other initializing they might need.
        /// </summary>
        protected override void Initialize()
        {

            // Make sure our content manager loads from the Content folder
            _contentManager.RootDirectory = "Content";

            // base.Initialize initializes the registered components; the aspect ratio and default
            // camera are set only afterwards.
            base.Initialize();

            int width, height;

            Viewport viewport = GraphicsDeviceService.GraphicsDevice.Viewport;
            width = viewport.Width;
            height = GraphicsDeviceService.GraphicsDevice.Viewport.Height;

            // For example 1280 / 720 is about 1.778. A zero height would give infinity.
            AspectRatio = (float)width / height;

            // A camera assigned before Initialize is kept.
            if (ActiveCamera == null)
                ActiveCamera = new BDECamera();
        }

        /// <summary>
        /// Loops through the available Graphics Adapters to select a device and a refrence driver if necessary.
        /// </summary>
        void GraphicsDeviceManagers_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // Only the first adapter whose description contains "PerfHUD" is chosen, and the
            // reference device is then switched on; with no match the default adapter stays.
            foreach (GraphicsAdapter adapter in GraphicsAdapter.Adapters)
            {
                if (adapter.Description.Contains("PerfHUD"))
                {
                    e.GraphicsDeviceInformation.Adapter = adapter;
                    GraphicsAdapter.UseReferenceDevice = true;
                    break;
                }
            }
        }

    }
}
