/*
 * Runs the messenger's single Android screen. It registers a phone number, confirms it with a
 * code, signs in, lists contacts, shows and sends chat messages, and keeps a background service
 * started and bound. All state lives in the static Settings object appset, which LoadSettings
 * reads from a binary file in the app's files directory and SaveSettings writes back, notably on
 * stop. OnResume picks what to show from appset.currentView, so the page last seen is rebuilt on
 * return. LoadUnreadedMessages, called by the broadcast receiver or on resume, reads
 * appset.LastCount and History to add new message bubbles, and sending goes through the bound
 * service's binder, with RestoreService restarting the service when a send fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SysaTro.WellaVex;
using Android.App;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Android.Media;
using Android.Views.InputMethods;
using Android.Graphics;
using System.Security.Cryptography;
using System.Timers;

namespace SysaTro
{
    /// <summary>
    /// Marks this activity as the launcher entry; its label and icon come from these attribute
    /// values.
    /// </summary>
    [Activity(Label = "RALVONO Messenger", MainLauncher = true, Icon = "@drawable/chat")]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Set in OnCreate to the running activity so the static broadcast receiver can reach it;
        /// nothing in this file sets it back to null.
        /// </summary>
        public static MainActivity Instance = null;
        
        #region Переменные
        
        /// <summary>
        /// Shared by every instance and by the receiver; OnCreate replaces this default with what
        /// LoadSettings reads from disk, and SaveSettings writes this same object back.
        /// </summary>
        public static Settings appset = new Settings();

        /// <summary>
        /// Binding callback handed to BindService in RestoreService; it passes the service's binder
        /// back to the owning activity.
        /// </summary>
        public class RALVONOServiceConnection : Java.Lang.Object, IServiceConnection
        {
            private MainActivity activity;

            public RALVONOServiceConnection(MainActivity activity)
            {
                this.activity = activity;
            }

            /// <summary>
            /// Only a binder of type RALVONOServiceBinder is accepted; any other IBinder leaves
            /// binder and isBound untouched. The callback comes after BindService returns, so
            /// isBound stays false in between.
            /// </summary>
            public void OnServiceConnected(ComponentName name, IBinder service)
            {
                RALVONOServiceBinder binder = service as RALVONOServiceBinder;
                if (binder != null)

                    {
                    activity.binder = binder;
                    activity.isBound = true;
                }
            }

            /// <summary>
            /// Only isBound is cleared; binder keeps the last binder object, which SendMessage may
            /// still call.
            /// </summary>
            public void OnServiceDisconnected(ComponentName name)
            {
                activity.isBound = false;
            }
        }

        /// <summary>
        /// Declared for boot, reboot and send actions, and also registered at run time by
        /// RestoreService with the same three actions.
        /// </summary>
        [BroadcastReceiver]
        [IntentFilter(new[] { Intent.ActionBootCompleted, Intent.ActionSend, Intent.ActionReboot })]
        public class RALVONOMessageReceiver : BroadcastReceiver
        {
            
            // Boot and reboot start the service. An intent with no action brings up the activity
            // and loads unread messages. A send action matches neither branch and does nothing.
            public override void OnReceive(Context context, Intent intent)
            {
                if (intent.Action == Intent.ActionBootCompleted || intent.Action == Intent.ActionReboot)
                {
                    // Set before the service starts, so LoadUnreadedMessages plays no sound until
                    // a screen is resumed.
                    isBackground = true;
                    context.StartService(new Intent(context, typeof(RALVONOService)));

                }
                else if (intent.Action == null)
                {
                    if (MainActivity.Instance == null)
                    {
                        Intent newintent = new Intent(context, typeof(MainActivity));
                        // Starting an activity from a receiver's context, which is not an
                        // activity, needs the NewTask flag.
                        newintent.AddFlags(ActivityFlags.NewTask);

                        context.StartActivity(newintent);
                    }
                    // Checked separately rather than as an else, so an activity that already
                    // exists gets its unread messages loaded right away; if Instance is still null
                    // nothing more happens here.
                    if (MainActivity.Instance != null)
                    {
                        MainActivity.Instance.LoadUnreadedMessages();
                    }
                }
            }


        }

        /// <summary>
        /// True only between OnServiceConnected and either OnServiceDisconnected or the next
        /// RestoreService, which resets it before rebinding.
        /// </summary>
        private bool isBound = false;
        /// <summary>
        /// Stays set after a disconnect or rebind until a new connection replaces it; SendMessage
        /// reaches the service through it.
        /// </summary>
        private RALVONOServiceBinder binder;
        public RALVONOServiceConnection serviceConnection;
        /// <summary>
        /// Static so the intent outlives an activity instance, which lets RestoreService stop the
        /// service it started earlier before starting it again.
        /// </summary>
        public static Intent ralvonoServiceIntent=null;
        /// <summary>
        /// Held so RestoreService can unregister the previous receiver before registering a new
        /// one.
        /// </summary>
        private RALVONOMessageReceiver receiver;
        #endregion

        /// <summary>
        /// True while the app is out of sight: set on boot, in OnStop and on Back, and cleared in
        /// OnResume. LoadUnreadedMessages plays no sound while it is true.
        /// </summary>
        public static bool isBackground = false;
        /// <summary>
        /// When true, OnResume sends the task to the back once and clears the flag instead of
        /// building a screen.
        /// </summary>
        public static bool isAfterReboot = false;

        #region Инициализация
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Сохранение состояния пользовательского интерфейса
            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            // Восстановление состояния пользовательского интерфейса
            base.OnRestoreInstanceState(savedInstanceState);
        }
        #endregion

        #region Работа с сетью
        /// <summary>
        /// Online means an active network exists and reports itself connected; with no active
        /// network the result is false.
        /// </summary>
        public bool isOnline()
        {
            ConnectivityManager cm = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
            NetworkInfo ni = cm.ActiveNetworkInfo;
            return ni != null && ni.IsConnected;
        }
        #endregion

        #region Создание меню

        /// <summary>
        /// The first item's check mark is refreshed from appset.longPlayAlarm each time the menu is
        /// prepared.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {

            // If the options menu doesn't have items, then we need to inflate
            // the content from the corresponding menu resource before the
            // menu is displayed.
            if (!menu.HasVisibleItems)
            {
                // Inflate the content from a menu resource (/res/menu/options_menu.xml)
                this.MenuInflater.Inflate(Resource.Menu.options_menu, menu);
            }

            // Load the menu item’s state from storage
            menu.GetItem(0).SetChecked(appset.longPlayAlarm);
            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// Toggling the long-vibration item flips its check mark, copies it to appset.longPlayAlarm
        /// and saves at once, so the choice survives even if the process ends before OnStop.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menuLongVibration)
            {
                item.SetChecked(!item.IsChecked);
                appset.longPlayAlarm = item.IsChecked;
                SaveSettings();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
        #endregion

        #region Основная программа
        /// <summary>
        /// Only loads settings and checks the network; the screen itself is built later by
        /// OnResume.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Instance = this;
            appset = LoadSettings();
            // Starting offline shows a dialog that cannot be cancelled, and its OK button closes
            // the activity.
            if (isOnline() == false)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);

                builder.SetTitle("RALVONO: Ошибка доступа к сети").SetMessage("Для работы приложения требуется подключение к сети. Включите мобильный интернет или Wi-Fi").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                AlertDialog alert = builder.Create();
                alert.Show();
                // The dialog's button exists only after Show, so the Click handler is attached
                // after showing rather than through the builder, whose listener is null.
                var btn = alert.GetButton((int)DialogButtonType.Negative);
                btn.Click += delegate
                {
                    alert.Dismiss();
                    Finish();
                };
            }

        }

        #endregion

        #region Стартовая страница

        /// <summary>
        /// Phone unset: phone entry wired to RegisterUser. Phone set but Password unset: code entry
        /// wired to ValidateUser. Both set: nothing changes here.
        /// </summary>
        void SetStartPage()
        {
            if (appset.Phone == null)
            {
                SetContentView(Resource.Layout.AccessPage);
                appset.currentView = Resource.Layout.AccessPage;
                TextView tvPhone = FindViewById<TextView>(Resource.Id.tvPhone);
                tvPhone.Text = "Укажите номер телефона, на который будет выслан код подтверждения";

                EditText edtPhone = FindViewById<EditText>(Resource.Id.edtHint);
                // Puts the cursor after any text the field already holds.
                edtPhone.SetSelection(edtPhone.Text.Length);

                Button btnSend = FindViewById<Button>(Resource.Id.btnSend);
                btnSend.Click += RegisterUser;
            }
            else
            {
                if (appset.Password == null)
                {
                    SetContentView(Resource.Layout.AccessPage);
                    appset.currentView = Resource.Layout.AccessPage;
                    TextView tvPhone = FindViewById<TextView>(Resource.Id.tvPhone);
                    tvPhone.Text = "Укажите код подтверждения высланный на указанный номер телефона";
                    EditText edtPhone = FindViewById<EditText>(Resource.Id.edtHint);
                    edtPhone.Text = "";
                    Button btnSend = FindViewById<Button>(Resource.Id.btnSend);
                    btnSend.Click += ValidateUser;
                }
            }


        }
        #endregion

        #region Авторизация

        /// <summary>
        /// Signs in with the stored login and password hash. Success records the user ID, makes
        /// sure History exists and opens the contact list. Internal Server Error, Not Found and
        /// Forbidden each show a dialog whose OK closes the activity, and any other status shows
        /// nothing.
        /// </summary>
        void AuthUser()
        {
            AuthUserAnswer ans = ProxyService.AuthUser(appset.Login, appset.Password);
            if (ans.Status == HttpStatusCode.OK)
            {
                appset.IDUser = ans.IDUser;
                if (appset.History == null)
                {
                    appset.History = new Dictionary<long, List<MessengerMessage>>();
                }
                   LoadMainForm();
                  
                }
            else
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);

                switch (ans.Status)
                {
                    case HttpStatusCode.InternalServerError:
                        {
                            builder.SetTitle("RALVONO: Авторизация пользователя").SetMessage("Произошла ошибка при авторизации. Повторите попытку позже.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                            AlertDialog alert = builder.Create();
                            alert.Show();
                            var btn = alert.GetButton((int)DialogButtonType.Negative);
                            btn.Click += delegate
                            {
                                alert.Dismiss();
                                Finish();
                            };
                        }; break;
                    case HttpStatusCode.NotFound:
                        {
                            builder.SetTitle("RALVONO: Авторизация пользователя").SetMessage("Пользователь не найден. Проверьте корректность введенных данных, после чего повторите попытку.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                            AlertDialog alert = builder.Create();
                            alert.Show();
                            var btn = alert.GetButton((int)DialogButtonType.Negative);
                            btn.Click += delegate
                            {
                                alert.Dismiss();
                                Finish();
                            };
                        }; break;
                    case HttpStatusCode.Forbidden:
                        {
                            builder.SetTitle("RALVONO: Авторизация пользователя").SetMessage("Неверный логин или пароль.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                            AlertDialog alert = builder.Create();
                            alert.Show();
                            var btn = alert.GetButton((int)DialogButtonType.Negative);
                            btn.Click += delegate
                            {
                                alert.Dismiss();
                                Finish();
                            };
                        }; break;
                }
            }
        }

        /// <summary>
        /// With isNeedGetContacts true the contact list is fetched from the server; with false the
        /// cached appset.Contacts is reused under a made-up OK status, as OnResume does to skip the
        /// network call. Only on OK is the list saved, shown and the service restarted.
        /// </summary>
        void LoadMainForm(bool isNeedGetContacts=true)
        {
            SetContentView(Resource.Layout.MainForm);
            appset.currentView = Resource.Layout.MainForm;

            GetContactsAnswer ans=new GetContactsAnswer();
            if (isNeedGetContacts)
            {
                 ans = ProxyService.GetContacts();
            }
            else
            {
                ans.Status = HttpStatusCode.OK;
                ans.Contacts = appset.Contacts;
            }
            if (ans.Status==HttpStatusCode.OK)
            {
                appset.Contacts = ans.Contacts;
                SaveSettings();
                var listView = FindViewById<ListView>(Resource.Id.listView);
                listView.ItemClick += lv_ItemClick;

                // Names go to the adapter in the same order as appset.Contacts, so a list position
                // is also an index into that array, which lv_ItemClick relies on.
                string[] arr = new string[appset.Contacts.Length];
                int cnt = 0;
                foreach (Contact contact in appset.Contacts)
                {
                    arr[cnt] = contact.Name;
                    cnt++;
                }

                var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, arr);
                listView.Adapter = adapter;
                
                RestoreService();
            }
        }
        /// <summary>
        /// Re-registers the broadcast receiver and restarts the service: unbind, stop, start, then
        /// bind again. isBound stays false until the new connection reports in, while binder still
        /// holds the previous binder object.
        /// </summary>
        void RestoreService()
        {
            InputMethodManager imm = (InputMethodManager)GetSystemService(InputMethodService);
            imm.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.ImplicitOnly);

            // Unregistering the previous receiver first keeps this activity from holding two live
            // registrations that would both get the same broadcast.
            if (receiver != null)
                UnregisterReceiver(receiver);
            receiver = new RALVONOMessageReceiver();

            IntentFilter filter = new IntentFilter();
            filter.AddAction(Intent.ActionBootCompleted);
            filter.AddAction(Intent.ActionReboot);
            filter.AddAction(Intent.ActionSend);
            RegisterReceiver(receiver, filter);
            if (isBound)
            {
                this.UnbindService(serviceConnection);
            }
            isBound = false;
            if (ralvonoServiceIntent != null)

            { 
                this.StopService(ralvonoServiceIntent);
            }
            // StartService keeps the service running by itself; binding with AutoCreate also hands
            // this activity a binder through serviceConnection.
            ralvonoServiceIntent = new Intent(this, typeof(RALVONOService));
            this.StartService(ralvonoServiceIntent);
            serviceConnection = new RALVONOServiceConnection(this);
            this.BindService(ralvonoServiceIntent, serviceConnection, Bind.AutoCreate);
        }

        /// <summary>
        /// Timer callback that only forwards to LoadUnreadedMessages.
        /// </summary>
        private void tmrUnreadMessages_Elapsed(object sender, ElapsedEventArgs e)
        {
            LoadUnreadedMessages();
        }

        /// <summary>
        /// e.Id is used as the index into appset.Contacts, so callers must pass the list position
        /// there; OnResume and LoadUnreadedMessages build their event args that way. The contact's
        /// user ID is stored in the tags of tvName and btnSend, where later code reads the open
        /// chat and the recipient.
        /// </summary>
        void lv_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            SetContentView(Resource.Layout.ContactMessages);
            appset.currentView = Resource.Layout.ContactMessages;
            TextView tvName = FindViewById<TextView>(Resource.Id.tvName);
            tvName.SetTag(Resource.Id.tvName, appset.Contacts[e.Id].IDUser);
            tvName.Text = appset.Contacts[e.Id].Name;
            // At most the last 100 messages of the chat are drawn.
            int numberOfLast = 100;
            if (appset.History.ContainsKey(appset.Contacts[e.Id].IDUser))
            {

                LinearLayout ll = FindViewById<LinearLayout>(Resource.Id.llist);
                int j = 0;
                // Start index chosen so the loop ends at the newest message. Example: 250 messages
                // give j = 150 and the loop draws 150 to 249; 30 messages give j = 0 and the break
                // stops it after index 29.
                if (appset.History[appset.Contacts[e.Id].IDUser].Count > numberOfLast)
                {
                    j = appset.History[appset.Contacts[e.Id].IDUser].Count - numberOfLast;
                }
                else
                {
                    j = 0;
                }
                for (int i = 0; i < numberOfLast; i++)
                {

                         // A message is drawn when no view in the list carries its ID yet, or when
                         // it is outgoing (To is not the current user), so incoming messages
                         // already on screen are not added twice.
                         if (ll.FindViewById(((int)appset.History[appset.Contacts[e.Id].IDUser][j].IDMessage))==null|| appset.History[appset.Contacts[e.Id].IDUser][j].To != appset.IDUser)
                    {
                        LoadMessageToHistoryList(appset.History[appset.Contacts[e.Id].IDUser][j].TextMessage, appset.History[appset.Contacts[e.Id].IDUser][j].To != appset.IDUser, appset.History[appset.Contacts[e.Id].IDUser][j].DateTimeMessage, appset.History[appset.Contacts[e.Id].IDUser][j].IDMessage);
                      }
                    j++;
                        if (j == appset.History[appset.Contacts[e.Id].IDUser].Count)
                        {
                            break;
                        }
                    }

            }
            Button btnSend = FindViewById<Button>(Resource.Id.btnSend);
            // SetContentView inflated a new button, so each call adds SendMessage to a fresh
            // button and handlers do not pile up.
            btnSend.Click += SendMessage;
            btnSend.SetTag(Resource.Id.btnSend, appset.Contacts[e.Id].IDUser);
        }

        /// <summary>
        /// sender is the send button on a user click and null on the retry from the catch block.
        /// The null case takes the recipient from the tag stored on the text field and skips the
        /// history and display update, so the message enters the chat only once.
        /// </summary>
        void SendMessage(object sender, EventArgs e)
        {
            Button btnsnd=(Button)sender;

            if (btnsnd!=null)
            {
                btnsnd.Enabled = false;
            }

            //Если сообщение не пустое, то выполняем операцию, иначе игнорируем
            EditText edtText = FindViewById<EditText>(Resource.Id.edtText);
            // Input is trimmed; whitespace-only text is not sent and the field is just cleared.
            if (edtText.Text.Trim().Length > 0)
            {
                MessengerMessage msg = new MessengerMessage();
                // Times are stored in UTC; LoadMessageToHistoryList converts them to local time
                // when drawing.
                msg.DateTimeMessage = DateTime.UtcNow;
                msg.From = appset.IDUser;

                    msg.TextMessage = edtText.Text.Trim();
                    if (sender != null)
                    {
                        // Recipient ID from the button tag set in lv_ItemClick.
                        msg.To = Convert.ToInt64(btnsnd.GetTag(Resource.Id.btnSend));

                    }
                    else
                    {
                        msg.To = Convert.ToInt64(edtText.GetTag(Resource.Id.edtText));
                    }
                if (sender!=null)
                { 
                    // Remembers the recipient on the text field so a retry with a null sender can
                    // still address the message.
                    edtText.SetTag(Resource.Id.edtText, msg.To);
                    }
                    try
                    {
                        binder.GetRALVONOService().SendMessage(msg);
                    }
                    catch
                    {
                        RestoreService();
                        // The restarted service's binder comes only after this handler; till then the message is queued in the save.
                        if (binder != null)
                      SendMessage(null, e);
                        else
                        {
                            // With no binder at all, the message is kept in UnsendedMessages and
                            // written to disk.
                            appset.UnsendedMessages.Add(msg);
                            SaveSettings();
                        }
                    }

                                                    // Only the original click clears the field, adds the
                                                    // message to History under the recipient's ID
                                                    // (creating the dictionary and list on first use)
                                                    // and draws it as an outgoing bubble.
                                                    if (sender != null)
                                    {
                                        edtText.Text = "";
                               if (appset.History == null)
                                {
                                    appset.History = new Dictionary<long, List<MessengerMessage>>();
                                }
                                if (!appset.History.ContainsKey(msg.To))
                                {
                                    appset.History.Add(msg.To, new List<MessengerMessage>());
                                }
                                appset.History[msg.To].Add(msg);
                                LoadMessageToHistoryList(msg.TextMessage, true, msg.DateTimeMessage, msg.IDMessage);
                            }
            }
            else
            {
                edtText.Text = "";
            }
            if (btnsnd != null)
            {
                btnsnd.Enabled = true;
            }
        }

        /// <summary>
        /// Draws one message as three views added to llist: the text bubble, its time stamp and a
        /// tiny focusable view. Whitespace-only text draws nothing.
        /// </summary>
        public void LoadMessageToHistoryList(string txtparts, bool isOut, DateTime MessageDate, long IDMessage)
        {
            if (txtparts.Trim().Length > 0)
            {
                LinearLayout ll = FindViewById<LinearLayout>(Resource.Id.llist);

                
                // Screen width in pixels; half of it becomes the margin on the far side, so a
                // bubble takes at most the other half. Example: a 1080 px screen gives a 540 px
                // margin.
                int wl = this.Resources.DisplayMetrics.WidthPixels;


                TextView tv = new TextView(this);
                // Only positive IDs become the view ID; lv_ItemClick and LoadUnreadedMessages look
                // views up by this ID to skip messages already drawn. The long is cast to int for
                // this.
                if (IDMessage > 0)
                {
                    tv.Id = (int)IDMessage;
                    }
                tv.SetTextColor(Android.Graphics.Color.Black);
                tv.TextSize = 15;
                tv.Text = txtparts+"\r\n";
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
                if (isOut)
                {
                    tv.SetBackgroundResource(Resource.Drawable.sharp_important_chat512);
                    layoutParams.SetMargins(wl / 2, 0, 5, 0);
                    layoutParams.Gravity = GravityFlags.Right;
                }
                else
                {
                    // Incoming text containing either alarm word gets the red bubble, and all
                    // other incoming text gets blue.
                    if (txtparts.Contains("Пожар") || txtparts.Contains("Тревога"))
                    {
                        tv.SetBackgroundResource(Resource.Drawable.sharp_important_chat512_red); 
                    }
                    else
                    {
                        tv.SetBackgroundResource(Resource.Drawable.sharp_important_chat512_blue);
                    }
                    layoutParams.SetMargins(5, 0, wl / 2, 0);
                    layoutParams.Gravity = GravityFlags.Left;
                }
                tv.LayoutParameters = layoutParams;

                tv.SetTextIsSelectable(true);
                RegisterForContextMenu(tv);


                ll.AddView(tv);
                tv = new TextView(this);

                tv.SetTextColor(Android.Graphics.Color.DarkGray);
                // MessageDate is treated as UTC and shown in the device's local time zone.
                tv.Text = TimeZone.CurrentTimeZone.ToLocalTime(MessageDate).ToString("HH:mm dd.MM.yyyy");
                tv.TextSize = 10;
                layoutParams = new LinearLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
                if (isOut)
                {
                    tv.SetBackgroundResource(Resource.Drawable.sharp_important_chat512_date);
                    // The negative top margin of 15 pulls the time stamp up against the bubble
                    // above it.
                    layoutParams.SetMargins(wl / 2,-15, 5, 0);
                    layoutParams.Gravity = GravityFlags.Right;
                }
                else
                {
                    if (txtparts.Contains("Пожар") || txtparts.Contains("Тревога"))
                    {
                        tv.SetBackgroundResource(Resource.Drawable.sharp_important_chat512_date_blue);
                    }
                    else
                    {
                        tv.SetBackgroundResource(Resource.Drawable.sharp_important_chat512_date_blue);
                    }
                    layoutParams.SetMargins(5,-15, wl / 2, 0);
                    layoutParams.Gravity = GravityFlags.Left;
                }
                tv.LayoutParameters = layoutParams;
                ll.AddView(tv);



                // The last view is a small focusable text view. Focus goes to it, then to the edit
                // text, and then the keyboard is hidden; any error here is only written to the
                // console.
                tv = new TextView(this);
                tv.Focusable = true;
                tv.TextSize = 2;
                tv.FocusableInTouchMode = true;
                ll.AddView(tv);
                try
                {
                    tv.RequestFocus();
                    EditText edtText = FindViewById<EditText>(Resource.Id.edtText);
                    edtText.RequestFocus();
                    HideKeyboard();
                }
                catch(Exception ee)
                {
                    Console.WriteLine("ee="+ee.Message);
                }
           }
        }

        /// <summary>
        /// Sets the window's soft input mode to always hidden, a window setting that stays in force
        /// for later focus changes rather than a single hide.
        /// </summary>
        void HideKeyboard()
        {

            Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);

        }
        /// <summary>
        /// Sends the phone and the typed code for checking. On OK the password is derived from
        /// both, the user is signed in, the server's message list is merged into History and the
        /// contact list opens; if that sign-in fails nothing is shown. An error from the check
        /// shows a dialog that only closes itself, leaving the code page open.
        /// </summary>
        void ValidateUser(object sender, EventArgs e)
        {
            

            ValidateUserAnswer ans = ProxyService.ValidateUser(appset.Phone, FindViewById<EditText>(Resource.Id.edtHint).Text);
            if (ans.Status==HttpStatusCode.OK)
            {
                MD5CryptoServiceProvider md = new MD5CryptoServiceProvider();
                // The password is the lowercase hex MD5 of the UTF-8 phone followed directly by
                // the code: phone 79001234567 and code 1234 hash the string 790012345671234,
                // giving 32 hex characters once BitConverter's dashes are removed.
                byte[] md5 = md.ComputeHash(Encoding.UTF8.GetBytes(appset.Phone + FindViewById<EditText>(Resource.Id.edtHint).Text));
                appset.Login = appset.Phone;
                appset.Password = BitConverter.ToString(md5).Replace("-", "").ToLower();
                AuthUserAnswer ans2 = ProxyService.AuthUser(appset.Login, appset.Password);
                if (ans2.Status == HttpStatusCode.OK)
                {
                    appset.IDUser = ans2.IDUser;
                    if (appset.History == null)
                    {
                        appset.History = new Dictionary<long, List<MessengerMessage>>();
                    }
                    // Received messages are grouped by sender, with a new list for each sender ID
                    // seen for the first time.
                    foreach (MessengerMessage msg in ans2.ListMessages)
                    {
                        if (!appset.History.ContainsKey(msg.From))
                        {
                            appset.History.Add(msg.From, new List<MessengerMessage>());
                        }
                        appset.History[msg.From].Add(msg);
                    }
                    LoadMainForm();
                    HideKeyboard();
                }
            }
            else
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);

                switch (ans.Status)
                {
                    case HttpStatusCode.InternalServerError: builder.SetTitle("RALVONO: Регистрация пользователя").SetMessage("Произошла ошибка при регистрации пользователя. Повторите попытку позже.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                        {
                            AlertDialog alert = builder.Create();
                            alert.Show();
                            var btn = alert.GetButton((int)DialogButtonType.Negative);
                            btn.Click += delegate
                            {
                                alert.Dismiss();
                            };
                        }; break;
                    case HttpStatusCode.NotFound: builder.SetTitle("RALVONO: Регистрация пользователя").SetMessage("Введен неверный код подтверждения. Проверьте корректность введенных данных, после чего повторите попытку.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                        {
                            AlertDialog alert = builder.Create();
                            alert.Show();
                            var btn = alert.GetButton((int)DialogButtonType.Negative);
                            btn.Click += delegate
                            {
                                alert.Dismiss();
                            };
                        }; break;
                    case HttpStatusCode.Forbidden: builder.SetTitle("RALVONO: Регистрация пользователя").SetMessage("Пользователь с таким номером телефона уже зарегистрирован. Обратитесь в ЧОП для сброса пароля, после чего повторите попытку регистрации.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                        {
                            AlertDialog alert = builder.Create();
                            alert.Show();
                            var btn = alert.GetButton((int)DialogButtonType.Negative);
                            btn.Click += delegate
                            {
                                alert.Dismiss();
                            };
                        }; break;
                }

            }

        }

        /// <summary>
        /// Builds the screen named by appset.currentView, which is saved with the settings, so the
        /// page last open comes back after a restart. A fresh Settings holds 0 there and falls to
        /// the default branch.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (isBound == false)
            {
                LoadSettings();
            }
            isBackground = false;
            if (isAfterReboot)
            {
                MoveTaskToBack(true);
                isAfterReboot = false;
            }
            else
            {
                switch (appset.currentView)
                {
                    case Resource.Layout.AccessPage:
                        {
                            SetStartPage();

                        }; break;
                    case Resource.Layout.MainForm:
                        {
                            LoadMainForm(false);
                            LoadUnreadedMessages();
                        }; break;
                    case Resource.Layout.ContactMessages:
                        {
                            var listView = FindViewById<ListView>(Resource.Id.listView);

                            TextView tvName = FindViewById<TextView>(Resource.Id.tvName);
                            // The chat that was open, or the first one when the activity is new.
                            long id_user = Convert.ToInt64(tvName?.GetTag(Resource.Id.tvName));
                            // FindIndex gives -1 when no contact matches, for example in a new
                            // activity where tvName is null and Convert.ToInt64 turns the missing
                            // tag into 0; Math.Max turns -1 into 0, the first contact.
                            int position = Math.Max(0, Array.FindIndex(appset.Contacts, c => c.IDUser == id_user));
                         AdapterView.ItemClickEventArgs ev=new AdapterView.ItemClickEventArgs(listView, tvName, position, position);
                            // The position goes in as both position and id, because lv_ItemClick
                            // indexes Contacts by the id.
                            lv_ItemClick(Resource.Id.listView, ev);
                            RestoreService();


                            // Opening a chat clears every notification the app has posted.
                            Android.App.NotificationManager nm = (Android.App.NotificationManager)GetSystemService(NotificationService);
                            nm.CancelAll();
                        }; break;
                    default:
                        {

                            // With stored credentials the user is signed in straight away;
                            // otherwise the registration or code page is shown.
                            if (appset.Login != null && appset.Password != null)
                            {
                                AuthUser();
                            }
                            else
                            {
                                SetStartPage();
                            }
                        }; break;
                }
            }
        }
        /// <summary>
        /// With no chat open (tvName not found) on the contact list and unread counts present, it
        /// opens the first contact found in LastCount, or the first contact if none matches. With a
        /// chat open it draws that contact's new messages, plays a sound for each while in the
        /// foreground, and clears LastCount.
        /// </summary>
        public void LoadUnreadedMessages()
        {
            TextView tvName = FindViewById<TextView>(Resource.Id.tvName);
            if (tvName == null && appset.LastCount.Count>0)
            {
                if (appset.currentView==Resource.Layout.MainForm)

                {
                    var listView = FindViewById<ListView>(Resource.Id.listView);

                    tvName = FindViewById<TextView>(Resource.Id.tvName);
                    // The chat of a contact who sent the unread messages.
                    int position = Math.Max(0, Array.FindIndex(appset.Contacts, c => appset.LastCount.ContainsKey(c.IDUser)));
                    AdapterView.ItemClickEventArgs ev = new AdapterView.ItemClickEventArgs(listView, tvName, position, position);

                    lv_ItemClick(Resource.Id.listView, ev);
                    RestoreService();


                    Android.App.NotificationManager nm = (Android.App.NotificationManager)GetSystemService(NotificationService);
                    nm.CancelAll();

                }

            }
            else
            {
                if (tvName != null && appset.LastCount.Count > 0)
                {
                    //Открыт чат с пользователем и проверим, необходимо ли подгрузить новые сообщения
                    try
                    {
                        // LastCount[id_user] is used as the index of the first message to draw:
                        // with 12 messages in History and n = 10, msgcnt is 2 and indexes 10 and
                        // 11 are drawn. n = 0 draws nothing but still clears the counts. A contact
                        // with no entry throws, and the empty catch then skips drawing and leaves
                        // LastCount unchanged.
                        long id_user = Convert.ToInt64(tvName.GetTag(Resource.Id.tvName));
                        int n = appset.LastCount[id_user];
                        if (n > 0)
                        {
                            LinearLayout ll = FindViewById<LinearLayout>(Resource.Id.llist);
                            
                            int msgcnt = appset.History[id_user].Count - n;

                            for(int i = 0;i<msgcnt ; i++)
                            {
                                if (ll.FindViewById(((int)appset.History[id_user][n + i].IDMessage)) == null || appset.History[id_user][n + i].To != appset.IDUser)
                                {
                                    LoadMessageToHistoryList(appset.History[id_user][n + i].TextMessage, appset.History[id_user][n + i].To != appset.IDUser, appset.History[id_user][n + i].DateTimeMessage, appset.History[id_user][n + i].IDMessage);
                                }
                                if (isBackground == false && msgcnt > 0)
                                {
                                    Android.Net.Uri soundUri;
                                    // Messages containing either alarm word play the alarm sound
                                    // and others the normal one, each addressed in the app's raw
                                    // resources by package name and resource ID.
                                    if (appset.History[id_user][n + i].TextMessage.Contains("Пожар") || appset.History[id_user][n + i].TextMessage.Contains("Тревога"))
                                {
                                soundUri = Android.Net.Uri.Parse("android.resource://" + PackageName + "/raw/" + Resource.Raw.alarm);
                                }
                                else
                                {
                                    soundUri = Android.Net.Uri.Parse("android.resource://" + PackageName + "/raw/" + Resource.Raw.normal);

                                }
                                Ringtone r = RingtoneManager.GetRingtone(this, soundUri);
                                r.Play();
                            }
                        }
                        }
                        appset.LastCount.Clear();

                    }
                    catch
                    {
                    }
                }

            }
        }


        /// <summary>
        /// Settings are written on every stop, so the current view, history and contacts are kept
        /// if the process is later killed.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            SaveSettings();
            isBackground = true;
        }

        /// <summary>
        /// 1 means the next press of the send button registers the phone; RegisterUser moves it to
        /// 2 after success.
        /// </summary>
        private int count = 1;

        /// <summary>
        /// Registers the typed phone with any plus signs removed, e.g. +79001234567 becomes
        /// 79001234567. On OK the phone is stored, the page switches to code entry and the button's
        /// handler is swapped from RegisterUser to ValidateUser. Error statuses show a dialog that
        /// only closes itself.
        /// </summary>
        void RegisterUser(object sender, EventArgs e)
        {
            if (count == 1)
            {
                RegisterUserAnswer  ans = ProxyService.RegisterUser(FindViewById<EditText>(Resource.Id.edtHint).Text.Replace("+",""));
                if (ans.Status==HttpStatusCode.OK)
                {
                    appset.Phone = FindViewById<EditText>(Resource.Id.edtHint).Text.Replace("+", "");
                    TextView tvPhone = FindViewById<TextView>(Resource.Id.tvPhone);
                    tvPhone.Text = "Укажите код подтверждения, высланный на указанный номер телефона";
                    EditText edtPhone = FindViewById<EditText>(Resource.Id.edtHint);
                    edtPhone.Text = "";
                    Button btnSend = FindViewById<Button>(Resource.Id.btnSend);
                    btnSend.Click += ValidateUser;
                    btnSend.Click -= RegisterUser;
                    count++;

                }
                else
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this);

                    switch (ans.Status)
                    {
                        case HttpStatusCode.InternalServerError: builder.SetTitle("RALVONO: Регистрация пользователя").SetMessage("Произошла ошибка при регистрации пользователя. Повторите попытку позже.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                            {
                                AlertDialog alert = builder.Create();
                                alert.Show();
                                var btn = alert.GetButton((int)DialogButtonType.Negative);
                                btn.Click += delegate
                                {
                                    alert.Dismiss();
                                };
                            }; break;
                        case HttpStatusCode.NotFound: builder.SetTitle("RALVONO: Регистрация пользователя").SetMessage("Пользователь с таким номером телефона не найден. Обратитесь в ЧОП для добавления пользователя, после чего повторите попытку регистрации.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                            {
                                AlertDialog alert = builder.Create();
                                alert.Show();
                                var btn = alert.GetButton((int)DialogButtonType.Negative);
                                btn.Click += delegate
                                {
                                    alert.Dismiss();
                                };
                            }; break;
                        case HttpStatusCode.Forbidden: builder.SetTitle("RALVONO: Регистрация пользователя").SetMessage("Пользователь с таким номером телефона уже зарегистрирован. Обратитесь в ЧОП для сброса пароля, после чего повторите попытку регистрации.").SetCancelable(false).SetNegativeButton("ОК", (EventHandler<DialogClickEventArgs>)null);
                            {
                                AlertDialog alert = builder.Create();
                                alert.Show();
                                var btn = alert.GetButton((int)DialogButtonType.Negative);
                                btn.Click += delegate
                                {
                                    alert.Dismiss();
                                };
                            }; break;
                    }
                }
            }
            else
            {
                count = 1;
            }
        }

        /// <summary>
        /// Back moves the task to the background instead of finishing the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            MoveTaskToBack(true);
            isBackground = true;
        }


        /// <summary>
        /// Reads the settings file with BinaryFormatter. Deserialization runs no constructor or
        /// field initializer, so each collection that comes back null is replaced, including
        /// LastCount, which is never serialized. A missing file gives a new Settings, and any error
        /// is swallowed and also gives a new Settings.
        /// </summary>
        private Settings LoadSettings()
        {
            
                try
                {
                    Settings sett = new Settings();
                    if (File.Exists(this.Application.FilesDir + "/save"))
                    {
                        using (Stream stream = File.OpenRead(this.Application.FilesDir + "/save"))
                        {
                            BinaryFormatter formatter = new BinaryFormatter();
                        sett = (Settings)formatter.Deserialize(stream);
                            stream.Close();
                        if (sett.LastCount == null)
                        {
                            sett.LastCount = new Dictionary<long, int>();
                        }
                        if (sett.Contacts == null)
                        {
                            sett.Contacts = new Contact[] { };
                        }
                        if (sett.UnsendedMessages == null)
                        {
                            sett.UnsendedMessages = new List<MessengerMessage>();
                        }
                        else
                        {
                            // Unsent messages whose recipient is 0 are dropped on load.
                            sett.UnsendedMessages.RemoveAll(isTestMessage);
                        }
                        if (sett.History == null)
                        {
                            sett.History = new Dictionary<long, List<MessengerMessage>>();
                        }
                        if (sett.UnsendedStatus == null)
                        {
                            sett.UnsendedStatus = new List<long>();
                        }
                        return sett;
                    }
                        }
                    return sett;
                }
                catch
                {

                }
            return new Settings();

        }
        /// <summary>
        /// Predicate for RemoveAll: true when the message's recipient To is 0.
        /// </summary>
        static bool isTestMessage(MessengerMessage msg)
        {
            if (msg.To == 0)
            { return true; }
            return false;
        }
        /// <summary>
        /// Overwrites the settings file with the whole appset object; any error is swallowed, so a
        /// failed save leaves no trace.
        /// </summary>
        private void SaveSettings()
        {
            try
            {
                using (Stream stream = File.Create(this.Application.FilesDir + "/save"))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, appset);
                    stream.Flush();
                    stream.Close();
                }
            }
            catch
            {

            }
        }

        #endregion
    }
}
