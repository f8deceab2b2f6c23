/// <summary>
/// Holds short string codes, one internal constant per named operation, grouped as the player's own
/// data, opponent lookups and updates, then game-wide calls. Every code shown is distinct, so each
/// string maps back to exactly one constant.
/// </summary>
internal static class EXT 
{
	internal const string MY_GAME_INFO_GET 	= "MGIG";
	internal const string MY_ACC_CREATE 	= "MACC";
	internal const string MY_LAYOUT_SET		= "MLS";
	/// <summary>
	/// Offense and defense deployment codes differ only in their final letter.
	/// </summary>
	internal const string MY_UNIT_DEPLOY_INFO_SET_OFFENSE	= "MDISO";
	internal const string MY_UNIT_DEPLOY_INFO_SET_DEFENSE	= "MDISF";
	internal const string MY_UPGRADE_INFO_SET		= "MUIS";
	internal const string MY_EXP_PTS_SET			= "MEXPS";
	internal const string MY_VIC_PTS_SET			= "MVPS";
	internal const string MY_REP_PTS_SET			= "MREPS";
	internal const string MY_VIC_PTS_COLLECTED_DATE_SET 	= "MVPCDS";
	internal const string MY_DEFENSE_LOG_GET				= "MDLG";
	internal const string MY_DEFENSE_LOG_CLEAR				= "MDLC";
	internal const string MY_FRIEND_LIST_GET				= "MFLG";
	internal const string MY_SHIELD_RESET					= "MSR";
	
	
	/// <summary>
	/// OPPONENT_GET_DEBUG has its own code, separate from OPPONENT_GET.
	/// </summary>
	internal const string OPPONENT_GET	 	= "OG";
	internal const string OPPONENT_GET_DEBUG= "OGD";
	internal const string OPPONENT_IS_ONLINE				= "OIO";
	internal const string OPPONENT_LAYOUT_INFO_GET			= "OLIG";
	internal const string OPPONENT_VIC_REP_PTS_UPD			= "OVRPU";
	internal const string OPPONENT_DEFENSE_LOG_UPDATE		= "ODLU";
	
	internal const string GAME_INFO_RESET			= "GIR";	
	internal const string BEACON_SEND				= "KAB";	
	internal const string LEADERBOARD_GET			= "LBG";
}
