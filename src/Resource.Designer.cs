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
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			// aapt resource value: 0x7f060000
			public const int menu_main = 2131099648;
			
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
