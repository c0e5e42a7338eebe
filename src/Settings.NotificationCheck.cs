/*
 * Adds two plain auto-properties to Settings: a last successful message time and a Protocol
 * number.
 */
using SysaTro.WellaVex;
using System;
using System.Collections.Generic;

namespace SysaTro
{
    public partial class Settings
    {
#region Настройки проверки оповещений
        public DateTime LastMessageSuccess { get; set; }
        public int Protocol { get; set; }
        
    #endregion
    }
}
