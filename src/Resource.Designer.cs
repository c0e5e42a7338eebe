#pragma warning disable 1591

namespace SysaTro {
	
	
	/// <summary>
	///  AAPT генерирует этот класс для каждого ресурса из файла .Designer.cs структура "SysaTro.SysaTro". Элементы структуры доступны только для чтения.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int chat = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int Icon = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int inmessage = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int inmessageAlarm = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int inmessagefooter = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int Main = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int outmessage = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int outmessagefooter = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int send_email = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int sharp_important_chat512 = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int sharp_important_chat512_red = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int sharp_important_chat512_blue = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int sharp_important_chat512_date = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int sharp_important_chat512_date_blue = 2130837517;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f07000b
			public const int action_settings = 2131165195;
			
			// aapt resource value: 0x7f07000a
			public const int butNext = 2131165194;
			
			// aapt resource value: 0x7f070007
			public const int butSend = 2131165191;
			
			// aapt resource value: 0x7f070004
			public const int layMain = 2131165188;
			
			// aapt resource value: 0x7f070001
			public const int layRoot = 2131165185;
			
			// aapt resource value: 0x7f070005
			public const int laySend = 2131165189;
			
			// aapt resource value: 0x7f070000
			public const int lstUsers = 2131165184;
			
			// aapt resource value: 0x7f070003
			public const int scrollMain = 2131165187;
			
			// aapt resource value: 0x7f070008
			public const int textView1 = 2131165192;
			
			// aapt resource value: 0x7f070009
			public const int txtPhone = 2131165193;
			
			// aapt resource value: 0x7f070006
			public const int txtSend = 2131165190;
			
			// aapt resource value: 0x7f070002
			public const int txtViewName = 2131165186;
			
			// aapt resource value: 0x7f07000c
			public const int tvPhone = 2131165196;
			
			// aapt resource value: 0x7f07000d
			public const int edtHint = 2131165197;
			
			// aapt resource value: 0x7f07000e
			public const int btnSend = 2131165198;
			
			// aapt resource value: 0x7f07000f
			public const int listView = 2131165199;
			
			// aapt resource value: 0x7f070010
			public const int tvName = 2131165200;
			
			// aapt resource value: 0x7f070011
			public const int llist = 2131165201;
			
			// aapt resource value: 0x7f070012
			public const int edtText = 2131165202;
			
			// aapt resource value: 0x7f070013
			public const int menuLongVibration = 2131165203;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int Main = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int MessagePage = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int StartPage = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int AccessPage = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int MainForm = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int ContactMessages = 2130903045;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			// aapt resource value: 0x7f060000
			public const int menu_main = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int options_menu = 2131099649;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f040000
			public const int alarm = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int normal = 2130968577;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f050001
			public const int ApplicationName = 2131034113;
			
			// aapt resource value: 0x7f050000
			public const int Hello = 2131034112;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
