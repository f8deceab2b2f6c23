/*
 * Holds shared compile-time settings: server connection values and status codes, build and store
 * text, the unit tags that GlobalDataGame maps to categories, pathfinding graphs and layer masks,
 * scene names, PlayerPrefs keys, user messages and two colours.
 */
using UnityEngine;

static class GameDefs
{
    // cfg
    public const string SERVER_IP = "game-server.example";
    public const int SERVER_PORT = 9933;
    public const string SERVER_ZONE = "OBF2";

    /// <summary>
    /// Status codes are kept as strings, so comparisons against them must use these exact texts.
    /// </summary>
    public const string SERVER_STATUS_LIVE = "0";
    public const string SERVER_STATUS_MAINTENANCE = "1";
    public const string SERVER_STATUS_BUILD_VER_OUTDATED = "99";

    public const string DOWNLOAD_STORE = "Google Play Store";
    public const string BUILD_VER = "v1.2b1";

    // consts - tags
    public const string TAG_UNIT_AIR = "UNIT_AIR";
    /// <summary>
    /// All five tags are compared as exact strings by GlobalDataGame's tag lookups.
    /// </summary>
    public const string TAG_UNIT_SEA = "UNIT_SEA";
    public const string TAG_UNIT_LAND = "UNIT_LAND";
    public const string TAG_UNIT_LAND_INFANTRY = "UNIT_LAND_INFANTRY";
    public const string TAG_STRUCTURE = "UNIT_STRUCTURE";

    // consts - scene names
    public const string SCENE_RTS_GAME_SANDBOX = "SceneRTSGameSandbox";
    public const string SCENE_RTS_SPLASH = "SceneSplashScreen";
    public const string SCENE_RTS_GAME_OFFENSE = "SceneRTSGameOffense";
    public const string SCENE_RTS_GAME_DEFENSE = "SceneRTSGameDefense";
    public const string SCENE_RTS_GAME_SCOUT = "SceneRTSGameScout";
    public const string SCENE_RTS_TUT_OFFENSE = "SceneRTSTutorialOffense";
    public const string SCENE_RTS_TUT_DEFENSE = "SceneRTSTutorialDefense";
    public const string SCENE_OVERWORLD = "SceneOverworld";

    // PlayerPrefKeys
    public const string PREFS_COMPLETED_TUT = "CTUT";
    /// <summary>
    /// These keys name saved values; renaming one, including the tutorial key above, orphans
    /// whatever was already saved under it.
    /// </summary>
    public const string PREFS_MUTE_BGM = "BGMM";
    public const string PREFS_MUTE_SFX = "SFXM";
    public const string PREFS_MISSION_PROG = "MP";

    public const string MSG_NOT_ENOUGH_VP = "Not enough Victory Points!";
    public const string MSG_OPP_ONLINE = "Opponent is online. Please try again later.";
    public const string MSG_CONTINUE = "\n^cfc0f<Touch to continue>";

    /// <summary>
    /// Color cannot be a const, so the colours are static readonly fields.
    /// </summary>
    public static readonly Color COLOR_ORANGE = new Color(1, 0.84f, 0, 1);
    public static readonly Color COLOR_BLU_LIGHT = new Color(0, 0.91f, 1, 1);
}
