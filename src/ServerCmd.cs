/// <summary>
/// The server command codes under their short names; the codes themselves are EXT's.
/// </summary>
public static class ServerCmd
{
	/// <summary>
	/// Each name is a compile-time constant holding the same string as its EXT code, so those EXT
	/// members must be constants as well. Code that uses these names stores the string itself when
	/// it is compiled, so a changed EXT code reaches that code only after it is compiled again.
	/// </summary>
	public const string MGIG = EXT.MY_GAME_INFO_GET;
	public const string MACC = EXT.MY_ACC_CREATE;
	public const string MLS = EXT.MY_LAYOUT_SET;
	public const string MDISO = EXT.MY_UNIT_DEPLOY_INFO_SET_OFFENSE;
	public const string MDISF = EXT.MY_UNIT_DEPLOY_INFO_SET_DEFENSE;
	public const string MUIS = EXT.MY_UPGRADE_INFO_SET;
	public const string MEXPS = EXT.MY_EXP_PTS_SET;
	public const string MVPS = EXT.MY_VIC_PTS_SET;
	public const string MREPS = EXT.MY_REP_PTS_SET;
	public const string MVPCDS = EXT.MY_VIC_PTS_COLLECTED_DATE_SET;
	public const string MDLG = EXT.MY_DEFENSE_LOG_GET;
	public const string MDLC = EXT.MY_DEFENSE_LOG_CLEAR;
	public const string MFLG = EXT.MY_FRIEND_LIST_GET;
	public const string MSR = EXT.MY_SHIELD_RESET;
	public const string OG = EXT.OPPONENT_GET;
	public const string OGD = EXT.OPPONENT_GET_DEBUG;
	public const string OIO = EXT.OPPONENT_IS_ONLINE;
	public const string OLIG = EXT.OPPONENT_LAYOUT_INFO_GET;
	public const string OVRPU = EXT.OPPONENT_VIC_REP_PTS_UPD;
	public const string ODLU = EXT.OPPONENT_DEFENSE_LOG_UPDATE;
	public const string KAB = EXT.BEACON_SEND;
	public const string LBG = EXT.LEADERBOARD_GET;
}
