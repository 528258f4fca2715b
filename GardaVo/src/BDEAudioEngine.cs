#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace GardaVo
{
    /// <summary>
    /// Plays XACT cues, tracks each playing cue under its own Guid, and positions 3D cues relative
    /// to the active camera. Nothing plays until both Initialize and LoadContent have run, in
    /// either order.
    /// </summary>
    public class BDEAudioEngine
    {
        #region Private Attributes
        private AudioListener listener;
        /// <summary>
        /// These capacities are starting sizes, not limits.
        /// </summary>
        private Dictionary<Guid, ActiveSound> activeSounds = new Dictionary<Guid, ActiveSound>(400);
        private bool Initialized, Loaded;
        private AudioEngine engine;
        private SoundBank soundBank;
        private WaveBank waveBank;
        private List<ActiveSound> pausedSounds = new List<ActiveSound>();
        private List<Guid> toDelete;
        private string XACTFileName, SoundBankName, WaveBankName;
        #endregion

        #region Public attributes
        /// <summary>
        /// Only checked when a cue starts and in Update; setting it does not stop cues that are
        /// already playing.
        /// </summary>
        public bool Mute;
        #endregion

        public BDEAudioEngine()
        {
            toDelete = new List<Guid>(300);
        }

        /// <summary>
        /// cachea los nombres de los archivos
        /// </summary>
        /// <param name="XACTFileName"></param>
        /// <param name="SoundBankName"></param>
        /// <param name="WaveBankName"></param>
        public void Initialize(string XACTFileName, string SoundBankName, string WaveBankName)
        {
            this.XACTFileName = XACTFileName;
            this.SoundBankName = SoundBankName;
            this.WaveBankName = WaveBankName;
            Initialized = true;
            // If LoadContent ran first it created nothing, so it runs again now that the file
            // names are known.
            if (Loaded)
            {
                LoadContent();
            }
        }

        public void LoadContent()
        {
            if (Initialized)
            {
                engine = new AudioEngine(XACTFileName + ".xgs");
                soundBank = new SoundBank(engine, SoundBankName + ".xsb");
                waveBank = new WaveBank(engine, WaveBankName + ".xwb");
                listener = new AudioListener();
            }
            Loaded = true;
        }

        public void UnloadContent()
        {
            if (ReadyToPlay)
            {
                soundBank.Dispose();
                waveBank.Dispose();
                engine.Dispose();
            }
            Loaded = false;
        }

        public void Update()
        {

            if (!ReadyToPlay)
            {
                return;
            }

            // The engine's own update is what marks finished cues as stopped.
            engine.Update();
            
            // While muted, Update returns here, so finished cues are neither disposed nor removed
            // and 3D positions are not refreshed until Mute is cleared.
            if (Mute)
            {
                return;
            }
            
            BDECamera playerCamera = GalnoTroGame.ActiveCamera;

            Matrix cameraOrientation = playerCamera.Orientation;

            // updates the XNA audio listener's position, and orientation information, so that
            // 3D sounds can be spatialized according to the current player position, and view
            listener.Forward = cameraOrientation.Backward;
            listener.Up = cameraOrientation.Up;
            listener.Position = playerCamera.Position;

            // Removal waits until after the loop because changing the dictionary while enumerating
            // its Values throws.
            toDelete.Clear();
            
            foreach (ActiveSound activeSound in activeSounds.Values)
            {
                // If I ever stop using XACT, remove this bogus condition, as Dispose will be no longer needed.
                if (activeSound.Instance.IsStopped || activeSound.Instance.IsDisposed)
                {
                    // If the instance of the sound is stopped, dispose it and
                    // mark it for deletion
                    activeSound.Instance.Dispose();
                    toDelete.Add(activeSound.Identifier);
                }
                else if (activeSound.Emitter != null)
                {
                    // If it is not stopped, and its emitter is set to non null,
                    // updates its 3D world position
                    activeSound.Instance.Apply3D(listener, activeSound.Emitter);
                }
            }
            
            // deletes every sound it no longer needs
            foreach (Guid identifier in toDelete)
            {
                activeSounds.Remove(identifier);
            }
        }

        public void PlayCue(string CueName)
        {
            Cue cue = null;
            PlayCue(CueName, ref cue);
        }

        /// <summary>
        /// Inicia la reproduccion de un sonido
        /// Si mute, no lo reproduce
        /// </summary>
        /// <param name="CueName"></param>
        public void PlayCue(string CueName, ref Cue cue)
        {
            if (!ReadyToPlay)
            {
                cue = null;
                return;
            }
            
            // Loads the sound
            cue = soundBank.GetCue(CueName);

            if (cue != null)
            {
                // Registers the sound as being active
                ActiveSound activeSound = new ActiveSound();
                // A new Guid per play lets the same cue name be active several times at once. A
                // muted cue is neither registered nor started.
                activeSound.Identifier = Guid.NewGuid();
                activeSound.Instance = cue;
                if (!Mute)
                {
                    activeSounds.Add(activeSound.Identifier, activeSound);
                    // plays the sound
                    cue.Play();
                }
            }

        }

        public void Play3DCue(AudioEmitter emitter, string CueName)
        {
            Cue cue = null;
            Play3DCue(emitter, CueName, ref cue);
        }

        /// <summary>
        /// repoduce el sonido con origen en un emisor
        /// </summary>
        /// <param name="emitter"></param>
        /// <param name="CueName"></param>
        public void Play3DCue(AudioEmitter emitter, string CueName, ref Cue cue)
        {
            if (!ReadyToPlay)
            {
                cue = null;
                return;
            }
            
            // loads the sound
            cue = soundBank.GetCue(CueName);

            // The position is applied before Play so the cue starts positioned; Update re-applies
            // it each frame while the cue plays.
            if (cue != null)
            {
                // Sets its 3D world position
                cue.Apply3D(listener, emitter);

                // Registers the sound as being active
                ActiveSound activeSound = new ActiveSound();
                activeSound.Identifier = Guid.NewGuid();
                activeSound.Instance = cue;
                activeSound.Emitter = emitter;

                if (!Mute)
                {
                    activeSounds.Add(activeSound.Identifier, activeSound);
                    // If sound effects are unmuted, it plays the sound
                    cue.Play();
                }
            }

        }

        /// <summary>
        /// detiene todos los sonidos
        /// </summary>
        public void StopAudio()
        {
            // Stops every playing 3D sound, and saves them for later
            foreach (ActiveSound activeSound in activeSounds.Values)
            {
                // Only playing 3D cues are stopped and saved; cues without an emitter keep
                // playing. The next Update disposes and drops the stopped cues.
                if (activeSound.Emitter != null && activeSound.Instance.IsPlaying)
                {
                    pausedSounds.Add(activeSound);
                    activeSound.Instance.Stop(AudioStopOptions.Immediate);
                }
            }

        }

        /// <summary>
        /// depunde la reproduccion de todos los sonidos que se paralizaron con StopAudio()
        /// </summary>
        public void RestartAudio()
        {
            foreach (ActiveSound pausedSound in pausedSounds)
            {
                if (pausedSound.Emitter != null)
                {
                    // Each saved cue is replayed by name from its start, as a new cue with a new
                    // Guid, not resumed. If the engine is not ready, nothing plays and the saved
                    // list is still cleared.
                    Play3DCue(pausedSound.Emitter, pausedSound.Instance.Name);
                }
            }
            pausedSounds.Clear();
        }

        public bool ReadyToPlay
        {
            get
            {
                return (Loaded && Initialized);
            }
        }

        /// <summary>
        /// Two entries are equal when their Identifier matches; Instance and Emitter are ignored.
        /// </summary>
        private struct ActiveSound : IEquatable<ActiveSound>
        {

            public Guid Identifier;
            public Cue Instance;
            public AudioEmitter Emitter;

            // Implemented an interface to override Equals, only for performance
            public bool Equals(ActiveSound other)
            {
                return this.Identifier == other.Identifier;
            }

        }
    }
}
