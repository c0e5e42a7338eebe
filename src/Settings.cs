using SysaTro.SMSArsenal;
using System;
using System.Collections.Generic;

namespace SysaTro
{
    public class Settings
    {
        public string Login { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public Int64 IDUser { get; set; }
        public Contact[] Contacts { get; set; }
        public int currentView { get; set; }
        public bool longPlayAlarm { get; set; }
        public Dictionary<long,List<MessengerMessage>> History { get;set;}
        public List<MessengerMessage> UnsendedMessages { get; set; }
        public List<long> UnsendedStatus { get; set; }
        public Dictionary<long,int> LastCount { get; set; }

#region Настройки проверки оповещений
        public DateTime LastMessageSuccess { get; set; }
        public int Protocol { get; set; }
        
    #endregion
    }
}
