/*
 * Exposes the WellaVex SMS service through static methods that share one client, sa, and keep
 * session state in MainActivity.appset. Every call runs in a loop that returns only on an answer.
 * Any exception moves sa to the next server through GetCurrentServer and repeats the request.
 * Calls that carry the stored Token re-authenticate on Unauthorized and then repeat. AuthUser
 * saves the credentials, Token and its lifetime, then loads the server list that later rotation
 * walks through.
 */
using System.Text;
using System;
using System.Linq;
using SysaTro.WellaVex;

namespace SysaTro
{
    public static class ProxyService
    {
        /// <summary>
        /// Shared by every method and replaced, never changed in place, each time GetCurrentServer
        /// rotates.
        /// </summary>
        private static WellaVex.SMSService sa;
        /// <summary>
        /// Runs before the first call so that sa is never null. If appset holds no server list yet,
        /// the client keeps its default Url.
        /// </summary>
        static ProxyService()
        {
            GetCurrentServer();
        }
        public static SetMessageStatusAnswer SetMessagesStatus(long[] IDMessages, StatusSMS Status)
        {
            while (true)
            {
                try
                {
                    SetMessageStatusAnswer res = sa.SetMessagesStatus(MainActivity.appset.Token, IDMessages, Status);
                    // An expired token is renewed with the stored credentials. Throwing afterwards
                    // sends control to the catch, so the request is repeated with the new Token.
                    // If the service refuses the credentials, the Unauthorized answer is returned.
                    if (res.Status == HttpStatusCode.Unauthorized)
                    {
                        if (AuthUser(MainActivity.appset.Login, MainActivity.appset.Password).Status != HttpStatusCode.OK)
                            return res;
                        throw new Exception();
                    }
                    return res;
                }
                catch
                {
                    // Reached both on real failures and on the exception thrown after a token
                    // renewal. With no server list, sa is kept as it is and the same request is
                    // sent again.
                    if (MainActivity.appset.Servers != null)
                        GetCurrentServer();
                    continue;
                }
            }
        }
        /// <summary>
        /// Single-ID form of SetMessagesStatus, with the same token renewal and server failover.
        /// </summary>
        public static SetMessageStatusAnswer SetMessageStatus(long IDMessage, StatusSMS Status)
        {
            while (true)
            {
                try
                {
                    SetMessageStatusAnswer res = sa.SetMessageStatus(MainActivity.appset.Token, IDMessage, Status);
                    if (res.Status == HttpStatusCode.Unauthorized)
                    {
                        if (AuthUser(MainActivity.appset.Login, MainActivity.appset.Password).Status != HttpStatusCode.OK)
                            return res;
                        throw new Exception();
                    }
                    return res;
                }
                catch
                {
                    if (MainActivity.appset.Servers != null)
                        GetCurrentServer();
                    continue;
                }
            }
        }
        /// <summary>
        /// Follows the same renew-and-retry pattern: an Unauthorized answer is returned to the
        /// caller only when renewing the token also fails.
        /// </summary>
        public static SendMessageByMessengerAnswer SendMessageByMessenger(long To, string Text)
        {
            while (true)
            {
                try
                {
                    SendMessageByMessengerAnswer res = sa.SendMessageByMessenger(MainActivity.appset.Token, To, Text);
                    if (res.Status == HttpStatusCode.Unauthorized)
                    {
                        if (AuthUser(MainActivity.appset.Login, MainActivity.appset.Password).Status != HttpStatusCode.OK)
                            return res;
                        throw new Exception();
                    }
                    return res;
                }
                catch
                {
                    if (MainActivity.appset.Servers != null)
                        GetCurrentServer();
                    continue;
                }
            }
        }

        /// <summary>
        /// Needs nothing but the Token, so the only inputs that change between retries are the
        /// Token and the server.
        /// </summary>
        public static GetContactsAnswer GetContacts()
        {
            while (true)
            {
                try
                {
                    GetContactsAnswer res = sa.GetContacts(MainActivity.appset.Token);
                    if (res.Status == HttpStatusCode.Unauthorized)
                    {
                        if (AuthUser(MainActivity.appset.Login, MainActivity.appset.Password).Status != HttpStatusCode.OK)
                            return res;
                        throw new Exception();
                    }
                    return res;
                }
                catch
                {
                    if (MainActivity.appset.Servers != null)
                        GetCurrentServer();
                    continue;
                }
            }
        }

