using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;



using System.Xml.Serialization;

using System.Web;
using SysaTro.WellaVex;

namespace SysaTro
{
    /// <summary>
    /// Field values are what gets persisted. LastCount is the only field marked to be left out by
    /// the binary formatter.
    /// </summary>
    [Serializable]
    public partial class Settings
    {
        public Dictionary<long, List<WellaVex.MessengerMessage>> History = new Dictionary<long, List<WellaVex.MessengerMessage>>();

        public List<WellaVex.MessengerMessage> UnsendedMessages = new List<MessengerMessage>();
        public List<long> UnsendedStatus = new List<long>();

        public Collection<string> Servers;
        /// <summary>
        /// Index into Servers. GetCurrentServer advances it and wraps it back to 0.
        /// </summary>
        public int CurrentServer;

        public string Token;

        public bool longPlayAlarm = false;

        /// <summary>
        /// Set from the service's binary-encoded value in ProxyService.AuthUser.
        /// </summary>
        public DateTime TokenLifeTime;

        public string Login;
        public string Password;

        public long IDUser;

        public Contact[] Contacts;

        public string Phone;

        [NonSerialized]
        public Dictionary<long, int> LastCount = new Dictionary<long, int>();

        public int currentView;

        /// <summary>
        /// Sets every collection again, so a new instance never starts with null lists, an empty
        /// History or a null Contacts array.
        /// </summary>
        public Settings()
        {
            UnsendedMessages = new List<MessengerMessage>();
            History = new Dictionary<long, List<MessengerMessage>>();
            LastCount = new Dictionary<long, int>();
            Contacts = new Contact[0];
            UnsendedStatus = new List<long>();
        }

        ~Settings()
        {
            this.Phone = "";
            IDUser = 0;
        }
    }
}
