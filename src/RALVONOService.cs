using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SysaTro.WellaVex;

namespace SysaTro
{
	[IntentFilter(new[]{"com.xamarin.RALVONOService"})]
	[Service]
	public class RALVONOService : Service
	{
		RALVONOServiceBinder binder;
		Thread thrReal;
		Thread thrTest;

		// Each null collection is replaced with an empty one, so other code can use them without
		// null checks. If reading or deserializing fails, fresh default settings are returned.
		Settings LoadSettings()
		{
			try
			{
				Settings set = new Settings();

				if (File.Exists(Application.FilesDir + "/save"))
				{
					using (Stream fs = File.OpenRead(Application.FilesDir + "/save"))
					{
						BinaryFormatter bf = new BinaryFormatter();
						set = (Settings)bf.Deserialize (fs);
						fs.Close ();

						if (set.LastCount == null) {
							set.LastCount = new Dictionary<long, int>();
						}
						
						if (set.Contacts == null)
							set.Contacts = new Contact[]{ };
						if (set.UnsendedMessages == null)
							set.UnsendedMessages = new List<MessengerMessage>();
						else {
							set.UnsendedMessages.RemoveAll(isTestMessage);
						}
						if (set.History == null)
							set.History = new Dictionary<long, List<MessengerMessage>>();
						if (set.UnsendedStatus == null)
							set.UnsendedStatus = new List<long>();
						return set;
					}
				}
				return set;
				
				
			}
			catch 
			{
			}
			return new Settings();
		}

		// Queued messages addressed to 0 are only the polling messages. They are dropped on load
		// so that an old poll is not resent after a restart.
		private static bool isTestMessage(MessengerMessage msg)
		{
			if (msg.To == 0)
				return true;
			else
				return false;
		}
		
		// This writes the shared MainActivity.appset to the same file LoadSettings reads. Write
		// errors are ignored, so the data in memory may be newer than the file.
		void SaveSettings()
		{
			try
			{
				using (Stream fs = File.Create(Application.FilesDir + "/save"))
				{
					BinaryFormatter bf = new BinaryFormatter();
					
					bf.Serialize(fs, MainActivity.appset);
					fs.Flush();
					fs.Close();
				}
			}
			catch
			{
			}
		}
		
		// The settings are reloaded from the file on every start command. The null checks keep a
		// single poll thread and a single sender thread running. RedeliverIntent asks the system to
		// restart the service with its last intent if it is killed.
		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			MainActivity.appset = LoadSettings();

			if (thrTest == null)
				TestCycleMessages();
			if (thrReal == null)
			{
				thrReal = new Thread(RealCycleMessages);
				thrReal.Start();
			}
			return StartCommandResult.RedeliverIntent;
		}
				
		public override void OnDestroy()
		{
			base.OnDestroy();

			if (thrReal != null)
				thrReal.Abort();
			thrReal = null;
			if (thrTest != null)
				thrTest.Abort();
			thrTest = null;
		}

		void SendNotification (String message, bool isAlarm)
		{
			Intent notificationIntent = new Intent(this, typeof(MainActivity));
			notificationIntent.SetFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);

			PendingIntent pendingIntent = PendingIntent.GetActivity (this, 0, notificationIntent,
                PendingIntentFlags.OneShot);

			Notification.Builder builder = new Notification.Builder (this);
			builder.SetContentTitle ("Новое сообщение");
			builder.SetContentIntent (pendingIntent);
			builder.SetSmallIcon(Resource.Drawable.Icon);
			builder.SetWhen (Java.Lang.JavaSystem.CurrentTimeMillis ());
			builder.SetDefaults (NotificationDefaults.Vibrate | NotificationDefaults.Lights);
			builder.SetAutoCancel (true);
			builder.SetContentText(message);
			
			Notification notif = builder.Notification;
			if (isAlarm) {
				notif.Sound = Android.Net.Uri.Parse ("android.resource://" + PackageName + "/raw/" + Resource.Raw.alarm);
				if (MainActivity.appset.longPlayAlarm) {
					// With Insistent, the sound repeats until the user reacts to the notification.
					notif.Flags |= NotificationFlags.Insistent;
				}
			} else {
				notif.Sound = Android.Net.Uri.Parse ("android.resource://" + PackageName + "/raw/" + Resource.Raw.normal);
			}

			NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
			// All notifications use ID 0, so each new one replaces the previous one.
			notificationManager.Notify(0, notif);

		}


		// The head of the queue is removed only after the web service returns OK. A failed message
		// stays first and is retried on the next pass.
		public void RealCycleMessages() {
			while (true) {
				if (MainActivity.appset.UnsendedMessages != null) {
					if (MainActivity.appset.UnsendedMessages.Count > 0) {
						PowerManager pm = (PowerManager)GetSystemService(Context.PowerService);
						PowerManager.WakeLock wakeLock = null;
						
						do {
							// From API 21 on, user activity is only signalled in power-save mode.
							// Older versions hold a partial wake lock for each send, which is
							// released at the end of the same pass.
							if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) { 
								if (pm.IsPowerSaveMode) {
									pm.UserActivity(1, true);
								}
							} else {
								wakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "");
								wakeLock.Acquire();
							}

							MessengerMessage msg = MainActivity.appset.UnsendedMessages[0];
							if (msg != null) {
								// Single quotes are sent as double quotes.
								SendMessageByMessengerAnswer result = ProxyService.SendMessageByMessenger (msg.To, msg.TextMessage.Replace ('\'','\"'));
								if (result.Status == HttpStatusCode.OK) {
									try {
										MainActivity.appset.UnsendedMessages.RemoveAt (0);
										Console.WriteLine ("MainActivity.appset.UnsendedMessages.Count=" + MainActivity.appset.UnsendedMessages.Count);
									} catch {
									}
									if (result.ListMessages != null) {
										bool isNew = false;
										foreach (MessengerMessage item in result.ListMessages) {
											// UnsendedStatus holds the IDs still to be reported as
											// delivered. An ID already there means the message was
											// already handled, so it is not stored or notified
											// again.
											if (!MainActivity.appset.UnsendedStatus.Contains (item.IDMessage)) {

												// Сохранение LastCount
												try {
													if (!MainActivity.appset.LastCount.ContainsKey (item.From)) {
														MainActivity.appset.LastCount.Add (item.From, MainActivity.appset.History[item.From].Count);
													} else {
														MainActivity.appset.LastCount.Add (item.From, 0);
													}
												} catch {
												}
												
												if (!MainActivity.appset.History.ContainsKey (item.From)) {
													MainActivity.appset.History.Add (item.From, new List<MessengerMessage>());
												}
												// Settings are saved only when the message is new to
												// this sender's history.
												if (!MainActivity.appset.History[item.From].Contains(item)) {
													MainActivity.appset.History [item.From].Add (item);
													
													SaveSettings ();
												
												}
												try {
													lock (MainActivity.appset.UnsendedStatus)
														MainActivity.appset.UnsendedStatus.Add (item.IDMessage);		
												
													isNew = true;
													if (item.TextMessage.Contains ("Пожар") || item.TextMessage.Contains ("Тревога")) {
														if (MainActivity.isBackground) {
															if (isNew) {
																SendNotification (item.TextMessage, true);
															}
														}
													} else {
														if (MainActivity.isBackground) {
															if (isNew) {
																SendNotification (item.TextMessage, false);
															}
														}
													}
												} catch {
												}
											}
										}
										// When the app is in the foreground, the activity gets a
										// broadcast instead of a notification.
										if (result.ListMessages.Length > 0 && !MainActivity.isBackground) {
											if (isNew) {
												SendBroadcast (new Intent (this, typeof(MainActivity.RALVONOMessageReceiver)));
											}
										}
									}
								}
								else {
									Console.WriteLine ("result.Status=" + result.Status);
								}
							}
							if (wakeLock != null) {
								wakeLock.Release ();
							}
						} while(MainActivity.appset.UnsendedMessages.Count != 0);
					}
				}
			}
		}

		// Every 15 seconds this thread does two things. If the send queue is empty, it queues an
		// empty message addressed to 0. Sending that message returns any waiting incoming
		// messages, so it acts as a poll. It also reports every collected ID as delivered. Any
		// exception is swallowed so the loop keeps running.
		public void TestCycleMessages() {
			thrTest = new Thread(() => {
				while (true) {
					try {
						MessengerMessage msg2 = new MessengerMessage();
						msg2.To = 0;
						msg2.TextMessage = "";
						if (MainActivity.appset.UnsendedMessages.Count == 0) {
							SendMessage(msg2);
						}

						if (MainActivity.appset.UnsendedStatus.Count > 0) {
							// A copy: IDs that the sender thread adds meanwhile stay to be reported next time.
							List<long> unsended;
							lock (MainActivity.appset.UnsendedStatus)
								unsended = new List<long>(MainActivity.appset.UnsendedStatus);
							SetMessageStatusAnswer result = ProxyService.SetMessagesStatus(unsended.ToArray(), StatusSMS.Delivered);
							if (result.Status == HttpStatusCode.OK) {						
								lock (MainActivity.appset.UnsendedStatus)
									MainActivity.appset.UnsendedStatus.RemoveRange(0, unsended.Count);
							}
						}
						
					} catch 
					{}

					Thread.Sleep(15000);
				}
			});
			thrTest.Start();
		}
		
		public override IBinder OnBind(Intent intent)
		{
			binder = new RALVONOServiceBinder(this);
			return binder;
		}
		
		// A message already in the queue is not added twice.
		public void SendMessage(MessengerMessage msg) {
			if (MainActivity.appset.UnsendedMessages == null) {
				MainActivity.appset.UnsendedMessages = new List<MessengerMessage>();
			}
			if (!MainActivity.appset.UnsendedMessages.Contains (msg)) {
				MainActivity.appset.UnsendedMessages.Add (msg);
			}
			
		}
		
	}
	
	public class RALVONOServiceBinder : Binder
	{
		RALVONOService service;
		
		public RALVONOServiceBinder(RALVONOService service)
		{
			this.service = service;
		}
		
		public RALVONOService GetRALVONOService()
		{
			return service;
		}
	}
}