        /// <summary>
        /// Used both by callers and by the renewal step of the other methods, which pass in the
        /// stored Login and Password.
        /// </summary>
        public static WellaVex.AuthUserAnswer AuthUser(string Login, string Password)
        {
            while (true)
            {
                try
                {
                    // Only the request uses the trimmed, lower-cased login. The raw Login is
                    // stored below, so a later renewal normalizes it again in the same way.
                    WellaVex.AuthUserAnswer res = sa.AuthUser(Login.Trim().ToLower(), Password);
                    if (res.Status == WellaVex.HttpStatusCode.OK)
                    {
                        MainActivity.appset.Login = Login;
                        MainActivity.appset.Password = Password;
                        MainActivity.appset.Token = res.Token;
                        // TokenLifeTime arrives as a 64-bit value in DateTime binary form and is
                        // decoded with FromBinary.
                        MainActivity.appset.TokenLifeTime = DateTime.FromBinary(res.TokenLifeTime);
                        // Uses the Token that was just issued. If this answer is not OK, the
                        // server list and position stay as they were.
                        WellaVex.GetServersAnswer resServers = sa.GetServers(MainActivity.appset.Token);
                        if (resServers.Status == WellaVex.HttpStatusCode.OK)
                        {
                            MainActivity.appset.Servers = new System.Collections.ObjectModel.Collection<string>(resServers.Servers);
                            // Resetting to 0 and then rotating picks index 1. With three servers
                            // the client moves to the second entry. With one server it wraps back
                            // to 0.
                            MainActivity.appset.CurrentServer = 0;
                            if (MainActivity.appset.Servers != null)
                                GetCurrentServer();
                        }
                    }
                    // A non-OK answer is returned without touching the stored credentials or
                    // Token.
                    return res;
                }
                catch
                {
                    if (MainActivity.appset.Servers != null)
                        GetCurrentServer();
                    continue;
                }
            }
            
        }

        /// <summary>
        /// Rotates to the next server in round-robin order and builds a fresh client pointing at
        /// it. Without a server list, or with an empty one, it uses a client with the default Url.
        /// </summary>
        private static void GetCurrentServer()
        {
            // Counts the failed client builds in this call and is compared against the number of
            // servers in the catch below.
            int TryCount = 1;
            if (MainActivity.appset.Servers != null && MainActivity.appset.Servers.Count > 0)
                while (true)
                {
                    try
                    {
                        MainActivity.appset.CurrentServer++;
                        // Wraps around. With three servers, index 2 becomes 3 and then resets to
                        // 0.
                        if (MainActivity.appset.CurrentServer >= MainActivity.appset.Servers.Count)
                            MainActivity.appset.CurrentServer = 0;
                        sa = new SysaTro.WellaVex.SMSService();
                        sa.Url = "https://" + MainActivity.appset.Servers[MainActivity.appset.CurrentServer] + "/smsservice.asmx";
                        
                        break;
                    }
                    catch (Exception)
                    {
                        if (TryCount > MainActivity.appset.Servers.Count)
                        {
                            if (MainActivity.appset.Servers != null)
                                GetCurrentServer();
                            continue;
                        }
                        TryCount++;
                    }
                }
            else
                sa = new SysaTro.WellaVex.SMSService();
        }

        /// <summary>
        /// Registration and validation send no Token, so there is no Unauthorized handling. Only an
        /// exception triggers a server switch and a retry.
        /// </summary>
        public static RegisterUserAnswer RegisterUser(string Phone)
        {
            while (true)
            {
                try
                {
                    return sa.RegisterUser(Phone);
                }
                catch
                {
                    if (MainActivity.appset.Servers != null)
                        GetCurrentServer();
                    continue;
                }
            }
        }

        /// <summary>
        /// Sends the phone number and the code from registration unchanged.
        /// </summary>
        public static ValidateUserAnswer ValidateUser(string Phone, string ValidateCode)
        {
            while (true)
            {
                try
                {
                    return sa.ValidateUser(Phone, ValidateCode);
                }
                catch
                {
                    if (MainActivity.appset.Servers != null)
                        GetCurrentServer();
                    continue;
                }
            }
        }
    }
}
