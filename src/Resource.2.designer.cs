#pragma warning disable 1591

namespace AiChatBotApp {
	
	
	/// <summary>
	///  Resource
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.99.25")]
	public partial class Resource {
		
		/// <summary>
		///  Color
		/// </summary>
		public partial class Color {
			static Color() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
	}
}
