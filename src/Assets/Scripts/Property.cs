/*
 * Build-wide settings; the static constructor runs init once before first use, so release builds
 * switch to production values.
 */
using UnityEngine;

public static class Property {
	public static string BundleIdentifier = "jp.brarovik.ensutekipuzzle";
	public static bool enBinary = true;
	public static string enIdentifier = "jp.brarovik.ensutekipuzzle";

	public static string DEVELOPMENT_API_URL = "http://stg.api.example/";
	public static string PRODUCTION_API_URL = "http://api.example/";

	public static int APP_ID = 7;

	public static int RANKING_TYPE_INCREMENT = 0;
	public static int RANKING_ID_NORMAL = 0;
	public static int RANKING_TERM_TOTAL = 0;
	public static int RANKING_TERM_DAILY = 1;
	public static int RANKING_TERM_WEEKLY = 2;
	public static int RANKING_MAX_LIMIT = 100;

	public static string SAVE_VERSION = "10011";

	public static bool release = true;
	public static SystemLanguage language = SystemLanguage.English;

	public static SystemLanguage targetLanguage = SystemLanguage.English;
	
	public static int LanguageIndex = 1;
	public static MessageData.LANGUAGE Language = MessageData.LANGUAGE.ENGLISH;

    public static bool analytics = false;

	public static bool debugMax = false;
	public static bool debugLog = true;

	public static Vector3 screen = new Vector3(480, 800, 0);

	public static string ApiUrl = DEVELOPMENT_API_URL;
	
	static Property()
	{
	    init();
	}

	public static string SaveVersion()
	{
		// Suffix appended to the save key, e.g. "9999_" in release.
		return SAVE_VERSION+"_";
	}

	public static void init() {
		// Release builds change the save version, which changes the save key. They also enable
		// analytics, turn off debug flags, select the production API and apply the English bundle
		// identifier.
		if (release) {
			SAVE_VERSION = "9999";
            analytics = true;
			debugMax = false;
			debugLog = false;
			ApiUrl = PRODUCTION_API_URL;
			if (enBinary) {
				BundleIdentifier = enIdentifier;
			}
		}
	}
}
