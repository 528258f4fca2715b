/*
 * Models a weapon's shot timing, magazine and ammo reserve. FireWeapon allows a shot only after a
 * minimum interval, counts the magazine down and starts a reload once the magazine is empty.
 * Update finishes a pending reload after ReloadTime milliseconds. Subclasses fire the actual shot
 * by overriding FireWeaponMethod and change the reserve through AddAmmo, RemoveAmmo and SetAmmo.
 * Both timers read the GameTime total, so FireWeapon and Update must be given the same clock.
 */
using System;
using System.Collections.Generic;
using GardaVo;
using Microsoft.Xna.Framework;

namespace AngryHoboPC.CommonClasses
{
    public class Weapon : Item
    {
        protected float _FireRate;
        public Vector3 Offset;
        public float YawOffset = 0;
        TimeSpan WeaponFirePreviousGameTime;
        public float FireRate
        {
            get { return _FireRate; }
        }
        public float ReloadTime
        {
            get { return _ReloadTime; }
        }

        protected int _Ammo;
        public int Ammo
        {
            get { return _Ammo; }
        }
        protected int MaxAmmo = 100;

        protected int MagazineSize = 1;
        public int LeftInMagazine = 1;
        public bool Reloading;
        TimeSpan ReloadStart;
        protected float _ReloadTime = 1000;

        public int DodgePercent = 0;
        public bool semiAuto = false;

        public Weapon(int ItemID, string WeaponName, BDELevelObject.BoundingType type,PlayerClasses.Player player)
            : base(ItemID, WeaponName, type,player)
        {
            Corporeal = false;
            fireweaponResults = new List<BDECollisionResult>(300);
        }
        protected List<BDECollisionResult> fireweaponResults;


        public  void FireWeapon(GameTime gameTime)
        {
            // FireRate is the minimum gap between shots, in milliseconds. With FireRate 250, a
            // shot at 1000 ms blocks the next one until 1250 ms.
            if(gameTime.TotalGameTime.TotalMilliseconds - WeaponFirePreviousGameTime.TotalMilliseconds >= FireRate && !Reloading)
            {
                FireWeaponMethod(gameTime);
                WeaponFirePreviousGameTime = gameTime.TotalGameTime;
                LeftInMagazine--;                
            }
            // When the magazine is empty and reserve ammo is left, the reload starts here by
            // itself, so callers need not call StartReload.
            if(NeedsToReload() && !Reloading)
            {
                Reloading = true;
                ReloadStart = gameTime.TotalGameTime;
            }
        }
        protected virtual void FireWeaponMethod(GameTime gameTime)
        { 
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (Reloading)
            {
                // The magazine is refilled from the reserve without taking anything from it. With
                // MagazineSize 6 and Ammo 4, the magazine becomes 4.
                if (gameTime.TotalGameTime.TotalMilliseconds - ReloadStart.TotalMilliseconds >= ReloadTime)
                {
                    if (Ammo >= MagazineSize)
                    {
                        LeftInMagazine = MagazineSize;
                    }
                    else
                    {
                        LeftInMagazine = Ammo;

                    }
                    Reloading = false;
                }
            }
        }
        public void CancelReload()
        {
            Reloading = false;
        }
        public void AddAmmo(int amount)
        {
            // The reserve is capped at MaxAmmo, which is 100 unless a subclass changes it.
            _Ammo += amount;
            if (_Ammo > MaxAmmo)
            {
                _Ammo = MaxAmmo;
            }
        }
        protected virtual void RemoveAmmo(int amount)
        {
            _Ammo -= amount;
            if (_Ammo < 0)
            {
                _Ammo = 0;
            }
        }
        protected virtual void SetAmmo(int amount)
        {
            _Ammo = amount;
        }
        public bool NeedsToReload()
        {
            return LeftInMagazine <= 0 && _Ammo > 0;
        }
        /// <summary>
        /// True when the magazine has room and the reserve is larger than what is loaded. For
        /// example, size 6 with 2 loaded and Ammo 5 gives true.
        /// </summary>
        public bool CanReload()
        {
            return LeftInMagazine < MagazineSize && _Ammo > LeftInMagazine;
        }
        public void StartReload(GameTime gameTime)
        {
            if (CanReload() && !Reloading)
            {
                Reloading = true;
                ReloadStart = gameTime.TotalGameTime;
            }
        }
    }
}
