// Stand-in for Microsoft.Xna.Framework.GamerServices (the XNA sign-in and marketplace service),
// which MonoGame lacks. Only the types and members the game calls. No gamer is ever signed in,
// the marketplace sells nothing, and the game always runs as an unpaid trial: only a test may
// set SimulateTrialMode otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public enum GamerPresenceMode { None = 0, Level = 27 }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }
    }

    public class SignedInGamer : Gamer
    {
        readonly GamerPresence presence = new GamerPresence();
        readonly GamerPrivileges privileges = new GamerPrivileges();

        public PlayerIndex PlayerIndex { get; internal set; }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get { return privileges; } }
        public GamerPresence Presence { get { return presence; } }
    }

    /// <summary>The gamers signed in on this machine: always none here.</summary>
    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly List<SignedInGamer> gamers = new List<SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers.Find(g => g.PlayerIndex == index); }
        }

        public IEnumerator<SignedInGamer> GetEnumerator() { return gamers.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public static class Guide
    {
        /// <summary>Unpaid until a test says otherwise.</summary>
        internal static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>No system overlay is ever shown.</summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>There is no marketplace: buying always needs a Live sign-in, which never exists.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No gamer is signed in to Live.");
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            return null;
        }
    }
}
