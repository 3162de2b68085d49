/*
 * Holds process-wide static state shared by the forms and builds paths under the application's
 * startup folder.
 */
using System.IO;
using System.Windows.Forms;

namespace ChouJiang
{
    public static class GlobalVariables
    {
        /// <summary>
        /// Appended to form titles, so the leading space and brackets keep it apart from the title
        /// text.
        /// </summary>
        public static string SharedVariable_softwareVER = " [1.0.0]";
        public static int SharedVariable_whichDatabase = 0;
        public static bool SharedVariable_logCanWrite = false;
        public static string SharedVariable_settingsDatabase = "";

        // 云验证的结果，验证通过前为空
        public static string CALBEVIK_YUN_ACTIVATION = "";
        public static string CALBEVIK_YUN_USER = "";
        public static string CALBEVIK_YUN_PASSWORD = "";
        public static string CALBEVIK_YUN_SERVER = "";
        public static string CALBEVIK_YUN_DATABASE = "";

        public static string CALBEVIK_customer_shiYongShow = "";
        public static string CALBEVIK_customer_shiYongInfo = "";
        public static string CALBEVIK_customer_shengMingShow = "";
        public static string CALBEVIK_customer_shengMingInfo = "";
        public static string CALBEVIK_customer_otherShow = "";
        public static string CALBEVIK_customer_otherInfo = "";

        public static string getSettingPath()
        {
            // Resolves to settings\SETTINGS.JSON beside the executable; the INI file written by
            // the forms sits in the same settings folder.
            return Path.Combine(Application.StartupPath, "settings", "SETTINGS.JSON");
        }

        public static string getSoftwareName()
        {
            return "抽签系统";
        }

        public static string getLogPath(string name)
        {
            // For example, a name of "error" maps to logs\error.log under the startup folder.
            return Path.Combine(Application.StartupPath, "logs", name + ".log");
        }
    }
}
