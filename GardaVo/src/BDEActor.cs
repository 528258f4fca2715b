/*
 * Moves a pawn each frame and drives its skinned animation on three slots. Update asks the
 * subclass for movement (HandleAI) and for animation names (GetAnimationCallBack), then fills one
 * AnimationSwitchInfo per slot. Each slot is then released to its worker thread through a
 * ManualResetEvent pair, or run inline when threading is suppressed. While the workers run, the
 * calling thread does pathing and gravity, then waits for them, calls base.Update and resolves
 * collisions against the level. LoadContent must run before Update, because it creates the slot
 * list, events, threads and collision list; UnloadContent stops the workers before it drops that
 * shared state.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Threading;

#endregion

namespace GardaVo
{
    /// <summary>
    /// Drives a pawn each frame: AI, turning toward FacePosition, walking to GoToPosition, gravity,
    /// and sliding out of corporeal collisions. It plays three animation slots (0 main, 1 added, 2
    /// blended), each on its own worker thread unless GalnoTroGame.SuppressThreading is set.
    /// </summary>
    public class BDEActor : BDEPawn
    {
        /// <summary>
        /// Read by HandlePathing to decide whether to steer; only the GoToPosition setter changes
        /// it.
        /// </summary>
        private bool goToPositionSet = false;

        /// <summary>
        /// The velocity in which it moves towards a position
        /// </summary>
        public float GoToVelocity = 0f;
        /// <summary>
        /// Read by HandlePathing to decide whether to turn; only the FacePosition setter changes
        /// it.
        /// </summary>
        private bool facePositionSet = false;
        protected BDESkinningData skinningData;
        
        internal int StaggerGroupID;

        /// <summary>
        /// Per-slot parameter block shared between Update and one worker: Update writes every field
        /// before setting startUpdate, and the worker reads them after its WaitOne. Index picks the
        /// slot's event pair and processor affinity.
        /// </summary>
        private class AnimationSwitchInfo
        {
                     public BDEAnimationPlayer animationPlayer;
                     public string original;
                     public string newAnimation;
                     public GameTime gameTime;
                     public float seconds;
                     public float AnimationSpeedModifier;
                     public int Index;
        }
        /// <summary>
        /// Three entries, one per animation slot, and entry i always has Index i.
        /// </summary>
        private AnimationSwitchInfo[] animationSwitchInfoList;

        #region Threading
        /// <summary>
        /// Each actor uses these threads to update its animations
        /// </summary>
        Thread[] animationThreads;
        
        /// <summary>
        /// Update sets entry i to release worker i for one pass; the worker resets it itself so it
        /// blocks again on the next loop.
        /// </summary>
        ManualResetEvent[] startUpdate; 
        /// <summary>
        /// Update resets entry i before releasing the worker and the worker sets it when its pass
        /// ends; Update waits on all three.
        /// </summary>
        ManualResetEvent[] updateComplete; 
#endregion
        /// <summary>
        /// Higher value increases velocity, lower value decreases velocity
        /// </summary>
        public float animationSpeedModifier;
        /// <summary>
        /// Cleared just before each CheckForCollisions and filled by it, then handed to HandleAI at
        /// the start of the next frame, so the AI sees the previous frame's collisions.
        /// </summary>
        List<BDECollisionResult> updateCollisions;
        /// <summary>
        /// Kept across frames so Update can copy last frame's names before the callback overwrites
        /// them.
        /// </summary>
        BDEAnimationBlendingInfo animationSettings = new BDEAnimationBlendingInfo();
        
        /// <summary>
        /// Set the position for the enemy and they will automatically go towards it
        /// Setting it to null will prevent the enemy from going towards a position
        /// </summary>
        public Vector3? GoToPosition { set 
        { 
            // Clearing only drops the flag; the last target stays stored in goToPosition.
            if( value == null )
            {
                goToPositionSet = false;
            }
            else
            {
                goToPositionSet = true;
                goToPosition = value.Value;
            }
        } }

        /// <summary>
        /// Set the position for the enemy and they will automatically turn to face it
        /// Setting it to null will prevent the enemy from turning towards a position
        /// </summary>
        public Vector3? FacePosition
        {
            set
            {
                if (value == null)
                {
                    facePositionSet = false;
                }
                else
                {
                    facePositionSet = true;
                    facePosition = value.Value;
                }
            }
        }

        /// <summary>
        /// Access the skinning data
        /// </summary>
        public BDESkinningData SkinningData { get { return skinningData; } }

        /// <summary>
        /// Higher value increases velocity, lower value decreases velocity
        /// </summary>
        public float AnimationSpeedModifier 
        {
            get
            {
                return animationSpeedModifier;
            }
            set
            {
                animationSpeedModifier = value;
            } 
        }

        /// <summary>
        /// Used as a per-frame displacement: Update adds it straight to Position without scaling by
        /// time.
        /// </summary>
        public Vector3 Velocity = new Vector3(0f, 0f, 0f);

        /// <summary>
        /// Units per second squared added to Velocity each frame; at 60 fps (about 0.0167 s)
        /// gravity adds roughly -0.85 to Velocity.Y per frame.
        /// </summary>
        public Vector3 Acceleration = new Vector3(0f, -50.8f, 0);

        /// <summary>
        /// Largest collision push-out per second; at 0.0167 s the push is capped near 1.33 units.
        /// </summary>
        public float AdjustmentLimit = 80;

        private Vector3 goToPosition = Vector3.Zero;

        private Vector3 facePosition = Vector3.Zero;

        /// <summary>
        /// Default 1, buggy variable, sometimes causes pawns to go off in funny directions depending on what value is set
        /// </summary>
        public float FaceRate = 1f;

        /// <summary>
        /// Loop condition for the worker threads; UnloadContent clears it before waking them a last
        /// time.
        /// </summary>
        private bool Live = true;

        /// <summary>
        /// One-element arrays of Xbox 360 hardware thread numbers passed to SetProcessorAffinity:
        /// slot 0 uses 3, slot 1 uses 4 and slot 2 uses 5; thread 1 is not used.
        /// </summary>
        private int[] hardwareThread1 = new int[] { 1 };
        private int[] hardwareThread3 = new int[] { 3 };
        private int[] hardwareThread4 = new int[] { 4 };       
        private int[] hardwareThread5 = new int[] { 5 };

        /// <summary>
        /// Only this constructor calls SetupVars; the others rely on LoadContent, which calls it
        /// too.
        /// </summary>
        public BDEActor(string objectName) : base(objectName)
        {
            SetupVars();
        }
        public BDEActor(string objectName, BoundingType type) : base(objectName, type) { }
        public BDEActor(string objectName, BoundingType type, bool PersistAssetsAcrossLevels)
            : base(objectName, type, PersistAssetsAcrossLevels) { }

        /// <summary>
        /// Allocates fresh per-slot arrays; each info's Index must equal its array position because
        /// the workers index the event arrays with it.
        /// </summary>
        private void SetupVars()
        {
            animationSettings = new BDEAnimationBlendingInfo();
            animationSwitchInfoList = new AnimationSwitchInfo[3];
            animationThreads = new Thread[3];
            startUpdate = new ManualResetEvent[3];
            updateComplete = new ManualResetEvent[3]; 
            for( int i = 0; i < animationSwitchInfoList.Length; i++ )
            {
                animationSwitchInfoList[i] = new AnimationSwitchInfo();
                animationSwitchInfoList[i].Index = i;
            }
        }

        /// <summary>
        /// SetupVars runs first so the threads receive the current slot objects. The three players
        /// are built only when model.Tag holds BDESkinningData.
        /// </summary>
        public override void LoadContent()
        {
            SetupVars();
            
            updateCollisions = new List<BDECollisionResult>(300);
            Live = true;
            // Workers are started only once per load, and only when threading is on; each receives
            // its own slot object as the start parameter.
            if (!this.Loaded && !GalnoTroGame.SuppressThreading)
            {
                for (int thread = 0; thread < 3; thread++)
                {
                    animationThreads[thread] = new Thread(SwitchAnimations);
                    startUpdate[thread] = new ManualResetEvent(false);
                    updateComplete[thread] = new ManualResetEvent(false);
                    animationThreads[thread].Name = "Animation Update Thread " + thread.ToString();
                    // Background threads do not keep the process alive if UnloadContent never
                    // runs.
                    animationThreads[thread].IsBackground = true;
                    animationThreads[thread].Start(animationSwitchInfoList[thread]);
                }
            }

            base.LoadContent();


            if (model.Tag is BDESkinningData)
            {
                skinningData = model.Tag as BDESkinningData;
                animationPlayer1 = new BDEAnimationPlayer(SkinningData);
                animationPlayer2 = new BDEAnimationPlayer(SkinningData);
                animationPlayer3 = new BDEAnimationPlayer(SkinningData);
            }
        }


        /// <summary>
        /// Overrides set Velocity, GoToPosition or FacePosition here; the base version zeroes
        /// Velocity, so gravity does not build up between frames.
        /// </summary>
        public virtual void HandleAI(GameTime gameTime, List<BDECollisionResult> Collisions)
        {
            Velocity = Vector3.Zero;
        }

        /// <summary>
        /// Runs on the updating thread while the animation workers work, and can overwrite the
        /// Velocity that HandleAI set.
        /// </summary>
        private void HandlePathing(GameTime gameTime)
        {
            // Calculate fractional second.
            float seconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;
            // The equality test skips the case where the forward vector Position - facePosition
            // would be zero and could not form a world matrix.
            if (facePositionSet && facePosition != Position)
            {
                //Turn towards facing.
                Matrix world = Matrix.CreateWorld(Position, Position - facePosition, Vector3.Up);

                // This is an element-wise matrix blend, not a rotation interpolation: FaceRate 1
                // takes the target matrix outright, and 0.5 averages each element of the two
                // matrices.
                Matrix between = Matrix.Lerp(Orientation, world, FaceRate);

                Vector3 euler = RotationalMatrixtoEuler(between);

                // If any angle is NaN, the previous Yaw, Pitch and Roll are kept.
                if (!float.IsNaN(euler.X) && !float.IsNaN(euler.Y) && !float.IsNaN(euler.Z))
                {

                    Yaw = -euler.X;

                    Pitch = -euler.Y;

                    Roll = -euler.Z;
                }
            }

            if (goToPositionSet)
            {
                // A dead zone of 0.3 units: nearer than that, Velocity is left as HandleAI set it.
                if( ( Math.Abs((goToPosition - Position).Length()) > .3))//do we need to actually move?
                {
                    //Figure out where we're going and move towards it.
                    Vector3 dir = goToPosition - (Position);
                    dir.Normalize();

                    // Speed per second times the frame length gives the distance for this frame;
                    // for example, GoToVelocity 6 at 0.0167 s moves about 0.1 units.
                    Velocity = dir * GoToVelocity * seconds;

                    if (!( this is BDEPlayer ))
                    {
                        // Every pawn that is not a BDEPlayer is slowed or sped up by the level's
                        // stagger factor.
                        Velocity *= (float)Level.StaggerAmount;
                    }

                }
            }
        }

        /// <summary>
        /// Returns radians: Y comes from asin(M21), and X and Z from atan2. When |M21| exceeds
        /// 0.998 (beyond about 86.4 degrees), Z is set to 0 and atan2(M13, M33) carries the
        /// remaining rotation in X.
        /// </summary>
        public Vector3 RotationalMatrixtoEuler(Matrix rotMat)
        {
            Vector3 euler = new Vector3();
            if (rotMat.M21 > 0.998)
            { // special case m10 = sin(heading) * cos(attitude)
                euler.X = (float)Math.Atan2(rotMat.M13, rotMat.M33);
                euler.Y = MathHelper.PiOver2;
                euler.Z = 0;
                return euler;
            }
            if (rotMat.M21 < -0.998)
            { // special case m10 = sin(heading) * cos(attitude)
                euler.X = (float)Math.Atan2(rotMat.M13, rotMat.M33);
                euler.Y = -MathHelper.PiOver2;
                euler.Z = 0;
                return euler;
            }
            euler.X = (float)Math.Atan2(-rotMat.M31, rotMat.M11);
            euler.Z = (float)Math.Atan2(-rotMat.M23, rotMat.M22);
            euler.Y = (float)Math.Asin(rotMat.M21);
            return euler;
        }

        /// <summary>
        /// Unlike RotationalMatrixtoEuler, this returns degrees.
        /// </summary>
        public Vector3 QuaternionToEuler(Quaternion rotation)
        {
            float qw = rotation.W;float qy = rotation.Y;float qx = rotation.X;float qz = rotation.Z;
            Vector3 euler = new Vector3();
            euler.X = (float)Math.Atan2(2 * (qw * qy + qx * qz), 1 - 2 * (Math.Pow(qy, 2) + Math.Pow(qx, 2)));
            euler.Y = (float)Math.Asin(2 * (qw * qx - qz * qy));
            euler.Z = (float)Math.Atan2(2 * (qw * qz + qy * qx), 1 - 2 * (Math.Pow(qx, 2) + Math.Pow(qz, 2)));
           
            return new Vector3() { X = MathHelper.ToDegrees(euler.X), Y = MathHelper.ToDegrees(euler.Y), Z = MathHelper.ToDegrees(euler.Z) };
        }

        /// <summary>
        /// Sub classes Actors use this method to decide what animations should be played where.
        /// you must set all three animations during this event, leaving one blank indicates to stop
        /// the animation
        /// </summary>
        public virtual void GetAnimationCallBack(ref BDEAnimationBlendingInfo AnimationSettings)
        {
        }
       
        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!IsAlive)
                return;
            // Calculate fractional second.
            float seconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;

            // A frame longer than half a second is skipped whole: no AI, animation or movement, so
            // a stall cannot cause one large jump.
            if (seconds > .5)
            {
                return;
            }
            HandleAI(gameTime, updateCollisions);

            // A copy of last frame's settings, taken before the callback, so each slot can compare
            // the old and new clip names.
            BDEAnimationBlendingInfo original = new BDEAnimationBlendingInfo(animationSettings);


            this.GetAnimationCallBack(ref this.animationSettings);

            animationSwitchInfoList[0].animationPlayer = this.animationPlayer1;
            animationSwitchInfoList[0].original = original.MainAnimation;
            animationSwitchInfoList[0].newAnimation = animationSettings.MainAnimation;
            animationSwitchInfoList[0].gameTime = gameTime;
            animationSwitchInfoList[0].seconds = seconds;
            animationSwitchInfoList[0].AnimationSpeedModifier = animationSettings.MainAnimationSpeedModifier;


            
            // Resetting the completion event before the start signal keeps WaitAll from seeing the
            // previous frame's signal.
            if (!GalnoTroGame.SuppressThreading)
            {
                updateComplete[0].Reset();
                startUpdate[0].Set();
            }

            animationSwitchInfoList[1].animationPlayer = this.animationPlayer2;
            animationSwitchInfoList[1].original = original.AddedAnimation;
            animationSwitchInfoList[1].newAnimation = animationSettings.AddedAnimation;
            animationSwitchInfoList[1].gameTime = gameTime;
            animationSwitchInfoList[1].seconds = seconds;
            animationSwitchInfoList[1].AnimationSpeedModifier = animationSettings.AddedAnimationSpeedModifier;

            


            if (!GalnoTroGame.SuppressThreading)
            {
                updateComplete[1].Reset();
                startUpdate[1].Set();
            }

            animationSwitchInfoList[2].animationPlayer = this.animationPlayer3;
            animationSwitchInfoList[2].original = original.BlendedAnimation;
            animationSwitchInfoList[2].newAnimation = animationSettings.BlendedAnimation;
            animationSwitchInfoList[2].gameTime = gameTime;
            animationSwitchInfoList[2].seconds = seconds;
            animationSwitchInfoList[2].AnimationSpeedModifier = animationSettings.BlendedAnimationSpeedModifier;
            
            if (!GalnoTroGame.SuppressThreading)
            {
                updateComplete[2].Reset();
                startUpdate[2].Set();
            }


            // Pathing and gravity overlap with the worker passes because neither touches the
            // animation players.
            HandlePathing(gameTime);

            // Apply gravity.
            Velocity = Velocity + Acceleration * seconds;

            Vector3 newPosition = Position + Velocity;


            if (!GalnoTroGame.SuppressThreading)
            {
                // After 3 s the frame continues with whatever pose the players hold. Threads cannot
                // be aborted on .NET, so a slow worker finishes its run later.
                WaitHandle.WaitAll(updateComplete, 3000);
            }
            else
            {
                // With threading suppressed, the three slots run one after another on this thread.
                for (int i = 0; i < 3; i++)
                {
                    AnimationSwitchInfo info = animationSwitchInfoList[i];

                    // info refers to the list entry itself, so the ref arguments write back into
                    // the shared slot.
                    this.SwitchAnimations(ref info.animationPlayer, ref info.original, ref info.newAnimation, info.gameTime, ref info.seconds, ref info.AnimationSpeedModifier);
                }
            }

            
            
            // Runs after every animation pass has finished or the wait has timed out.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            updateCollisions.Clear();

            // Takes the proposed position by ref and fills updateCollisions with what it hits.
            if (Level.CheckForCollisions(this, ref newPosition, ref updateCollisions))
            {
                //Resolve Collisions
                Vector3 newVelocity = Velocity;

                Vector3 collisionAdjustmentAccumulation = Vector3.Zero;

                foreach (BDECollisionResult result in updateCollisions)
                {
                    // Results from objects that are not corporeal are skipped here but stay in the
                    // list for next frame's AI.
                    if (result.CollisionObject.Corporeal)
                    {

                        if (result.Contains)
                        {
                            // When the actor is inside the other object, it is pushed back against
                            // its own direction of travel by the depth.
                            collisionAdjustmentAccumulation += (Vector3.Normalize(Velocity) * -1) * result.CollisionDepth;
                        }
                        else
                        {
                            // Otherwise it is pushed out along the contact normal by the depth.
                            collisionAdjustmentAccumulation += (result.CollisionNormal * result.CollisionDepth);
                        }
                        // These three lines remove the velocity component along the normal; for
                        // example, n=(0,1,0) and v=(1,-2,0) give dot -2, temp -2, and v=(1,0,0).
                        float dot = Vector3.Dot(result.CollisionNormal, newVelocity);
                        float temp = dot / result.CollisionNormal.LengthSquared();
                        newVelocity = newVelocity - (result.CollisionNormal * temp);



                    }

                }
                {
                    // The total push is capped at AdjustmentLimit * seconds; an accumulated push
                    // of length 3 with a cap of 1.33 is scaled down to 1.33 in the same direction.
                    float dist = AdjustmentLimit * seconds;

                    if (collisionAdjustmentAccumulation.Length() > dist)
                    {
                        collisionAdjustmentAccumulation.Normalize();
                        collisionAdjustmentAccumulation *= dist;

                    }
                    Position = newPosition + collisionAdjustmentAccumulation;
                    Velocity = newVelocity;
                }

            }
            else
            {
                // With no collision, the position is taken as is and Velocity is left unchanged.
                Position = newPosition;
            }


        }

        /// <summary>
        /// Worker body: it pins itself to one hardware thread, then on each loop waits for its
        /// start signal, runs one pass for its slot and signals completion.
        /// </summary>
        private void SwitchAnimations(object info)
        {
            AnimationSwitchInfo slot = info as AnimationSwitchInfo;
            int[] affinity;
            if (slot.Index == 0)
                affinity = hardwareThread3;
            else if (slot.Index == 1)
                affinity = hardwareThread4;
            else if (slot.Index == 2)
                affinity = hardwareThread5;
            else affinity = hardwareThread3;

            // SetProcessorAffinity is the Xbox 360 .NET threading API for choosing a hardware
            // thread.
            if( affinity != null)
                Thread.CurrentThread.SetProcessorAffinity(affinity);
            
            // Live is only checked after a pass, so the final wake-up from UnloadContent runs one
            // more pass before the loop exits.
            while (Live)
            {
                startUpdate[slot.Index].WaitOne();
                startUpdate[slot.Index].Reset();
                this.SwitchAnimations(ref slot.animationPlayer, ref slot.original, ref slot.newAnimation, slot.gameTime, ref slot.seconds, ref slot.AnimationSpeedModifier);
                updateComplete[slot.Index].Set();

            }
        }

        /// <summary>
        /// If the new name is empty and the old one was not, the clip is stopped; if the name
        /// changed, the named clip is started from time zero. Otherwise, for example "Walk" to
        /// "Walk", only the player advances. The seconds check leaves clips unswitched on a
        /// zero-length frame.
        /// </summary>
        private void SwitchAnimations( ref BDEAnimationPlayer animationPlayer,  ref string original, ref string newAnimation, GameTime gameTime, ref float seconds, ref float AnimationSpeedModifier)
        {
            if ((string.IsNullOrEmpty(newAnimation)) && (!string.IsNullOrEmpty(original) && seconds != 0 ))
            {
                //Need to stop an animation
                animationPlayer.StopClip();
            }
            else if (!string.IsNullOrEmpty(newAnimation))
            {


                if (original != newAnimation && seconds != 0)
                {
                    string animationName = newAnimation;
                    BDEAnimationClip clip = this.SkinningData.AnimationClips[newAnimation];
                    animationPlayer.StartClip(clip, animationName);

                }
            }

            // Advances by the real elapsed time times the slot's speed modifier, relative to the
            // current time, with an identity root transform.
            if (animationPlayer != null)
                animationPlayer.Update(gameTime.ElapsedGameTime, true, AnimationSpeedModifier, Matrix.Identity);

        }
        public override void UnloadContent()
        {
            // Live is cleared, then each worker is woken for a last run and joined, so its loop
            // exits before the fields it reads are nulled.
            Live = false;
            if (animationThreads != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (animationThreads[i] != null)
                    {
                        startUpdate[i].Set();
                        animationThreads[i].Join();
                        startUpdate[i].Close();
                        updateComplete[i].Close();
                    }
                }
            }

            // Clearing Loaded after base.UnloadContent lets a later LoadContent start fresh worker
            // threads.
            skinningData = null;
            this.animationSwitchInfoList = null;
            this.animationThreads = null;
            this.startUpdate = null;
            this.updateComplete = null;
            this.hardwareThread1 = null;
            this.hardwareThread3 = null;
            this.hardwareThread4 = null;
            this.hardwareThread5 = null;
            updateCollisions = null;
            base.UnloadContent();
            Loaded = false;
        }

    }
}
