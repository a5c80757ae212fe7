#pragma warning disable 1591

namespace AiChatBotApp {
	
	
	/// <summary>
	///  Resource
	/// </summary>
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
