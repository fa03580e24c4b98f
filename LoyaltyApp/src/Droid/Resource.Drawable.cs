namespace LoyaltyApp.Droid
{
	public partial class Resource
	{
		/// <summary>
		/// The id an Android build gives Resources/drawable/notification_icon.
		/// </summary>
		public partial class Drawable
		{
			public const int notification_icon = 2131165300;
		}
	}
}
