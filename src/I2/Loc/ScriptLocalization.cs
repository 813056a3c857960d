/*
 * Each static property calls LocalizationManager.GetTranslation with a key string spelled exactly
 * as the property name; nothing is cached here, so every read asks again and reflects a language
 * change made since the previous read.
 */
namespace I2.Loc
{
	/// <summary>
	/// The terms the scripts read, each in the current language (LocalizationManager).
	/// </summary>
	public static class ScriptLocalization
	{
		/// <summary>
		/// The quoted string, not the property name, is the key looked up, so renaming one without
		/// the other leaves them no longer matching.
		/// </summary>
		public static string Confirm_Exit_Game { get { return LocalizationManager.GetTranslation("Confirm_Exit_Game"); } }
		public static string Confirm_Not_Enough_Gold { get { return LocalizationManager.GetTranslation("Confirm_Not_Enough_Gold"); } }
		public static string Tips_Balance_Show_Ads { get { return LocalizationManager.GetTranslation("Tips_Balance_Show_Ads"); } }
		public static string Tips_Come_Soon { get { return LocalizationManager.GetTranslation("Tips_Come_Soon"); } }
		public static string Tips_No_Network { get { return LocalizationManager.GetTranslation("Tips_No_Network"); } }
		public static string Tips_Unlock_Previous_Level { get { return LocalizationManager.GetTranslation("Tips_Unlock_Previous_Level"); } }
		/// <summary>
		/// The five fighter page descriptions are separate terms that differ only by their numeric
		/// suffix, each read with its own key.
		/// </summary>
		public static string fighter_page_description_1 { get { return LocalizationManager.GetTranslation("fighter_page_description_1"); } }
		public static string fighter_page_description_2 { get { return LocalizationManager.GetTranslation("fighter_page_description_2"); } }
		public static string fighter_page_description_3 { get { return LocalizationManager.GetTranslation("fighter_page_description_3"); } }
		public static string fighter_page_description_4 { get { return LocalizationManager.GetTranslation("fighter_page_description_4"); } }
		public static string fighter_page_description_5 { get { return LocalizationManager.GetTranslation("fighter_page_description_5"); } }
		/// <summary>
		/// These keys are lower case, unlike the capitalised confirm and tips keys above, and each
		/// is passed verbatim.
		/// </summary>
		public static string level_cost_ad_loading { get { return LocalizationManager.GetTranslation("level_cost_ad_loading"); } }
		public static string purchase_success { get { return LocalizationManager.GetTranslation("purchase_success"); } }
		public static string revive_page_ad_loading { get { return LocalizationManager.GetTranslation("revive_page_ad_loading"); } }
		public static string setting_set_language_tips { get { return LocalizationManager.GetTranslation("setting_set_language_tips"); } }
		public static string shop_ad_loading { get { return LocalizationManager.GetTranslation("shop_ad_loading"); } }
	}
}
