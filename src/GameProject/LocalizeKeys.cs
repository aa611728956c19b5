/*
 * Holds the lookup keys passed to LanguageLoader.GetText for dialogue messages. The fields are
 * static but not readonly, so they can be reassigned at runtime.
 */
namespace GameProject
{
    public static class LocalizeKeys
    {
        public static string RestoreDefaults = "ui_restore_settings";
        public static string DeleteSaveData = "ui_delete_savedata";
        public static string OverrideSaveData = "ui_override_savedata";
        public static string LoadSaveData = "ui_load_savedata";
        public static string ReturnToTitle = "ui_return_to_title";
        public static string ExitGame = "ui_exit_game";
    }
}
