using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Setting
{
    /// <summary>
    /// How this build runs (from the settings file in StreamingAssets), where it keeps its files,
    /// and the player's game settings (kept in PlayerPrefs and sent to the game server).
    /// </summary>
    public static class ProjectSetting
    {
        /// <summary>The updater's file list, under the CDN address and under StorageFolder/MPQ/.</summary>
        public const string UPDATE_FILE_NAME = "version.txt";

        private const string GameSettingKey = "GameSetting";

        // Music (12) and sound (13) are on and the battle AI (14) is off until the player
        // changes them; every other setting starts on.
        private static readonly int[] DefaultGameSetting = { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0 };

        private static List<int> sGameSetting;

        public static string UPDATE_FILE_NAME_PATH = string.Empty;
        public static string UPDATE_RES_VERSION = string.Empty;

        public static bool IsInBattleRun;
        /// <summary>Set when the scene was started by an editor command, which sets the ids itself.</summary>
        public static bool CommandMode;
        public static bool network_flag;
        public static bool recharge_flag;
        public static bool check_flat;

        /// <summary>Starts straight in the battle scene, with no update, login or server.</summary>
        public static bool IsStartWithBattleRun
        {
            get { return Flag("startWithBattleRun"); }
        }

        /// <summary>A test build: the test-account panel replaces the platform kit's login.</summary>
        public static bool IsTestAndroid
        {
            get { return Flag("testBuild"); }
        }

        /// <summary>A LAN build uses the *_cs addresses.</summary>
        public static bool IsLan
        {
            get { return Flag("lan"); }
        }

        /// <summary>Where downloads and saved data go.</summary>
        public static string StorageFolder
        {
            get { return Application.persistentDataPath; }
        }

        /// <summary>The resource packs shipped with the build.</summary>
        public static string MPQLocalPath
        {
            get { return Application.streamingAssetsPath + "/MPQ/"; }
        }

        /// <summary>The UI resource folder under the packs ("mpq://ui/...").</summary>
        public static string GetUIResPath()
        {
            return "ui";
        }

        /// <summary>The Lua resource folder, ending in '/'.</summary>
        public static string GetLUAResPath()
        {
            return Application.dataPath + "/Resources/lua/";
        }

        /// <summary>Loads the saved game settings (once).</summary>
        public static void Init()
        {
            if (sGameSetting == null)
            {
                LoadGameSetting();
            }
        }

        public static int GetGameSetting(int index)
        {
            Init();
            return index >= 0 && index < sGameSetting.Count ? sGameSetting[index] : 0;
        }

        public static void SetGameSetting(int index, int value)
        {
            Init();
            if (index < 0)
            {
                return;
            }
            while (sGameSetting.Count <= index)
            {
                sGameSetting.Add(0);
            }
            sGameSetting[index] = value;
        }

        public static void SaveGameSetting()
        {
            Init();
            PlayerPrefs.SetString(GameSettingKey, string.Join(",", sGameSetting));
        }

        /// <summary>Sends the settings to the game server, which keeps them with the role.</summary>
        public static void SaveGameSettingToGameSever()
        {
            Init();
            TianyuNewNetClient.NetClient client = TianyuNetManage.Instance.NetClient;
            if (client == null || !client.GameSocket.IsConnected)
            {
                return;
            }
            client.GameSocket.notify("area.playerHandler.saveGameSetting",
                Pomelo.DotNetClient.PomeloClient.Message("setting", string.Join(",", sGameSetting)));
        }

        private static void LoadGameSetting()
        {
            sGameSetting = new List<int>(DefaultGameSetting);
            string saved = PlayerPrefs.GetString(GameSettingKey, string.Empty);
            string[] values = saved.Split(',');
            for (int i = 0; i < values.Length && saved.Length > 0; i++)
            {
                int value;
                if (int.TryParse(values[i], out value))
                {
                    SetGameSetting(i, value);
                }
            }
        }

        private static bool Flag(string key)
        {
            return StreamingGameConfig.Instance.GetConfigVaule(key) == "1";
        }
    }
}
