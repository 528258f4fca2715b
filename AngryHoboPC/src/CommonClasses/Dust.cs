/*
 * Emits short dust puffs. Fire records a source under a new Guid, with its position, direction and
 * the current game time. Each CreateMoreParticles call then adds two particles per live source and
 * drops sources older than Duration. Expired IDs are gathered in toDelete and removed after the
 * loop, because changing the dictionary while enumerating its values would throw.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GardaVo;
#endregion

namespace AngryHoboPC.CommonClasses
{
    class Dust : BDEParticle
    {
        #region Variables
        /// <summary>
        /// Lifetime of a source in milliseconds, compared with TotalGameTime. It is separate from
        /// Settings.Duration, the 0.2-second lifetime of each particle.
        /// </summary>
        float Duration = 30;
        Vector3 position;
        Vector3 velocity;

        Dictionary<Guid, DustInfo> dustList;
        List<Guid> toDelete;
        #endregion

        #region struct
        struct DustInfo
        {
            public Guid ID;
            public Vector3 Position;
            public Vector3 Direction;
            public TimeSpan LastTime;
        }

        #endregion

        public Dust()
        {
            toDelete = new List<Guid>(300);
            
            dustList = new Dictionary<Guid, DustInfo>(300);
            
            Settings.TextureName = "Dust";

            Settings.MaxParticles = 500;

            Settings.Duration = TimeSpan.FromSeconds(.2);

            Settings.MinHorizontalVelocity = 0;
            Settings.MaxHorizontalVelocity = 7;

            Settings.MinVerticalVelocity = 0;
            Settings.MaxVerticalVelocity = 0;

            Settings.Gravity = new Vector3(0, 0, 0);

            Settings.EndVelocity = 7;

            Settings.MinRotateSpeed = -1;
            Settings.MaxRotateSpeed = 1;

            Settings.MinStartSize = 4;
            Settings.MaxStartSize = 7;

            Settings.MinEndSize = 1;
            Settings.MaxEndSize = 14;

            Settings.Position = new Vector3(0, 0, 0);
        }

        public void Fire(GameTime gameTime, Vector3 Position, Vector3 Direction)
        {
            DustInfo NewDust = new DustInfo();
            NewDust.ID = Guid.NewGuid();
            NewDust.Position = Position;
            NewDust.Direction = Direction;
            NewDust.LastTime = gameTime.TotalGameTime;
            dustList.Add(NewDust.ID, NewDust);
        }

        public override void CreateMoreParticles(GameTime gameTime)
        {
            toDelete.Clear();
            foreach (DustInfo info in dustList.Values)
            {
                var newPos = info.Position;
                var newDirection = info.Direction;

                for (int x = 0; x < 2; x++)
                {
                    this.AddParticle(newPos, newDirection);
                }

                // A source fired at 1000 ms emits on every call until the first one after 1030 ms.
                // On that call it still adds its two particles before being queued for removal.
                if (gameTime.TotalGameTime.TotalMilliseconds > info.LastTime.TotalMilliseconds + Duration)
                {
                    toDelete.Add(info.ID);
                }
            }

            foreach (Guid ID in toDelete)
            {
                dustList.Remove(ID);
            }
        }


    }
}
