/*
 * Runs a full-screen draw screen. The constructor resolves settings and a connection string,
 * rounds and a pool of candidates are read from SQL Server tables, and the pictureBox1 button
 * switches between rolling and stopping. While rolling, timer_YaoHao reshuffles the in-memory pool
 * on each tick, and rollResult copies the leading entries into up to five ListViews created at run
 * time. Stopping freezes that order, can mix in two sub-pools, and updatePeople writes the winners
 * back to the database. CurrentRound, the parallel round and people arrays, and listView1..5 are
 * shared state these handlers read and advance, so 准备就绪 must run before the first draw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using NPOI.SS.Formula.Functions;
using NPOI.HSSF.Record.Chart;

namespace ChouJiang
{
    public partial class mainForm : Form
    {

        CALBEVIK_COMMON_CLASS ZCC = new CALBEVIK_COMMON_CLASS();
        normemex_class tc = new normemex_class();

        /// <summary>
        /// Connection string used by every query and update in this form. The constructor sets it
        /// directly for database mode "1", and initi_db sets it for modes "2" and "3". In any other
        /// mode it stays empty.
        /// </summary>
        String DATASOURCE_STR = "";

        /// <summary>
        /// Two more connection strings. initi_db builds them from SETTINGS004.JSON and
        /// SETTINGS005.JSON with the same decrypt-then-decode steps as the main one.
        /// </summary>
        String DATASOURCE_STR004 = "";
        String DATASOURCE_STR005 = "";

        /// <summary>
        /// Starts out holding its own name, so the constructor can tell whether initi_db left it
        /// unchanged. initi_db overwrites it with the registration result text or with the sentinel
        /// "非常无法很". pictureBox1_Click checks it again on every click.
        /// </summary>
        String ACTIVATION_CODE = "ACTIVATION_CODE";

        /// <summary>
        /// When true, mainForm_Shown starts the helper executable under calbevik_SQL. It is set for
        /// database mode "1", for mode "2", and for mode "3" when the cloud switch is neither "1"
        /// nor "2".
        /// </summary>
        bool openSQL = false;

        normemex_class_calbevik tc_calbevik = new normemex_class_calbevik();

        /// <summary>
        /// Raw text values that my_settings_initi reads from settings.ini. The three uiSwitch_*
        /// strings count as switched on only when they are exactly "1".
        /// </summary>
        String uiTextBox_theme = "";
        String uiTextBox_bg_pic = "";
        String uiComboBox_playMusic = "";
        String uiComboBox_stopMusic = "";
        String uiComboBox_bg_music = "";
        string uiSwitch_bg_pic = "";
        string uiSwitch_bg_music = "";
        string uiSwitch_bg_music_PlayLooping = "";
        /// <summary>
        /// Players for the rolling, stopping and background sounds. Each one is rebuilt with a new
        /// file path when settings reload or the track changes. When playing throws, a fallback
        /// file under wavs\wavs is used instead.
        /// </summary>
        System.Media.SoundPlayer roll_music = new System.Media.SoundPlayer();
        System.Media.SoundPlayer stop_music = new System.Media.SoundPlayer();
        System.Media.SoundPlayer bg_music = new System.Media.SoundPlayer();
        /// <summary>
        /// True when the next M key press should start background music, and false when it should
        /// stop it.
        /// </summary>
        bool bg_music_one_time = true;


        /// <summary>
        /// Turns the font strings stored in settings.ini into Font objects for the two title
        /// labels.
        /// </summary>
        System.Drawing.FontConverter fc = new System.Drawing.FontConverter();
        /// <summary>
        /// Background image paths and background track names, collected once in the constructor.
        /// The key handlers step through them with PICS_INDEX and list_music_index, wrapping at
        /// both ends.
        /// </summary>
        List<string> listPICS = new List<string>();
        List<string> list_music = new List<string>();

        /// <summary>
        /// my_settings_initi overwrites both titles with the configured theme text. top_title is
        /// the text that 准备就绪 puts back on the top label.
        /// </summary>
        String top_title = "顶部标题";
        String center_title = "中心标题";

        String comboBox_themeFont = "";
        String comboBox_themeColor = "";

        String comboBox_titleFont = "";
        String comboBox_titleColor = "";

        String comboBox_textFont = "";
        String comboBox_textColor = "";


        /// <summary>
        /// Position in listPICS of the image last shown with PageUp or PageDown.
        /// </summary>
        private int PICS_INDEX = 0;
        private int list_music_index = 0;



        /// <summary>
        /// Gap in pixels that CenterListView leaves between neighbouring ListViews.
        /// </summary>
        int listViewSpacing = 10;
        /// <summary>
        /// Appended to the table names choujiang_people and choujiang_round in every SQL statement,
        /// so the queries here target tables such as choujiang_people100888.
        /// </summary>
        String CustomerID = "100888";
        string defaultfilePath = System.Windows.Forms.Application.StartupPath + "\\";

        /// <summary>
        /// Cryptographic generator behind randomInt, so every shuffle in this form draws from it
        /// rather than from System.Random.
        /// </summary>
        System.Security.Cryptography.RandomNumberGenerator random_generator = System.Security.Cryptography.RandomNumberGenerator.Create();

        #region 筛选轮次

        //筛选轮次
        String[] ChouJiangRoundKeyArr = new String[3000];
        /// <summary>
        /// These arrays, together with ChouJiangRoundKeyArr above, are parallel and indexed by
        /// round position as LoadRound loads them. They hold the name, the code, the total number
        /// of winners, the two sub-quotas (_a, _b) and the number of ListViews (No1). Index
        /// CurrentRound selects the round being drawn, and capacity is 3000 rounds.
        /// </summary>
        String[] ChouJiangRoundPlanNameArr = new String[3000];
        String[] ChouJiangRoundPlanCodeArr = new String[3000];
        int[] ChouJiangRoundPlanNumberArr = new int[3000];
        int[] ChouJiangRoundPlanNumberArr_a = new int[3000];
        int[] ChouJiangRoundPlanNumberArr_b = new int[3000];
        int[] ChouJiangRoundNo1Arr = new int[3000];

        #endregion

        #region 筛选人员

        /// <summary>
        /// The candidate pool as three parallel arrays, one per configured column (field01,
        /// field02, field03). Entry k of each array belongs to the same person, so every shuffle
        /// must swap all three at the same indices. MaxPeopleSize counts the valid leading entries,
        /// and capacity is 30000.
        /// </summary>
        String[] ChouJiangPeopleKeyArr = new String[30000];
        String[] ChouJiangPeopleLeftArr = new String[30000];
        String[] ChouJiangPeopleRightArr = new String[30000];

        /// <summary>
        /// Same three-column layout for rows whose choujiang_people_planDataSheet is '男'.
        /// MaxPeopleSize_nan counts them.
        /// </summary>
        String[] ChouJiangPeopleKeyArr_nan = new String[30000];
        String[] ChouJiangPeopleLeftArr_nan = new String[30000];
        String[] ChouJiangPeopleRightArr_nan = new String[30000];

        /// <summary>
        /// Same three-column layout for rows whose planDataSheet is '女'. MaxPeopleSize_nv counts
        /// them.
        /// </summary>
        String[] ChouJiangPeopleKeyArr_nv = new String[30000];
        String[] ChouJiangPeopleLeftArr_nv = new String[30000];
        String[] ChouJiangPeopleRightArr_nv = new String[30000];

        #endregion

        /// <summary>
        /// Column-name suffixes from settings.ini. They are appended to "choujiang_people" when
        /// reading rows and in the WHERE clause of updatePeople.
        /// </summary>
        String field01 = "";
        String field02 = "";
        String field03 = "";

        /// <summary>
        /// Column widths for every ListView, read from comboBox10..13. The four entries match the
        /// index column plus the three data columns that AddFifteenItemsToListView fills.
        /// </summary>
        int[] ListViewWidthArr = new int[4];

        /// <summary>
        /// comboBox_seconds is the minimum number of seconds a roll must run before a stop click is
        /// accepted. comboBox_addedWidth is extra pixels added to each ListView beyond the sum of
        /// its columns.
        /// </summary>
        String comboBox_seconds = "";
        String comboBox_addedWidth = "";
        /// <summary>
        /// Start time of the current roll. It is stored as "yyyy-MM-dd HH:mm:ss" text and parsed
        /// back in pictureBox1_Click, so the minimum-time check works to the second.
        /// </summary>
        String yao_hao_start_time = "";

        /// <summary>
        /// Scratch permutation used when stopping a split round. After it is refilled and its
        /// prefix is shuffled, it gives the slot in the main arrays where each sub-pool winner is
        /// placed.
        /// </summary>
        int[] my_index_arr = new int[3000];

        #region 动态创建listview

        /// <summary>
        /// InitiListViews creates these for each round and RemoveListViews disposes them. A null
        /// listView1 is the "not prepared" state that pictureBox1_Click and 准备就绪 test. Only as many
        /// of them exist as the round's column count asks for.
        /// </summary>
        private ListView listView1;
        private ListView listView2;
        private ListView listView3;
        private ListView listView4;
        private ListView listView5;

        #endregion

        #region 分轮信息

        //筛选轮次
        private int MaxRoundSize = 0;//筛选轮次,可中签的轮次最大值
        /// <summary>
        /// Number of rounds to draw. It is read from settings.ini and lowered by 准备就绪 to the number
        /// of rounds LoadRound actually found.
        /// </summary>
        private int NeedRound = 0; //所需抽奖的轮次

        /// <summary>
        /// Zero-based index of the round being drawn or about to be drawn. It advances by one after
        /// each stop and goes back to 0 when 准备就绪 re-initialises.
        /// </summary>
        private int CurrentRound = 0; //已经抽奖的轮次

        #endregion

        #region 分人信息

        //筛选人员
        private int MaxPeopleSize = 0;//筛选人员
        /// <summary>
        /// Sizes of the '男' and '女' sub-pools, filled by LoadPeople_by_ab. They are only used for
        /// rounds whose total equals the sum of their two quotas.
        /// </summary>
        private int MaxPeopleSize_nan = 0;//筛选人员
        private int MaxPeopleSize_nv = 0;//筛选人员


        #endregion

        /// <summary>
        /// Placeholder widths until my_settings_initi replaces them with comboBox10..13 from
        /// settings.ini.
        /// </summary>
        private int field00_width = 2000;
        private int field01_width = 2000;
        private int field02_width = 2000;
        private int field03_width = 2000;


        /// <summary>
        /// Reads the JSON settings first, because the log flag, the database mode and possibly the
        /// connection string all come from there. It then resolves activation and connection
        /// details, applies settings.ini, and positions the overlay controls, which must exist from
        /// InitializeComponent by then.
        /// </summary>
        public mainForm()
        {
            InitializeComponent();
            TopMost = false;
            // KeyPreview lets mainForm_KeyDown receive keys even when one of the ListViews added
            // at run time has focus.
            KeyPreview = true;

            this.Text = this.Text + GlobalVariables.SharedVariable_softwareVER;


            CALBEVIK_JSON_SETTINGS json_settings = new CALBEVIK_JSON_SETTINGS();
            CALBEVIK_JSON_SETTINGS json_settings_obj = json_settings.LOAD_SETTINGS_FROM_JSON(GlobalVariables.getSettingPath());


            // Any value other than "1", including a missing one, turns logging off.
            if (json_settings_obj.SETTINGS_CAN_WRITE_LOG == "1")
            {
                GlobalVariables.SharedVariable_logCanWrite = true;
            }
            else
            {
                GlobalVariables.SharedVariable_logCanWrite = false;
            }



            // Maps the mode text to 1, 2 or 3, and any other text to 0. Mode 0 skips the whole
            // connection and activation block below, so DATASOURCE_STR stays empty.
            if (json_settings_obj.SETTINGS_WHICH_DATABASE == "1")
            {
                GlobalVariables.SharedVariable_whichDatabase = 1;
            }
            else if (json_settings_obj.SETTINGS_WHICH_DATABASE == "2")
            {
                GlobalVariables.SharedVariable_whichDatabase = 2;
            }
            else if (json_settings_obj.SETTINGS_WHICH_DATABASE == "3")
            {
                GlobalVariables.SharedVariable_whichDatabase = 3;
            }

            else
            {
                GlobalVariables.SharedVariable_whichDatabase = 0;
            }



            // Mode "1" takes the connection string from the JSON settings as it is and never calls
            // initi_db. The activation check below therefore does not run in this mode.
            if (json_settings_obj.SETTINGS_WHICH_DATABASE == "1")
            {

                GlobalVariables.SharedVariable_settingsDatabase = json_settings_obj.SETTINGS_DATABASE;

                DATASOURCE_STR = json_settings_obj.SETTINGS_DATABASE;

                openSQL = true;
            }
            else if (json_settings_obj.SETTINGS_WHICH_DATABASE == "2" || json_settings_obj.SETTINGS_WHICH_DATABASE == "3")
            {
                if (json_settings_obj.SETTINGS_WHICH_DATABASE == "3")
                {

                    // In mode "3" the cloud switch decides what happens first. "1" queries the
                    // cloud and shows messages depending on which marker text the reply contains,
                    // "2" does nothing, and anything else only enables the helper executable. The
                    // reply is matched by substring, so a reply with neither marker is reported as
                    // a failed connection.
                    if (json_settings_obj.SETTINGS_CAN_CONN_YUN == "1")
                    {
                        String xuLieStr = CALBEVIK.CALBEVIK_YUN.YUN_YAN_ZHENG("1001", "123");

                        if (xuLieStr.Contains("是否正常"))
                        {
                            MessageBox.Show(xuLieStr, "温馨提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else if (xuLieStr.Contains("存在实体"))
                        {
                            if (GlobalVariables.CALBEVIK_customer_shiYongShow == "True")
                            {
                                MessageBox.Show(GlobalVariables.CALBEVIK_customer_shiYongInfo, "温馨提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }

                            if (GlobalVariables.CALBEVIK_customer_shengMingShow == "True")
                            {
                                MessageBox.Show(GlobalVariables.CALBEVIK_customer_shengMingInfo, "温馨提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }

                            if (GlobalVariables.CALBEVIK_customer_otherShow == "True")
                            {
                                MessageBox.Show(GlobalVariables.CALBEVIK_customer_otherInfo, "温馨提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                        else
                        {
                            MessageBox.Show("连接云失败，请联系软件开发人员！", "温馨提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }


                    }
                    else if (json_settings_obj.SETTINGS_CAN_CONN_YUN == "2")
                    {

                    }
                    else
                    {
                        //未设置是否连接云
                        openSQL = true;
                    }
                }
                else
                {
                    openSQL = true;

                }

                // Runs for modes "2" and "3" whatever the cloud branch did. It replaces
                // ACTIVATION_CODE and fills the connection strings.
                initi_db();

                // Either the sentinel from initi_db or the untouched initial value ends the
                // process with Environment.Exit, before the form is ever shown.
                if (ACTIVATION_CODE == "非常无法很" || ACTIVATION_CODE == "ACTIVATION_CODE")
                {
                    MessageBox.Show("软件系统异常，请联系软件开发人员！", "温馨提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Environment.Exit(0);
                }

            }

            // Settings come before initi_Location, because they set the title fonts and text.
            // Those change the sizes of the auto-sized labels that initi_Location centres.
            my_settings_initi();
            // Collected only here, so images or tracks added to these folders later are not seen
            // until the next start.
            listPICS = tc.get_filesList(System.Windows.Forms.Application.StartupPath + "\\images\\images\\", "*.jpg", "*.png", "*.jpeg");
            list_music = tc.get_filesList(System.Windows.Forms.Application.StartupPath + "\\wavs\\bg\\", "*.wav");

            initi_Location();
            // Reparents the overlays onto pictureBox_main. Because that box is docked at (0,0),
            // the locations set by initi_Location keep their meaning.
            initi_Transparent();

            // Clears the designer's placeholder page text until a round is prepared.
            label_YeMa.Text = "";

        }

        /// <summary>
        /// Derives a per-machine hash from the software name and the local registration code. It
        /// proceeds only when the matching folder under Program Files exists or a cloud activation
        /// value is present; otherwise it writes the sentinel. The activation text is
        /// AES-decrypted, hashed again, and turned into readable text by the registration check.
        /// Each connection-string part is then AES-decrypted and passed through
        /// GET_CALBEVIK_DATABASECONN_INFO before being joined into a "server=...; uid=...; pwd=...;
        /// database=..." string.
        /// </summary>
        private void initi_db()
        {
            String localRegCode = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GetLocalRegCode();

            CALBEVIK_MD5 calbevik_md5 = new CALBEVIK_MD5();

            String MD5_code_shuchu = calbevik_md5.ComputeMD5Hash((GlobalVariables.getSoftwareName() + localRegCode));

            if (ZCC.isDirExists("C:\\Program Files\\CALBEVIK" + MD5_code_shuchu) || !string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_ACTIVATION))
            {
                CALBEVIK_JSON_ACTIVATION_CODE json_activation_code = new CALBEVIK_JSON_ACTIVATION_CODE();

                CALBEVIK_JSON_ACTIVATION_CODE json_activation_code_obj = json_activation_code.LOAD_ACTIVATION_CODE_FROM_JSON("C:\\Program Files\\CALBEVIK" + MD5_code_shuchu + "\\SETTINGS001.JSON");

                // A non-blank cloud activation value takes priority over the one in
                // SETTINGS001.JSON, although that file is loaded in either case.
                if (string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_ACTIVATION))
                {
                    ACTIVATION_CODE = json_activation_code_obj.ACTIVATION_CODE_STR;
                }
                else
                {
                    ACTIVATION_CODE = GlobalVariables.CALBEVIK_YUN_ACTIVATION;
                }

                // The key is the whole hash string and the IV is its 16 characters starting at
                // index 16. Every CALBEVIK_AES built in this method follows the same pattern.
                CALBEVIK_AES calbevik_aes01 = new CALBEVIK_AES(MD5_code_shuchu, MD5_code_shuchu.Substring(16, 16));
                ACTIVATION_CODE = calbevik_aes01.AESDecrypt(ACTIVATION_CODE);

                // Hashed from the decrypted activation text before the next line overwrites it
                // with the registration result. Mode "3" and the 004 and 005 strings decrypt with
                // keys built from this hash, so swapping these two lines would change every one of
                // those keys.
                String MD5_code_ZHJIAMI = calbevik_md5.ComputeMD5Hash((ACTIVATION_CODE + localRegCode + GlobalVariables.getSoftwareName()));

                ACTIVATION_CODE = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_REGISTRATION_INFO(localRegCode, ACTIVATION_CODE);

                // Any of these three substrings in the result counts as failure. The early return
                // leaves every connection string empty, and the sentinel makes the constructor
                // exit.
                if (ACTIVATION_CODE.Contains("非常") || ACTIVATION_CODE.Contains("无法") || ACTIVATION_CODE.Contains("很"))
                {
                    ACTIVATION_CODE = "非常无法很";
                    return;
                }




                // The mode 1 branch is empty because the constructor never calls initi_db for that
                // mode. Mode 2 decrypts a single stored connection string with a key hashed from
                // the machine hash, the software name and the registration code, in that order.
                if (GlobalVariables.SharedVariable_whichDatabase == 1)
                {

                }
                else if (GlobalVariables.SharedVariable_whichDatabase == 2)
                {
                    CALBEVIK_JSON_DATABASE2 json_database2 = new CALBEVIK_JSON_DATABASE2();
                    String DATABASE = json_database2.LOAD_DATABASE2_FROM_JSON("C:\\Program Files\\CALBEVIK" + MD5_code_shuchu + "\\SETTINGS002.JSON").DATABASE;

                    String MD5_code_ZHJIAMI_02 = calbevik_md5.ComputeMD5Hash((MD5_code_shuchu + GlobalVariables.getSoftwareName() + localRegCode));

                    CALBEVIK_AES calbevik_aes02 = new CALBEVIK_AES(MD5_code_ZHJIAMI_02, MD5_code_ZHJIAMI_02.Substring(16, 16));
                    DATASOURCE_STR = calbevik_aes02.AESDecrypt(DATABASE);
                }
                else if (GlobalVariables.SharedVariable_whichDatabase == 3)
                {


                    // SETTINGS003.JSON is read when any of the four cloud values is blank. Only
                    // when all four are present are the cloud values used instead, and both paths
                    // decrypt and decode them the same way.
                    if (string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_USER) || string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_PASSWORD) || string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_SERVER) || string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_DATABASE))
                    {

                        CALBEVIK_JSON_DATABASE json_database = new CALBEVIK_JSON_DATABASE();

                        CALBEVIK_JSON_DATABASE json_database_obj = json_database.LOAD_DATABASE_FROM_JSON("C:\\Program Files\\CALBEVIK" + MD5_code_shuchu + "\\SETTINGS003.JSON");

                        String DATABASE_SERVER = json_database_obj.DATABASE_SERVER;
                        String DATABASE_USER = json_database_obj.DATABASE_USER;
                        String DATABASE_PWD = json_database_obj.DATABASE_PWD;
                        String DATABASE_DB = json_database_obj.DATABASE_DB;

                        CALBEVIK_AES calbevik_aes05 = new CALBEVIK_AES(MD5_code_ZHJIAMI, MD5_code_ZHJIAMI.Substring(16, 16));

                        DATABASE_SERVER = calbevik_aes05.AESDecrypt(DATABASE_SERVER);
                        DATABASE_USER = calbevik_aes05.AESDecrypt(DATABASE_USER);
                        DATABASE_PWD = calbevik_aes05.AESDecrypt(DATABASE_PWD);
                        DATABASE_DB = calbevik_aes05.AESDecrypt(DATABASE_DB);

                        DATABASE_SERVER = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_SERVER);
                        DATABASE_USER = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_USER);
                        DATABASE_PWD = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_PWD);
                        DATABASE_DB = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_DB);

                        DATASOURCE_STR = "server = " + DATABASE_SERVER + "; uid = " + DATABASE_USER + "; pwd =" + DATABASE_PWD + "; database = " + DATABASE_DB + ";";

                    }
                    else
                    {
                        String DATABASE_SERVER = GlobalVariables.CALBEVIK_YUN_SERVER;
                        String DATABASE_USER = GlobalVariables.CALBEVIK_YUN_USER;
                        String DATABASE_PWD = GlobalVariables.CALBEVIK_YUN_PASSWORD;
                        String DATABASE_DB = GlobalVariables.CALBEVIK_YUN_DATABASE;

                        CALBEVIK_AES calbevik_aes05 = new CALBEVIK_AES(MD5_code_ZHJIAMI, MD5_code_ZHJIAMI.Substring(16, 16));

                        DATABASE_SERVER = calbevik_aes05.AESDecrypt(DATABASE_SERVER);
                        DATABASE_USER = calbevik_aes05.AESDecrypt(DATABASE_USER);
                        DATABASE_PWD = calbevik_aes05.AESDecrypt(DATABASE_PWD);
                        DATABASE_DB = calbevik_aes05.AESDecrypt(DATABASE_DB);

                        DATABASE_SERVER = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_SERVER);
                        DATABASE_USER = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_USER);
                        DATABASE_PWD = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_PWD);
                        DATABASE_DB = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_DB);

                        DATASOURCE_STR = "server = " + DATABASE_SERVER + "; uid = " + DATABASE_USER + "; pwd =" + DATABASE_PWD + "; database = " + DATABASE_DB + ";";

                    }
                }



                // Built for every activated mode, whichever branch above ran. SETTINGS005.JSON
                // below goes through the same steps with its own AES instance.
                CALBEVIK_JSON_DATABASE json_database004 = new CALBEVIK_JSON_DATABASE();

                CALBEVIK_JSON_DATABASE json_database_obj004 = json_database004.LOAD_DATABASE_FROM_JSON("C:\\Program Files\\CALBEVIK" + MD5_code_shuchu + "\\SETTINGS004.JSON");

                String DATABASE_SERVER004 = json_database_obj004.DATABASE_SERVER;
                String DATABASE_USER004 = json_database_obj004.DATABASE_USER;
                String DATABASE_PWD004 = json_database_obj004.DATABASE_PWD;
                String DATABASE_DB004 = json_database_obj004.DATABASE_DB;

                CALBEVIK_AES calbevik_aes004 = new CALBEVIK_AES(MD5_code_ZHJIAMI, MD5_code_ZHJIAMI.Substring(16, 16));

                DATABASE_SERVER004 = calbevik_aes004.AESDecrypt(DATABASE_SERVER004);
                DATABASE_USER004 = calbevik_aes004.AESDecrypt(DATABASE_USER004);
                DATABASE_PWD004 = calbevik_aes004.AESDecrypt(DATABASE_PWD004);
                DATABASE_DB004 = calbevik_aes004.AESDecrypt(DATABASE_DB004);

                DATABASE_SERVER004 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_SERVER004);
                DATABASE_USER004 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_USER004);
                DATABASE_PWD004 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_PWD004);
                DATABASE_DB004 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_DB004);

                DATASOURCE_STR004 = "server = " + DATABASE_SERVER004 + "; uid = " + DATABASE_USER004 + "; pwd =" + DATABASE_PWD004 + "; database = " + DATABASE_DB004 + ";";


                CALBEVIK_JSON_DATABASE json_database005 = new CALBEVIK_JSON_DATABASE();

                CALBEVIK_JSON_DATABASE json_database_obj005 = json_database005.LOAD_DATABASE_FROM_JSON("C:\\Program Files\\CALBEVIK" + MD5_code_shuchu + "\\SETTINGS005.JSON");

                String DATABASE_SERVER005 = json_database_obj005.DATABASE_SERVER;
                String DATABASE_USER005 = json_database_obj005.DATABASE_USER;
                String DATABASE_PWD005 = json_database_obj005.DATABASE_PWD;
                String DATABASE_DB005 = json_database_obj005.DATABASE_DB;

                CALBEVIK_AES calbevik_aes005 = new CALBEVIK_AES(MD5_code_ZHJIAMI, MD5_code_ZHJIAMI.Substring(16, 16));

                DATABASE_SERVER005 = calbevik_aes005.AESDecrypt(DATABASE_SERVER005);
                DATABASE_USER005 = calbevik_aes005.AESDecrypt(DATABASE_USER005);
                DATABASE_PWD005 = calbevik_aes005.AESDecrypt(DATABASE_PWD005);
                DATABASE_DB005 = calbevik_aes005.AESDecrypt(DATABASE_DB005);

                DATABASE_SERVER005 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_SERVER005);
                DATABASE_USER005 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_USER005);
                DATABASE_PWD005 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_PWD005);
                DATABASE_DB005 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, DATABASE_DB005);

                DATASOURCE_STR005 = "server = " + DATABASE_SERVER005 + "; uid = " + DATABASE_USER005 + "; pwd =" + DATABASE_PWD005 + "; database = " + DATABASE_DB005 + ";";

            }
            else
            {
                // Neither the license folder nor a cloud activation value was found. The sentinel
                // makes the constructor show its message and exit.
                ACTIVATION_CODE = "非常无法很";
            }
        }

        /// <summary>
        /// InitiListViews attaches this handler to Resize, so ListViews are re-centred only once a
        /// round has created them.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            CenterListView();
        }

        /// <summary>
        /// Reads three 3-digit numbers at fixed character positions 4, 8 and 12; for
        /// "RGB(255,128,000)" that gives 255, 128 and 0. A shorter string, non-digits or a value
        /// above 255 makes Substring, Parse or FromArgb throw. The label then falls back to yellow
        /// (255, 255, 0).
        /// </summary>
        private void set_my_color(Label l, String s)
        {
            try
            {
                l.ForeColor = Color.FromArgb(Int32.Parse(s.Substring(4, 3)), Int32.Parse(s.Substring(8, 3)), Int32.Parse(s.Substring(12, 3)));
            }
            catch
            {
                l.ForeColor = Color.FromArgb(255, 255, 0);
            }
        }

        /// <summary>
        /// Re-reads every CHOUJIANG key from settings\settings.ini and applies it. It is called at
        /// startup, on the U key and after the settings and round dialogs, so it must cope with
        /// repeated calls. The widths, interval and NeedRound go through Convert.ToInt32 and the
        /// fonts through FontConverter, all outside any try. A value that cannot be parsed
        /// therefore throws out to the caller.
        /// </summary>
        private void my_settings_initi()
        {


            //名称
            uiTextBox_theme = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "textBox_theme", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            center_title = uiTextBox_theme;
            top_title = uiTextBox_theme;
            //背景图片
            uiTextBox_bg_pic = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "textBox_bg_pic", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");

            //开始音乐
            uiComboBox_playMusic = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_playMusic", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            //结束音乐
            uiComboBox_stopMusic = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_stopMusic", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");

            //背景音乐
            uiComboBox_bg_music = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_bgMusic", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");

            //背景音乐
            uiSwitch_bg_music = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "bg_music", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            uiSwitch_bg_music_PlayLooping = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "bg_music_PlayLooping", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            //背景图片
            uiSwitch_bg_pic = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "bg_pic", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            //开始音乐
            roll_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\start\\" + uiComboBox_playMusic);
            //结束音乐
            stop_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\stop\\" + uiComboBox_stopMusic);
            //背景图片
            tc.set_PictureBox_pic(pictureBox_main, uiTextBox_bg_pic);


            //主题颜色
            comboBox_themeColor = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_themeColor", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            //主题字体
            comboBox_themeFont = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_themeFont", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");

            //标题颜色
            comboBox_titleColor = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_titleColor", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            //标题字体
            comboBox_titleFont = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_titleFont", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");

            //文本颜色
            comboBox_textColor = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_textColor", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            //文本字体
            comboBox_textFont = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_textFont", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");


            // Both title labels are AutoSize, so the new font changes the sizes that the centring
            // arithmetic below uses.
            label_titleTopMiddle.Font = (Font)fc.ConvertFromString(comboBox_titleFont);
            set_my_color(label_titleTopMiddle, comboBox_titleColor);

            label_titleCenterMiddle.Font = (Font)fc.ConvertFromString(comboBox_themeFont);
            set_my_color(label_titleCenterMiddle, comboBox_themeColor);




            field01 = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox01", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            field02 = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox02", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            field03 = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox03", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");


            String a = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox10", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            String b = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox11", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            String c = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox12", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            String d = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox13", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            // These four integers become ListViewWidthArr. ListViews created from now on use the
            // new widths, and existing ones keep theirs.
            field00_width = Convert.ToInt32(a);
            field01_width = Convert.ToInt32(b);
            field02_width = Convert.ToInt32(c);
            field03_width = Convert.ToInt32(d);
            //声明一个数组表示宽度
            ListViewWidthArr[0] = field00_width;
            ListViewWidthArr[1] = field01_width;
            ListViewWidthArr[2] = field02_width;
            ListViewWidthArr[3] = field03_width;




            comboBox_seconds = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_seconds", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            comboBox_addedWidth = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_addedWidth", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");


            String yao_hao_time = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "comboBox_yaoHaoInterval", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            // Tick interval in milliseconds for the rolling timer. It replaces the designer's 10,
            // so settings.ini controls how often the pool is reshuffled while rolling.
            timer_YaoHao.Interval = Convert.ToInt32(yao_hao_time);


            String need_round = tc.read_ini_by_sectionKeyFilePath("CHOUJIANG", "NeedRound", 1000, System.Windows.Forms.Application.StartupPath + "\\settings\\settings.ini");
            // Re-read on every call, which undoes any lowering by 准备就绪 until the next 准备就绪 lowers
            // it again.
            NeedRound = Convert.ToInt32(need_round);


            // An empty centre label means the drawing layout is already active, so only the top
            // title is refreshed. On the first call from the constructor, the centre label still
            // holds its designer text and the else branch centres it. With a 1276×694 client and a
            // 438×128 label, that is x = (1276-438)/2 = 419 and y = (694-128)/2 = 283.
            if (label_titleCenterMiddle.Text.Trim() == "")
            {
                label_titleCenterMiddle.Text = "";
                label_titleTopMiddle.Text = top_title;

                int x_label_titleTopMiddle = 0;
                int y_label_titleTopMiddle = 0;
                x_label_titleTopMiddle = (this.ClientSize.Width - label_titleTopMiddle.Width) / 2;
                y_label_titleTopMiddle = this.ClientSize.Height / 6 - label_titleTopMiddle.Height;
                label_titleTopMiddle.Location = new Point(x_label_titleTopMiddle, y_label_titleTopMiddle);


            }
            else
            {
                label_titleTopMiddle.Text = "";
                label_titleCenterMiddle.Text = center_title;

                int x_label_titleCenterMiddle = 0;
                int y_label_titleCenterMiddle = 0;
                x_label_titleCenterMiddle = (this.ClientSize.Width - label_titleCenterMiddle.Width) / 2;
                y_label_titleCenterMiddle = (this.ClientSize.Height - label_titleCenterMiddle.Height) / 2;
                label_titleCenterMiddle.Location = new Point(x_label_titleCenterMiddle, y_label_titleCenterMiddle);

            }






        }

        /// <summary>
        /// WinForms paints a transparent background from the parent control. Each overlay is
        /// reparented onto pictureBox_main so it shows the picture rather than the form.
        /// </summary>
        private void initi_Transparent()
        {
            label_titleTopMiddle.Parent = pictureBox_main;
            label_titleTopMiddle.BackColor = Color.Transparent;

            label_titleCenterMiddle.Parent = pictureBox_main;
            label_titleCenterMiddle.BackColor = Color.Transparent;

            pictureBox1.Parent = pictureBox_main;
            pictureBox1.BackColor = Color.Transparent;

            label_YeMa.Parent = pictureBox_main;
            label_YeMa.BackColor = Color.Transparent;

        }


        /// <summary>
        /// Positions every overlay from the current client size: the top title at one sixth of the
        /// height, the centre title in the middle, the button 50 px above the bottom, and the page
        /// label beside it. With a 1276×694 client and a 128 px tall title, y = 694/6 - 128 = 115 -
        /// 128 = -13, so a large font can push the top title past the edge. Called on SizeChanged
        /// and every 500 ms by timer_setLocation.
        /// </summary>
        private void initi_Location()
        {
            int x = 0;
            int y = 0;

            x = (this.ClientSize.Width - label_titleTopMiddle.Width) / 2;
            y = this.ClientSize.Height / 6 - label_titleTopMiddle.Height;//垂直显示在屏幕的 1/6 位置
            label_titleTopMiddle.Location = new Point(x, y);


            x = (this.ClientSize.Width - label_titleCenterMiddle.Width) / 2;
            y = (this.ClientSize.Height - label_titleCenterMiddle.Height) / 2;
            label_titleCenterMiddle.Location = new Point(x, y);

            x = (this.ClientSize.Width - pictureBox1.Width) / 2;
            y = (this.ClientSize.Height - pictureBox1.Height) - 50;
            pictureBox1.Location = new Point(x, y);

            // Uses pictureBox1's width but label_YeMa's own height, so the label's bottom edge
            // lines up with the button's. With a 250 px button the label sits at x = 513 + 250 +
            // 20 = 783.
            x = (this.ClientSize.Width - pictureBox1.Width) / 2 + pictureBox1.Width + 20;
            y = (this.ClientSize.Height - label_YeMa.Height) - 50;
            label_YeMa.Location = new Point(x, y);

        }

        private void mainForm_SizeChanged(object sender, EventArgs e)
        {
            initi_Location();
        }


        /// <summary>
        /// Backward Fisher–Yates shuffle. For i from the count down to 1 it swaps slot i-1 with a
        /// random slot in [0, i). For a count of 3 it makes three swaps, the last one swapping slot
        /// 0 with itself. Slots at or beyond the count are never touched, and a count of 0 does
        /// nothing.
        /// </summary>
        private void set_arrINT_random(int[] arr_int, int arr_count_int)
        {
            int i = arr_count_int;
            for (int e = 0; e < arr_count_int; e++)
            {
                //随机抽取
                int j = randomInt(0, i);
                int temp_int = arr_int[i - 1];
                arr_int[i - 1] = arr_int[j];
                arr_int[j] = temp_int;
                i--;
            }
        }

        /// <summary>
        /// Returns a value in [min_value, max_value), excluding the upper bound, by taking four
        /// random bytes as an unsigned integer modulo the range. randomInt(0, 1) is always 0, and
        /// randomInt(5, 5) returns 5 without drawing anything.
        /// </summary>
        private int randomInt(int min_value, int max_value)
        {
            if (max_value <= min_value)
            {
                return min_value;
            }
            byte[] random_bytes = new byte[4];
            random_generator.GetBytes(random_bytes);
            uint range = (uint)(max_value - min_value);
            int t = min_value + (int)(BitConverter.ToUInt32(random_bytes, 0) % range);
            return t;
        }

        /// <summary>
        /// Builds a new leading block of m + n entries in three parallel arrays. The first m are
        /// copied and shuffled, the last n of the whole array are copied behind them and shuffled
        /// among themselves, and the result overwrites indices 0 to m+n-1. Each swap uses the same
        /// indices in all three arrays, so rows stay aligned. If any array is shorter than m + n,
        /// it shows a message and changes nothing.
        /// </summary>
        private void set_ABCstrArr_random_by_ab(String[] arrA, String[] arrB, String[] arrC, int m, int n)
        {
            //拽拔式的随机化算法  ABCD   20230210
            //检查数组长度是否足够
            if (arrA.Length < (m + n) || arrB.Length < (m + n) || arrC.Length < (m + n))
            {
                MessageBox.Show("数组长度不足以包含指定的m和n个元素。");
                return;
            }

            // 复制数组以进行操作
            string[] tempArrayA = new string[m + n];
            string[] tempArrayB = new string[m + n];
            string[] tempArrayC = new string[m + n];
            Array.Copy(arrA, 0, tempArrayA, 0, m);
            Array.Copy(arrB, 0, tempArrayB, 0, m);
            Array.Copy(arrC, 0, tempArrayC, 0, m);

            // 对前m个元素进行乱序
            for (int i = 0; i < m; i++)
            {
                int randomIndex = randomInt(0, m - 1);
                Swap(tempArrayA, i, randomIndex);
                Swap(tempArrayB, i, randomIndex);
                Swap(tempArrayC, i, randomIndex);
            }

            // 复制数组以进行操作
            Array.Copy(arrA, (arrA.Length - (n)), tempArrayA, m, n);
            // The source offset is counted from the end of the full array, not from index m. With
            // 30000-slot arrays and n = 5, the copied rows are indices 29995 to 29999.
            Array.Copy(arrB, (arrB.Length - (n)), tempArrayB, m, n);
            Array.Copy(arrC, (arrC.Length - (n)), tempArrayC, m, n);

            // 对后n个元素进行乱序
            for (int i = m; i < m + n; i++)
            {
                int randomIndex = randomInt(m, m + n - 1);
                Swap(tempArrayA, i, randomIndex);
                Swap(tempArrayB, i, randomIndex);
                Swap(tempArrayC, i, randomIndex);
            }



            // 将打乱顺序后的数组复制回原始数组。
            Array.Copy(tempArrayA, arrA, m + n);
            Array.Copy(tempArrayB, arrB, m + n);
            Array.Copy(tempArrayC, arrC, m + n);




        }

        private void Swap(string[] array, int i, int j)
        {
            string temp = array[i];
            array[i] = array[j];
            array[j] = temp;
        }

        /// <summary>
        /// The menu opens only on a right click while no roll is running, so the dialogs cannot be
        /// reached mid-draw. Click coordinates in pictureBox_main equal form coordinates because
        /// the box is docked at (0,0).
        /// </summary>
        private void pictureBox_main_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && timer_YaoHao.Enabled == false)
            {
                contextMenuStrip_main.Show(this, e.X, e.Y);
            }
        }

        /// <summary>
        /// Asks before closing. On Yes it shows the taskbar again in case the A key hid it, then
        /// plays a 1000 ms closing animation. On No it cancels, which also stops the exit that Esc
        /// starts through Application.Exit.
        /// </summary>
        private void mainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (MessageBox.Show("您确定要退出系统吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SetWindowPos(FindWindow("Shell_traywnd", null), 0, 0, 0, 0, 0, SWP_SHOWWINDOW);
                e.Cancel = false;
                Win32.AnimateWindow(this.Handle, 1000, 0x40000 | 0x10000 | 0x10);
            }
            else
            {
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Hashes several paths and settings values, AES-encrypts each hash joined with the local
        /// registration code, and saves the results to settings\JiaMi.JSON. The JSON property names
        /// do not describe their contents; DatabasePwd, for example, receives the database-mode
        /// hash, so follow these assignments rather than the names. It also writes the registration
        /// code to settings\RegCode.ini under a key built from the current time, then plays the
        /// opening animation.
        /// </summary>
        private void mainForm_Load(object sender, EventArgs e)
        {

            String localRegCode = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GetLocalRegCode();

            CALBEVIK_MD5 calbevik_md5 = new CALBEVIK_MD5();

            CALBEVIK_JSON_HXST json_hxst = new CALBEVIK_JSON_HXST();
            String MD5_code_server = calbevik_md5.ComputeMD5Hash(GlobalVariables.getLogPath("Server"));
            String MD5_code_jiaMi = calbevik_md5.ComputeMD5Hash(GlobalVariables.getLogPath("JiaMi"));
            String MD5_code_mingCheng = calbevik_md5.ComputeMD5Hash(GlobalVariables.getSoftwareName());
            String MD5_code_path = calbevik_md5.ComputeMD5Hash(GlobalVariables.getSettingPath());

            // whichDatabase and logCanWrite were set in the constructor, which runs before Load,
            // so these hashes reflect the JSON settings just read.
            String MD5_code_whichDatabase = calbevik_md5.ComputeMD5Hash(GlobalVariables.SharedVariable_whichDatabase.ToString());

            String MD5_code_canWriteOrNot = calbevik_md5.ComputeMD5Hash(GlobalVariables.SharedVariable_logCanWrite.ToString());
            String MD5_code_regCode = calbevik_md5.ComputeMD5Hash(GlobalVariables.SharedVariable_settingsDatabase);

            String MD5_code_MiMa = calbevik_md5.ComputeMD5Hash(GlobalVariables.getLogPath("MiMa"));
            String MD5_code_Password = calbevik_md5.ComputeMD5Hash(GlobalVariables.getLogPath("Password"));
            String MD5_code_ZhuCe = calbevik_md5.ComputeMD5Hash(GlobalVariables.getLogPath("ZhuCe"));


            // Key and IV come from the hash of the "JiaMi" log path, with the IV taken from its
            // characters at index 16 onward.
            CALBEVIK_AES calbevik_aes = new CALBEVIK_AES(MD5_code_jiaMi, MD5_code_jiaMi.Substring(16, 16));

            json_hxst.MachineCode = calbevik_aes.AESEncrypt((MD5_code_jiaMi + localRegCode));
            json_hxst.MachineName = calbevik_aes.AESEncrypt((MD5_code_mingCheng + localRegCode));
            json_hxst.RegistrationCode = calbevik_aes.AESEncrypt(MD5_code_regCode + localRegCode);
            json_hxst.ActivationCode = calbevik_aes.AESEncrypt((MD5_code_MiMa + localRegCode));
            json_hxst.DatabaseServer = calbevik_aes.AESEncrypt((MD5_code_path + localRegCode));
            json_hxst.DatabasePwd = calbevik_aes.AESEncrypt((MD5_code_whichDatabase + localRegCode));
            json_hxst.DatabaseUser = calbevik_aes.AESEncrypt((MD5_code_Password + localRegCode));
            json_hxst.DatabaseName = calbevik_aes.AESEncrypt((MD5_code_ZhuCe + localRegCode));
            json_hxst.Username = calbevik_aes.AESEncrypt((MD5_code_canWriteOrNot + localRegCode));
            json_hxst.Password = calbevik_aes.AESEncrypt((MD5_code_server + localRegCode));
            json_hxst.SAVE_HXST_TO_JSON(json_hxst, System.Windows.Forms.Application.StartupPath + "\\settings\\JiaMi.JSON");

            // A new entry is written on every start, keyed by the current time, so the file keeps
            // one line per launch.
            tc.write_ini_by_sectionKeyValueFilePath("RegCode", tc.get_dateTime_nowStr(), localRegCode, System.Windows.Forms.Application.StartupPath + "\\settings\\RegCode.ini");


            Win32.AnimateWindow(this.Handle, 1000, 0x40000);

        }

        private void 退出系统ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Single-key commands. A goes borderless and maximised and hides the taskbar; S and D
        /// restore the taskbar with a sizable maximised or normal window; F minimises. U reloads
        /// settings, P restores the configured background, PageUp/PageDown cycle images, M toggles
        /// background music, and Up/Down change track. The music keys are ignored while
        /// timer_YaoHao runs. Every key, handled or not, is marked as handled at the end.
        /// </summary>
        private void mainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // 检查是否按下了键盘上的Esc键
            if (e.KeyCode == Keys.Escape)
            {
                // 关闭主窗体
                Application.Exit();
            }
            else if (e.KeyCode == Keys.A)
            {
                // Hides the taskbar window, which stays hidden until S, D, F or a confirmed close
                // shows it again.
                SetWindowPos(FindWindow("Shell_traywnd", null), 0, 0, 0, 0, 0, SWP_HIDEWINDOW);
                FormBorderStyle = FormBorderStyle.None;
                WindowState = FormWindowState.Maximized;
            }
            else if (e.KeyCode == Keys.S)
            {
                SetWindowPos(FindWindow("Shell_traywnd", null), 0, 0, 0, 0, 0, SWP_SHOWWINDOW);
                FormBorderStyle = FormBorderStyle.Sizable;
                WindowState = FormWindowState.Maximized;
            }
            else if (e.KeyCode == Keys.D)
            {
                SetWindowPos(FindWindow("Shell_traywnd", null), 0, 0, 0, 0, 0, SWP_SHOWWINDOW);
                FormBorderStyle = FormBorderStyle.Sizable;
                WindowState = FormWindowState.Normal;
            }
            else if (e.KeyCode == Keys.F)
            {
                SetWindowPos(FindWindow("Shell_traywnd", null), 0, 0, 0, 0, 0, SWP_SHOWWINDOW);
                FormBorderStyle = FormBorderStyle.Sizable;
                WindowState = FormWindowState.Minimized;
            }
            else if (e.KeyCode == Keys.U)
            {
                // Re-applies settings.ini without touching the rounds, the pool or the current
                // ListViews.
                this.my_settings_initi();
            }
            else if (e.KeyCode == Keys.P)
            {
                if (this.uiSwitch_bg_pic == "1")
                {
                    tc.set_PictureBox_pic(pictureBox_main, uiTextBox_bg_pic);
                }
            }
            else if (e.KeyCode == Keys.PageUp)
            {
                if (this.uiSwitch_bg_pic == "1")
                {
                    // The index is moved and wrapped before the empty check. With three images,
                    // index 0 wraps to 2; with none, it ends at -1 and the handler returns.
                    PICS_INDEX--;
                    if (PICS_INDEX < 0)
                    {
                        PICS_INDEX = listPICS.Count - 1;
                    }
                    if (listPICS.Count == 0)
                    {
                        return;
                    }
                    tc.set_PictureBox_pic(pictureBox_main, listPICS[PICS_INDEX]);
                }
            }
            else if (e.KeyCode == Keys.PageDown)
            {
                if (this.uiSwitch_bg_pic == "1")
                {
                    PICS_INDEX++;
                    if (PICS_INDEX >= listPICS.Count)
                    {
                        PICS_INDEX = 0;
                    }
                    if (listPICS.Count == 0)
                    {
                        return;
                    }
                    tc.set_PictureBox_pic(pictureBox_main, listPICS[PICS_INDEX]);
                }
            }
            else if (e.KeyCode == Keys.M)
            {
                if (this.uiSwitch_bg_music == "1" && timer_YaoHao.Enabled == false)
                {
                    bg_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\bg\\" + uiComboBox_bg_music);
                    if (bg_music_one_time)
                    {
                        try
                        {
                            if (this.uiSwitch_bg_music_PlayLooping == "1")
                            {
                                bg_music.PlayLooping();
                            }
                            else
                            {
                                bg_music.Play();
                            }
                            bg_music_one_time = false;
                        }
                        catch
                        {
                            // Play throws when the configured file cannot be loaded, and
                            // default_bg.wav under wavs\wavs is played instead. The flag still
                            // flips, so the next M stops the fallback.
                            bg_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\wavs\\default_bg.wav");
                            if (this.uiSwitch_bg_music_PlayLooping == "1")
                            {
                                bg_music.PlayLooping();
                            }
                            else
                            {
                                bg_music.Play();
                            }
                            bg_music_one_time = false;
                        }
                    }
                    else
                    {
                        bg_music.Stop();
                        bg_music_one_time = true;
                    }
                }
            }
            else if (e.KeyCode == Keys.Up)
            {
                if (this.uiSwitch_bg_music == "1" && timer_YaoHao.Enabled == false)
                {
                    list_music_index--;
                    if (list_music_index < 0)
                    {
                        list_music_index = list_music.Count - 1;
                    }
                    if (list_music.Count == 0)
                    {
                        return;
                    }
                    // Each list entry is appended to the wavs\bg folder path, so the list must
                    // hold bare file names for this path to resolve.
                    bg_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\bg\\" + list_music[list_music_index]);
                    try
                    {
                        if (this.uiSwitch_bg_music_PlayLooping == "1")
                        {
                            bg_music.PlayLooping();
                        }
                        else
                        {
                            bg_music.Play();
                        }
                    }
                    catch
                    {
                        bg_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\wavs\\default_bg.wav");
                        if (this.uiSwitch_bg_music_PlayLooping == "1")
                        {
                            bg_music.PlayLooping();
                        }
                        else
                        {
                            bg_music.Play();
                        }
                    }
                }
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (this.uiSwitch_bg_music == "1" && timer_YaoHao.Enabled == false)
                {
                    // Same wrap-then-check order as the image keys: with four tracks, index 3
                    // wraps to 0.
                    list_music_index++;
                    if (list_music_index >= list_music.Count)
                    {
                        list_music_index = 0;
                    }
                    if (list_music.Count == 0)
                    {
                        return;
                    }
                    bg_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\bg\\" + list_music[list_music_index]);
                    try
                    {
                        if (this.uiSwitch_bg_music_PlayLooping == "1")
                        {
                            bg_music.PlayLooping();
                        }
                        else
                        {
                            bg_music.Play();
                        }
                    }
                    catch
                    {
                        bg_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\wavs\\default_bg.wav");
                        if (this.uiSwitch_bg_music_PlayLooping == "1")
                        {
                            bg_music.PlayLooping();
                        }
                        else
                        {
                            bg_music.Play();
                        }
                    }

                }
            }
            // 标记事件已经被处理，防止其他处理程序再次处理
            e.Handled = true;
        }

        /// <summary>
        /// Two-array version of the backward Fisher–Yates shuffle. One random j per step is applied
        /// to both arrays, so paired entries stay together.
        /// </summary>
        private void set_ABstrArr_random(string[] arr_strA, string[] arr_strB, int arr_count_int)
        {
            int i = arr_count_int;
            for (int e = 0; e < arr_count_int; e++)
            {
                //随机抽取
                int j = randomInt(0, i);
                //交换
                string temp_strA = arr_strA[i - 1];
                arr_strA[i - 1] = arr_strA[j];
                arr_strA[j] = temp_strA;

                string temp_strB = arr_strB[i - 1];
                arr_strB[i - 1] = arr_strB[j];
                arr_strB[j] = temp_strB;
                i--;
            }
        }
        /// <summary>
        /// Shuffles the first arr_count_int entries of three parallel arrays in one backward
        /// Fisher–Yates pass, swapping all three at the same indices. LoadPeople calls it once
        /// after loading, and timer_YaoHao_Tick calls it on every tick, each time starting from the
        /// previous order.
        /// </summary>
        private void set_ABCstrArr_random(string[] arr_strA, string[] arr_strB, string[] arr_strC, int arr_count_int)
        {
            int i = arr_count_int;
            for (int e = 0; e < arr_count_int; e++)
            {
                //随机抽取
                int j = randomInt(0, i);
                //交换
                string temp_strA = arr_strA[i - 1];
                arr_strA[i - 1] = arr_strA[j];
                arr_strA[j] = temp_strA;

                string temp_strB = arr_strB[i - 1];
                arr_strB[i - 1] = arr_strB[j];
                arr_strB[j] = temp_strB;

                string temp_strC = arr_strC[i - 1];
                arr_strC[i - 1] = arr_strC[j];
                arr_strC[j] = temp_strC;
                i--;
            }
        }

        /// <summary>
        /// Shows the usage steps in a modal ShowInfoForm.
        /// </summary>
        private void 关于软件IToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ShowInfoForm f = new ShowInfoForm();
            f.messageBoxInfo = "首先导入数据，然后设置摇号主题和中奖数量，最后准备就绪，就可以摇号了。";
            f.ShowDialog();
        }

        private void toolStripMenuItemGAME2048_Click(object sender, EventArgs e)
        {
            game2048 g = new game2048();
            g.ShowDialog();
        }

        /// <summary>
        /// Wired to the 示例软件 menu entry, but clicking it does nothing.
        /// </summary>
        private void 帮助信息F1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        // 更新人员信息到数据库
        private int updatePeople(String temp_theme, int temp_need)
        {
            // Marks the first temp_need entries of the people arrays as winners of round
            // temp_theme, with one UPDATE per person and 500 per transaction. The WHERE clause
            // matches the three configured columns and requires markPlanState '谢谢参与', so a row
            // already marked is not updated again and the total comes out short. For temp_need
            // 1200 it sends batches of 500, 500 and 200 statements.
            int batchSize = 500; // 每次处理500条数据  
            int affectedRows = 0;

            for (int i = 0; i < temp_need; i += batchSize)
            {
                string sqlBatch = "";
                for (int j = i; j < Math.Min(i + batchSize, temp_need); j++)
                {

                    // Incremented before use, so with a seed of 1140509 the first winner gets no2
                    // 1140510, the next 1140511, and so on across batches.
                    zhongQianNO++;

                    sqlBatch += $@"
                    UPDATE choujiang_people{CustomerID} 
                    SET choujiang_people_markPlanState = '{temp_theme.Replace("'", "''")}', choujiang_people_no2='{zhongQianNO}',
                    choujiang_people_selectedTime = GETDATE()
                    WHERE choujiang_people_markPlanState='谢谢参与' 
                    AND choujiang_people{field01} = '{ChouJiangPeopleKeyArr[j].Replace("'", "''")}'
                    AND choujiang_people{field02} = '{ChouJiangPeopleLeftArr[j].Replace("'", "''")}'
                    AND choujiang_people{field03} = '{ChouJiangPeopleRightArr[j].Replace("'", "''")}'";
                    // Semicolons go only between statements; the wrapper below follows the last
                    // statement with COMMIT TRANSACTION.
                    if (j < Math.Min(i + batchSize, temp_need) - 1)
                    {
                        sqlBatch += ";";
                    }
                }
                string sql = $@"BEGIN TRANSACTION; {sqlBatch} COMMIT TRANSACTION;";
                // The results of all batches are summed. pictureBox1_Click compares the total with
                // the number of winners to decide whether saving succeeded.
                affectedRows += tc.ExecuteDML(DATASOURCE_STR, sql);
            }
            return affectedRows;
        }

        /// <summary>
        /// Running winner number. pictureBox1_Click seeds it from the clock just before
        /// updatePeople, which increments it once per winner.
        /// </summary>
        private int zhongQianNO = 0;

        /// <summary>
        /// The start/stop button. While timer_YaoHao runs, a click after the minimum time stops the
        /// roll, fixes the winners, saves them and advances CurrentRound. While stopped, a click
        /// prepares the next round's ListViews and pool and starts the roll. First, the
        /// registration text is checked: failure markers show the text and exit, and text
        /// containing "剩余" is only shown.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            if (ACTIVATION_CODE.Contains("非常") || ACTIVATION_CODE.Contains("无法") || ACTIVATION_CODE.Contains("很"))
            {
                ShowInfoForm f = new ShowInfoForm();
                f.messageBoxInfo = ACTIVATION_CODE;
                f.ShowDialog();
                Application.Exit();
            }
            else if (ACTIVATION_CODE.Contains("剩余"))
            {
                ShowInfoForm f = new ShowInfoForm();
                f.messageBoxInfo = ACTIVATION_CODE;
                f.ShowDialog();
            }

            if (timer_YaoHao.Enabled)
            {

                DateTime date1 = System.DateTime.Now;
                DateTime date2 = System.Convert.ToDateTime(yao_hao_start_time);

                // Clicks are ignored until start time plus comboBox_seconds. With "5" and a start
                // stamp of 10:00:00, a click at 10:00:04 returns here. A click at 10:00:05.3
                // passes, because the stamp has no fraction of a second.
                if (date1 <= date2.AddSeconds((Convert.ToInt32(comboBox_seconds))))
                {
                    return;
                }

                roll_music.Stop();
                try
                {
                    stop_music.Play();
                }
                catch
                {
                    stop_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\wavs\\default_stop.wav");
                    stop_music.Play();
                }

                // Disabling the timer freezes the order left by the last tick. From here on, the
                // entries at the front of the arrays are this round's winners.
                timer_YaoHao.Enabled = false;


                //将本轮摇号的前几个人绑定数据库语句

                int MaxPeopleSizeTemp = ChouJiangRoundPlanNumberArr[CurrentRound];
                // Winners are the planned number capped at the pool size: a plan of 20 with 12 in
                // the pool gives 12.
                if (MaxPeopleSizeTemp > MaxPeopleSize)
                {
                    MaxPeopleSizeTemp = MaxPeopleSize;
                }
                int MaxPeopleSizeTemp_a = ChouJiangRoundPlanNumberArr_a[CurrentRound];
                int MaxPeopleSizeTemp_b = ChouJiangRoundPlanNumberArr_b[CurrentRound];
                // Only when the round's total equals the sum of its two quotas are the winners
                // rebuilt from the '男' and '女' sub-pools. Otherwise the order from the last tick
                // is kept as it is.
                if (MaxPeopleSizeTemp == MaxPeopleSizeTemp_a + MaxPeopleSizeTemp_b)
                {
                    //拽拔式算法
                    if (MaxPeopleSizeTemp_a > MaxPeopleSize_nan)
                    {
                        // A quota larger than its sub-pool is cut down to that sub-pool's size. If
                        // the total is then short, the other quota takes the difference when its
                        // sub-pool is big enough. Example: total 10, quotas 6 and 4, '男' pool 3,
                        // '女' pool 20 gives a = 3, then b = 10 - 3 = 7.
                        MaxPeopleSizeTemp_a = MaxPeopleSize_nan;
                        if (MaxPeopleSizeTemp_b > MaxPeopleSize_nv)
                        {
                            MaxPeopleSizeTemp_b = MaxPeopleSize_nv;
                        }
                        else if (MaxPeopleSizeTemp > (MaxPeopleSizeTemp_a + MaxPeopleSizeTemp_b) && ((MaxPeopleSizeTemp - MaxPeopleSizeTemp_a) <= MaxPeopleSize_nv))
                        {
                            MaxPeopleSizeTemp_b = MaxPeopleSizeTemp - MaxPeopleSizeTemp_a;
                        }
                    }
                    else if (MaxPeopleSizeTemp_b > MaxPeopleSize_nv)
                    {
                        MaxPeopleSizeTemp_b = MaxPeopleSize_nv;
                        if (MaxPeopleSizeTemp > (MaxPeopleSizeTemp_a + MaxPeopleSizeTemp_b) && ((MaxPeopleSizeTemp - MaxPeopleSizeTemp_b) <= MaxPeopleSize_nan))
                        {
                            MaxPeopleSizeTemp_a = MaxPeopleSizeTemp - MaxPeopleSizeTemp_b;
                        }
                    }

                    // Refilled with 0..2999 on every stop, then only the first a + b entries are
                    // shuffled. This gives each sub-pool winner a distinct random slot among
                    // 0..a+b-1.
                    for (int p = 0; p < my_index_arr.Length; p++)
                    {
                        my_index_arr[p] = p;
                    }
                    set_arrINT_random(my_index_arr, (MaxPeopleSizeTemp_a + MaxPeopleSizeTemp_b));

                    // The sub-pools were shuffled when loaded, so taking the first a and the first
                    // b picks at random. Placing them at shuffled slots mixes the two groups in
                    // the displayed order.
                    for (int p = 0; p < MaxPeopleSizeTemp_a; p++)
                    {
                        ChouJiangPeopleKeyArr[my_index_arr[p]] = ChouJiangPeopleKeyArr_nan[p];
                        ChouJiangPeopleLeftArr[my_index_arr[p]] = ChouJiangPeopleLeftArr_nan[p];
                        ChouJiangPeopleRightArr[my_index_arr[p]] = ChouJiangPeopleRightArr_nan[p];
                    }
                    for (int p = MaxPeopleSizeTemp_a; p < (MaxPeopleSizeTemp_a + MaxPeopleSizeTemp_b); p++)
                    {
                        ChouJiangPeopleKeyArr[my_index_arr[p]] = ChouJiangPeopleKeyArr_nv[p - MaxPeopleSizeTemp_a];
                        ChouJiangPeopleLeftArr[my_index_arr[p]] = ChouJiangPeopleLeftArr_nv[p - MaxPeopleSizeTemp_a];
                        ChouJiangPeopleRightArr[my_index_arr[p]] = ChouJiangPeopleRightArr_nv[p - MaxPeopleSizeTemp_a];
                    }


                }

                //执行向listview中添加项的操作
                rollResult(MaxPeopleSizeTemp);

                // Puts the start image back on the button for the next round.
                pictureBox1.Image = Image.FromFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "images", "start.png"));

                // The seed is "1" followed by HHmmss, read as an integer. At 14:05:09 it is
                // 1140509, and updatePeople hands out 1140510 onwards.
                zhongQianNO = Convert.ToInt32("1" + System.DateTime.Now.Hour.ToString().PadLeft(2, '0') + System.DateTime.Now.Minute.ToString().PadLeft(2, '0') + System.DateTime.Now.Second.ToString().PadLeft(2, '0'));

                //将内存中的listview同步到数据库中
                int updateNumber = updatePeople(label_titleTopMiddle.Text, MaxPeopleSizeTemp);
                // The top title holds this round's plan name and is stored as the winners'
                // markPlanState. Underlining it is the visible sign that every winner was saved. A
                // shortfall is logged with both counts and reported, but CurrentRound still
                // advances.
                if (updateNumber == MaxPeopleSizeTemp)
                {
                    label_titleTopMiddle.Font = new System.Drawing.Font(label_titleTopMiddle.Font, System.Drawing.FontStyle.Underline);
                }
                else
                {
                    tc.write_normemex_class_action_info("timer_YaoHao.Enabled", updateNumber.ToString() + "!=" + MaxPeopleSizeTemp.ToString());
                    MessageBox.Show("未知错误！！！");
                }

                CurrentRound += 1;

                return;

            }
            else
            {
                //暂停状态


                if ((CurrentRound + 1) > NeedRound)
                {
                    // CurrentRound is zero-based. With NeedRound 3, the start click after three
                    // completed rounds lands here.
                    MessageBox.Show("所有轮次已经抽取完毕。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // listView1 stays null until 准备就绪 has run, so the button does nothing before
                // preparation.
                if (listView1 == null)
                {
                    return;
                }



                // Each round replaces its ListViews, because the column count in
                // ChouJiangRoundNo1Arr can differ. The pool is also reloaded, so earlier winners,
                // no longer '谢谢参与', drop out.
                RemoveListViews();

                InitiListViews(ChouJiangRoundNo1Arr[CurrentRound], ListViewWidthArr);
                LoadPeople("谢谢参与", true);


                // An empty pool stops here with the new, empty ListViews already on screen, and
                // CurrentRound unchanged.
                if (MaxPeopleSize < 1)
                {
                    MessageBox.Show("目前抽签池无数据。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                // Shows the round about to be drawn, counting from one: the first of three reads
                // "0001/0003".
                label_YeMa.Text = ((CurrentRound + 1).ToString().PadLeft(4, '0') + "/" + NeedRound.ToString().PadLeft(4, '0'));

                //主标题先移动到居中显示
                this.label_titleCenterMiddle.Text = "";
                // The plan name shown here is what updatePeople later stores for this round's
                // winners.
                label_titleTopMiddle.Text = ChouJiangRoundPlanNameArr[CurrentRound];
                int x_label_titleTopMiddle = 0;
                int y_label_titleTopMiddle = 0;
                x_label_titleTopMiddle = (this.ClientSize.Width - label_titleTopMiddle.Width) / 2;
                y_label_titleTopMiddle = this.ClientSize.Height / 6 - label_titleTopMiddle.Height;
                label_titleTopMiddle.Location = new Point(x_label_titleTopMiddle, y_label_titleTopMiddle);

                try
                {
                    // The rolling sound loops until the stop click calls Stop. If it cannot be
                    // played, default_start.wav is used instead.
                    roll_music.PlayLooping();
                }
                catch
                {
                    roll_music = new System.Media.SoundPlayer(Directory.GetCurrentDirectory() + "\\wavs\\wavs\\default_start.wav");
                    roll_music.PlayLooping();
                }


                // Enabling the timer starts the reshuffle ticks. The stamp recorded right after it
                // is what the minimum-time check compares against.
                this.timer_YaoHao.Enabled = true;

                yao_hao_start_time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                pictureBox1.Image = Image.FromFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "images", "stop.png"));


            }



        }



        /// <summary>
        /// Splits need into n near-equal counts, giving one extra to each of the first need % n
        /// parts. Need 17 over n 5 is 3 each plus 2 extra, so [4, 4, 3, 3, 3]. The parts add up to
        /// need, and rollResult uses them as consecutive slices.
        /// </summary>
        private void DistributeItems(int need, int n, out int[] portions)
        {
            int baseAmount = need / n;
            int remainder = need % n;
            portions = new int[n];

            for (int i = 0; i < n; i++)
            {
                portions[i] = baseAmount;
            }

            for (int i = 0; i < remainder; i++)
            {
                portions[i]++;
            }
        }




        /// <summary>
        /// Each tick reshuffles the whole valid pool, not only the shown part, so anyone in the
        /// pool can appear between ticks. It then shows the first min(plan, pool) entries. The
        /// sub-pools are untouched here and only matter at the stop click.
        /// </summary>
        private void timer_YaoHao_Tick(object sender, EventArgs e)
        {
            set_ABCstrArr_random(ChouJiangPeopleKeyArr, ChouJiangPeopleLeftArr, ChouJiangPeopleRightArr, MaxPeopleSize);

            int MaxPeopleSizeTemp = ChouJiangRoundPlanNumberArr[CurrentRound];
            if (MaxPeopleSizeTemp > MaxPeopleSize)
            {
                MaxPeopleSizeTemp = MaxPeopleSize;
            }
            //执行向listview中添加项的操作
            rollResult(MaxPeopleSizeTemp);
        }

        /// <summary>
        /// Cuts the first need entries of the people arrays into consecutive slices, one per
        /// ListView. With need 17 and five columns: listView1 shows 0-3, listView2 4-7, listView3
        /// 8-10, listView4 11-13, listView5 14-16. A column count above five falls into the last
        /// branch, which shows only the first five slices. The null checks skip ListViews this
        /// round did not create.
        /// </summary>
        private void rollResult(int need)
        {

            int numOfListViews = ChouJiangRoundNo1Arr[CurrentRound];

            DistributeItems(need, numOfListViews, out int[] portions);
            int num_of_column = portions.Length;
            if (num_of_column == 1)
            {
                if (listView1 != null)
                {
                    AddFifteenItemsToListView(listView1, 0, portions[0]);
                }
            }
            else if (num_of_column == 2)
            {
                if (listView1 != null)
                {
                    AddFifteenItemsToListView(listView1, 0, portions[0]);
                }
                if (listView2 != null)
                {
                    AddFifteenItemsToListView(listView2, portions[0], portions[0] + portions[1]);
                }
            }
            else if (num_of_column == 3)
            {
                if (listView1 != null)
                {
                    AddFifteenItemsToListView(listView1, 0, portions[0]);
                }
                if (listView2 != null)
                {
                    AddFifteenItemsToListView(listView2, portions[0], portions[0] + portions[1]);
                }
                if (listView3 != null)
                {
                    AddFifteenItemsToListView(listView3, portions[0] + portions[1], portions[0] + portions[1] + portions[2]);
                }
            }
            else if (num_of_column == 4)
            {
                if (listView1 != null)
                {
                    AddFifteenItemsToListView(listView1, 0, portions[0]);
                }
                if (listView2 != null)
                {
                    AddFifteenItemsToListView(listView2, portions[0], portions[0] + portions[1]);
                }
                if (listView3 != null)
                {
                    AddFifteenItemsToListView(listView3, portions[0] + portions[1], portions[0] + portions[1] + portions[2]);
                }
                if (listView4 != null)
                {
                    AddFifteenItemsToListView(listView4, portions[0] + portions[1] + portions[2], portions[0] + portions[1] + portions[2] + portions[3]);
                }
            }
            else if (num_of_column == 5)
            {
                if (listView1 != null)
                {
                    AddFifteenItemsToListView(listView1, 0, portions[0]);
                }
                if (listView2 != null)
                {
                    AddFifteenItemsToListView(listView2, portions[0], portions[0] + portions[1]);
                }
                if (listView3 != null)
                {
                    AddFifteenItemsToListView(listView3, portions[0] + portions[1], portions[0] + portions[1] + portions[2]);
                }
                if (listView4 != null)
                {
                    AddFifteenItemsToListView(listView4, portions[0] + portions[1] + portions[2], portions[0] + portions[1] + portions[2] + portions[3]);
                }
                if (listView5 != null)
                {
                    AddFifteenItemsToListView(listView5, portions[0] + portions[1] + portions[2] + portions[3], portions[0] + portions[1] + portions[2] + portions[3] + portions[4]);
                }
            }
            else
            {
                if (listView1 != null)
                {
                    AddFifteenItemsToListView(listView1, 0, portions[0]);
                }
                if (listView2 != null)
                {
                    AddFifteenItemsToListView(listView2, portions[0], portions[0] + portions[1]);
                }
                if (listView3 != null)
                {
                    AddFifteenItemsToListView(listView3, portions[0] + portions[1], portions[0] + portions[1] + portions[2]);
                }
                if (listView4 != null)
                {
                    AddFifteenItemsToListView(listView4, portions[0] + portions[1] + portions[2], portions[0] + portions[1] + portions[2] + portions[3]);
                }
                if (listView5 != null)
                {
                    AddFifteenItemsToListView(listView5, portions[0] + portions[1] + portions[2] + portions[3], portions[0] + portions[1] + portions[2] + portions[3] + portions[4]);
                }
            }








        }


        // 将前15项添加到ListView中  
        private void AddFifteenItemsToListView(ListView listView, int start, int end)
        {
            // A new ListView first gets 15 blank numbered rows. Entries start..end-1 then fill
            // rows from the top, stopping after 15. A slice longer than 15 shows only its first 15
            // people, although updatePeople saves them all. Rows past the slice length keep what
            // they held.
            if (listView.Items.Count == 0)
            {
                for (int i = 0; i < 15; i++)
                {
                    ListViewItem temp_item = new ListViewItem((i + 1).ToString());
                    temp_item.SubItems.Add("");
                    temp_item.SubItems.Add("");
                    temp_item.SubItems.Add("");
                    listView.Items.Add(temp_item);
                }
            }

            int j = 0;

            for (int i = start; i < end; i++, j++)
            {
                if (j >= 15)
                {
                    return;
                }
                ListViewItem item;
                if (j >= listView.Items.Count)
                {
                    item = new ListViewItem((j + 1).ToString());
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    item.SubItems.Add("");
                    listView.Items.Add(item);
                }
                else
                {
                    item = listView.Items[j];
                }

                // Rewriting the index text keeps the numbering 1-based within each ListView, so
                // every column starts again at 1.
                item.Text = (j + 1).ToString();
                item.SubItems[1].Text = ChouJiangPeopleKeyArr[i];
                item.SubItems[2].Text = ChouJiangPeopleLeftArr[i];
                item.SubItems[3].Text = ChouJiangPeopleRightArr[i];
            }
        }

        /// <summary>
        /// Reloads the pool: rows whose markPlanState equals temp_str and whose
        /// choujiang_people_invalid is 1, ordered by choujiang_people_key and then shuffled. For a
        /// round whose total equals its two quotas, it loads the sub-pools first; the full pool is
        /// still loaded afterwards, because the roll displays it. The arrays hold 30000 entries, so
        /// a larger result runs past them.
        /// </summary>
        private void LoadPeople(String temp_str, bool neiDing)
        {


            if (ChouJiangRoundPlanNumberArr[CurrentRound] == ChouJiangRoundPlanNumberArr_a[CurrentRound] + ChouJiangRoundPlanNumberArr_b[CurrentRound])
            {
                LoadPeople_by_ab(temp_str, neiDing);
            }



            // Single quotes in temp_str are doubled so the value stays inside its SQL string
            // literal.
            String selectTableSQLstr = "select * from choujiang_people" + CustomerID + " where choujiang_people_markPlanState = '" + temp_str.Replace("'", "''") + "' and choujiang_people_invalid=1 ";

            selectTableSQLstr = selectTableSQLstr + " order by choujiang_people_key;";

            // Clearing first keeps entries from a larger earlier pool from surviving beyond the
            // new MaxPeopleSize.
            Array.Clear(ChouJiangPeopleKeyArr, 0, ChouJiangPeopleKeyArr.Length);
            Array.Clear(ChouJiangPeopleLeftArr, 0, ChouJiangPeopleLeftArr.Length);
            Array.Clear(ChouJiangPeopleRightArr, 0, ChouJiangPeopleRightArr.Length);

            this.MaxPeopleSize = 0;

            using (SqlConnection con = new SqlConnection(DATASOURCE_STR))
            {
                using (SqlCommand cmd = new SqlCommand(selectTableSQLstr, con))
                {
                    con.Open();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            ChouJiangPeopleKeyArr[this.MaxPeopleSize] = dr["choujiang_people" + field01].ToString();
                            ChouJiangPeopleLeftArr[this.MaxPeopleSize] = dr["choujiang_people" + field02].ToString();
                            ChouJiangPeopleRightArr[this.MaxPeopleSize] = dr["choujiang_people" + field03].ToString();
                            this.MaxPeopleSize++;
                        }
                    }
                }
            }
            // Shuffling right after loading makes the first display random even before the timer
            // ticks.
            set_ABCstrArr_random(ChouJiangPeopleKeyArr, ChouJiangPeopleLeftArr, ChouJiangPeopleRightArr, this.MaxPeopleSize);
        }

        /// <summary>
        /// Loads like LoadPeople, twice, with an extra filter on choujiang_people_planDataSheet:
        /// '男' rows go to the _nan arrays and '女' rows to the _nv arrays. Each uses its own
        /// connection and is shuffled afterwards. Rows with any other planDataSheet value are in
        /// neither sub-pool.
        /// </summary>
        private void LoadPeople_by_ab(String temp_str, bool neiDing)
        {
            String selectTableSQLstr = "select * from choujiang_people" + CustomerID + " where choujiang_people_markPlanState = '" + temp_str.Replace("'", "''") + "' and choujiang_people_invalid=1 and choujiang_people_planDataSheet='男' ";

            String selectTableSQLstr_nv = "select * from choujiang_people" + CustomerID + " where choujiang_people_markPlanState = '" + temp_str.Replace("'", "''") + "' and choujiang_people_invalid=1 and choujiang_people_planDataSheet='女' ";


            selectTableSQLstr = selectTableSQLstr + " order by choujiang_people_key;";
            selectTableSQLstr_nv = selectTableSQLstr_nv + " order by choujiang_people_key;";


            Array.Clear(ChouJiangPeopleKeyArr_nan, 0, ChouJiangPeopleKeyArr_nan.Length);
            Array.Clear(ChouJiangPeopleLeftArr_nan, 0, ChouJiangPeopleLeftArr_nan.Length);
            Array.Clear(ChouJiangPeopleRightArr_nan, 0, ChouJiangPeopleRightArr_nan.Length);

            this.MaxPeopleSize_nan = 0;

            using (SqlConnection con = new SqlConnection(DATASOURCE_STR))
            {
                using (SqlCommand cmd = new SqlCommand(selectTableSQLstr, con))
                {
                    con.Open();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            ChouJiangPeopleKeyArr_nan[this.MaxPeopleSize_nan] = dr["choujiang_people" + field01].ToString();
                            ChouJiangPeopleLeftArr_nan[this.MaxPeopleSize_nan] = dr["choujiang_people" + field02].ToString();
                            ChouJiangPeopleRightArr_nan[this.MaxPeopleSize_nan] = dr["choujiang_people" + field03].ToString();
                            this.MaxPeopleSize_nan++;
                        }
                    }
                }
            }

            Array.Clear(ChouJiangPeopleKeyArr_nv, 0, ChouJiangPeopleKeyArr_nv.Length);
            Array.Clear(ChouJiangPeopleLeftArr_nv, 0, ChouJiangPeopleLeftArr_nv.Length);
            Array.Clear(ChouJiangPeopleRightArr_nv, 0, ChouJiangPeopleRightArr_nv.Length);

            this.MaxPeopleSize_nv = 0;

            using (SqlConnection con = new SqlConnection(DATASOURCE_STR))
            {
                using (SqlCommand cmd = new SqlCommand(selectTableSQLstr_nv, con))
                {
                    con.Open();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            ChouJiangPeopleKeyArr_nv[this.MaxPeopleSize_nv] = dr["choujiang_people" + field01].ToString();
                            ChouJiangPeopleLeftArr_nv[this.MaxPeopleSize_nv] = dr["choujiang_people" + field02].ToString();
                            ChouJiangPeopleRightArr_nv[this.MaxPeopleSize_nv] = dr["choujiang_people" + field03].ToString();
                            this.MaxPeopleSize_nv++;
                        }
                    }
                }
            }

            set_ABCstrArr_random(ChouJiangPeopleKeyArr_nan, ChouJiangPeopleLeftArr_nan, ChouJiangPeopleRightArr_nan, this.MaxPeopleSize_nan);
            set_ABCstrArr_random(ChouJiangPeopleKeyArr_nv, ChouJiangPeopleLeftArr_nv, ChouJiangPeopleRightArr_nv, this.MaxPeopleSize_nv);

            return;
        }

        /// <summary>
        /// Re-runs the overlay layout every 500 ms. This also picks up label size changes caused by
        /// new text, which SizeChanged alone would not catch.
        /// </summary>
        private void timer_setLocation_Tick(object sender, EventArgs e)
        {
            initi_Location();
        }

        /// <summary>
        /// SM4 in ECB mode with PKCS7 padding through BouncyCastle. The Base64 key must decode to
        /// exactly 16 bytes, or ArgumentException is thrown. The UTF-8 bytes of plaintext are
        /// encrypted and returned as Base64. ECB uses no IV, so equal plaintexts under one key give
        /// equal output.
        /// </summary>
        private string Encrypt(string plaintext, string base64Key)
        {
            byte[] keyBytes = Convert.FromBase64String(base64Key);
            if (keyBytes.Length != 16) // SM4密钥长度为16字节
            {
                throw new ArgumentException("Invalid key length. SM4 requires a 16-byte key.");
            }

            var key = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(keyBytes);
            var cipher = Org.BouncyCastle.Security.CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
            cipher.Init(true, key);

            byte[] encryptedBytes = cipher.DoFinal(System.Text.Encoding.UTF8.GetBytes(plaintext));
            return Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// Reverses Encrypt with the same 16-byte key check: Base64 ciphertext in, UTF-8 text out.
        /// A wrong key or damaged input is rejected at DoFinal when the padding does not check out.
        /// </summary>
        private string Decrypt(string ciphertextBase64, string base64Key)
        {
            byte[] keyBytes = Convert.FromBase64String(base64Key);
            if (keyBytes.Length != 16) // SM4密钥长度为16字节
            {
                throw new ArgumentException("Invalid key length. SM4 requires a 16-byte key.");
            }

            var key = new Org.BouncyCastle.Crypto.Parameters.KeyParameter(keyBytes);
            var cipher = Org.BouncyCastle.Security.CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
            cipher.Init(false, key);

            byte[] ciphertext = Convert.FromBase64String(ciphertextBase64);
            byte[] decryptedBytes = cipher.DoFinal(ciphertext);
            return System.Text.Encoding.UTF8.GetString(decryptedBytes);
        }

        /// <summary>
        /// Settings are re-read once the modal dialog closes, so changes apply at once. Column
        /// widths are the exception: they take effect when the next ListViews are built.
        /// </summary>
        private void 系统设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SystemSettingsForm systemSettingsForm = new SystemSettingsForm();
            systemSettingsForm.ShowDialog();
            this.my_settings_initi();
        }

        // 移除所有的ListView
        private void RemoveListViews()
        {
            // Removes, disposes and nulls each ListView still on the form. Nulling matters because
            // listView1 == null is the "not prepared" test, and CenterListView picks its layout
            // from which fields are non-null.
            if (this.Controls.Contains(listView1))
            {
                this.Controls.Remove(listView1);
                listView1.Dispose();
                listView1 = null;
            }
            if (this.Controls.Contains(listView2))
            {
                this.Controls.Remove(listView2);
                listView2.Dispose();
                listView2 = null;
            }
            if (this.Controls.Contains(listView3))
            {
                this.Controls.Remove(listView3);
                listView3.Dispose();
                listView3 = null;
            }
            if (this.Controls.Contains(listView4))
            {
                this.Controls.Remove(listView4);
                listView4.Dispose();
                listView4 = null;
            }
            if (this.Controls.Contains(listView5))
            {
                this.Controls.Remove(listView5);
                listView5.Dispose();
                listView5 = null;
            }
        }


        // 初始化并添加ListView到窗体中
        private void InitiListViews(int n, int[] ARR)
        {
            // Creates n ListViews with the given column widths: 1 to 5, and five for any other n,
            // including 0. It then lays them out. Resize is unhooked before being hooked, so
            // repeated rounds leave exactly one MainForm_Resize subscription.
            if (n == 1)
            {
                //创建一个ListView并添加到窗体中
                listView1 = InitializeListView(listView1, ARR);
            }
            else if (n == 2)
            {
                //创建两个ListView并添加到窗体中
                listView1 = InitializeListView(listView1, ARR);
                listView2 = InitializeListView(listView2, ARR);
            }
            else if (n == 3)
            {
                //创建三个ListView并添加到窗体中
                listView1 = InitializeListView(listView1, ARR);
                listView2 = InitializeListView(listView2, ARR);
                listView3 = InitializeListView(listView3, ARR);
            }
            else if (n == 4)
            {
                //创建四个ListView并添加到窗体中
                listView1 = InitializeListView(listView1, ARR);
                listView2 = InitializeListView(listView2, ARR);
                listView3 = InitializeListView(listView3, ARR);
                listView4 = InitializeListView(listView4, ARR);
            }
            else if (n == 5)
            {
                //创建五个ListView并添加到窗体中
                listView1 = InitializeListView(listView1, ARR);
                listView2 = InitializeListView(listView2, ARR);
                listView3 = InitializeListView(listView3, ARR);
                listView4 = InitializeListView(listView4, ARR);
                listView5 = InitializeListView(listView5, ARR);
            }
            else
            {
                //创建五个ListView并添加到窗体中
                listView1 = InitializeListView(listView1, ARR);
                listView2 = InitializeListView(listView2, ARR);
                listView3 = InitializeListView(listView3, ARR);
                listView4 = InitializeListView(listView4, ARR);
                listView5 = InitializeListView(listView5, ARR);
            }

            CenterListView();

            this.Resize -= MainForm_Resize;
            this.Resize += MainForm_Resize;
        }

        /// <summary>
        /// Ignores the ListView passed in: it builds a new one, adds it to the form above the
        /// picture, and returns it, so callers must assign the result. The width is the sum of the
        /// column widths plus comboBox_addedWidth, and the height is fixed at 500. The
        /// CenterListView call here sees only the ListViews created so far; InitiListViews lays out
        /// the full set afterwards.
        /// </summary>
        private ListView InitializeListView(ListView listView, int[] ints)
        {
            listView = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                GridLines = true,
                Font = new Font("Arial", 20),
                Location = new System.Drawing.Point(0, 0), // 初始位置将被CenterListView方法更新
                Size = new System.Drawing.Size(800, 500) // 固定大小
            };

            listView.HeaderStyle = ColumnHeaderStyle.None; // 隐藏列表头  
            listView.BackColor = Color.Yellow; // 设置背景色  
            listView.ForeColor = Color.Black; // 设置列表文本颜色  
            // Scrolling is off, so rows that do not fit in the 500-pixel height are cut off rather
            // than reachable.
            listView.Scrollable = false;


            for (int i = 0; i < ints.Length; i++)
            {
                // 宽度根据实际需求调整  
                listView.Columns.Add("Column" + i.ToString(), ints[i], HorizontalAlignment.Center);
            }

            AdjustListViewWidth(listView);

            listView.Location = new Point((this.ClientSize.Width - listView.Width) / 2, (this.ClientSize.Height - listView.Height) / 2);

            this.Controls.Add(listView);
            listView.BringToFront();  // 将其置于顶部

            CenterListView();

            return listView;
        }

        /// <summary>
        /// Lays out listView1 and the consecutive ListViews after it in one row centred on the
        /// client area, listViewSpacing apart. All of them use listView1's height for the vertical
        /// position. Example: three 700-pixel ListViews in a 2400-pixel client total 2120 px, so
        /// they start at 140, 850 and 1560. Nothing moves when listView1 is null.
        /// </summary>
        private void CenterListView()
        {
            if (listView1 != null)
            {
                if (listView2 == null && listView3 == null && listView4 == null && listView5 == null)
                {
                    listView1.Location = new Point((this.ClientSize.Width - listView1.Width) / 2, (this.ClientSize.Height - listView1.Height) / 2);
                    return;
                }
            }

            if (listView1 != null)
            {
                if (listView2 != null)
                {
                    if (listView3 == null && listView4 == null && listView5 == null)
                    {
                        listView1.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listViewSpacing) / 2, (this.ClientSize.Height - listView1.Height) / 2);
                        listView2.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listViewSpacing) / 2 + listView1.Width + listViewSpacing, (this.ClientSize.Height - listView1.Height) / 2);
                        return;
                    }
                }
            }

            if (listView1 != null)
            {
                if (listView2 != null)
                {
                    if (listView3 != null)
                    {
                        if (listView4 == null && listView5 == null)
                        {
                            listView1.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listViewSpacing * 2) / 2, (this.ClientSize.Height - listView1.Height) / 2);
                            listView2.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listViewSpacing * 2) / 2 + listView1.Width + listViewSpacing, (this.ClientSize.Height - listView1.Height) / 2);
                            listView3.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listViewSpacing * 2) / 2 + listView1.Width + listView2.Width + listViewSpacing * 2, (this.ClientSize.Height - listView1.Height) / 2);
                            return;
                        }
                    }
                }
            }

            if (listView1 != null)
            {
                if (listView2 != null)
                {
                    if (listView3 != null)
                    {
                        if (listView4 != null)
                        {
                            if (listView5 == null)
                            {
                                listView1.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listViewSpacing * 3) / 2, (this.ClientSize.Height - listView1.Height) / 2);
                                listView2.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listViewSpacing * 3) / 2 + listView1.Width + listViewSpacing, (this.ClientSize.Height - listView1.Height) / 2);
                                listView3.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listViewSpacing * 3) / 2 + listView1.Width + listView2.Width + listViewSpacing * 2, (this.ClientSize.Height - listView1.Height) / 2);
                                listView4.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listViewSpacing * 3) / 2 + listView1.Width + listView2.Width + listView3.Width + listViewSpacing * 3, (this.ClientSize.Height - listView1.Height) / 2);
                                return;
                            }
                        }
                    }
                }
            }

            if (listView1 != null)
            {
                if (listView2 != null)
                {
                    if (listView3 != null)
                    {
                        if (listView4 != null)
                        {
                            if (listView5 != null)
                            {
                                listView1.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listView5.Width - listViewSpacing * 4) / 2, (this.ClientSize.Height - listView1.Height) / 2);
                                listView2.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listView5.Width - listViewSpacing * 4) / 2 + listView1.Width + listViewSpacing, (this.ClientSize.Height - listView1.Height) / 2);
                                listView3.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listView5.Width - listViewSpacing * 4) / 2 + listView1.Width + listView2.Width + listViewSpacing * 2, (this.ClientSize.Height - listView1.Height) / 2);
                                listView4.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listView5.Width - listViewSpacing * 4) / 2 + listView1.Width + listView2.Width + listView3.Width + listViewSpacing * 3, (this.ClientSize.Height - listView1.Height) / 2);
                                listView5.Location = new Point((this.ClientSize.Width - listView1.Width - listView2.Width - listView3.Width - listView4.Width - listView5.Width - listViewSpacing * 4) / 2 + listView1.Width + listView2.Width + listView3.Width + listView4.Width + listViewSpacing * 4, (this.ClientSize.Height - listView1.Height) / 2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With widths 80, 200, 200, 200 and an added width of 20, the ListView becomes 700 pixels
        /// wide. A non-numeric comboBox_addedWidth throws from Convert.ToInt32.
        /// </summary>
        private void AdjustListViewWidth(ListView listView)
        {
            int totalWidth = 0;
            foreach (ColumnHeader column in listView.Columns)
            {
                totalWidth += column.Width;
            }
            totalWidth += Convert.ToInt32(comboBox_addedWidth);
            listView.Width = totalWidth;
        }

        /// <summary>
        /// Puts the configured title back at the top and prepares the draw. The first time, it
        /// loads up to NeedRound rounds, caps NeedRound, builds round 0's ListViews, loads the
        /// pool, and shows "0000/0003" when nothing has been drawn yet. Afterwards it asks before
        /// re-initialising: CurrentRound returns to 0 and rounds and ListViews are rebuilt. Winners
        /// already saved stay marked in the database and stay out of the pool.
        /// </summary>
        private void 准备就绪ToolStripMenuItem_Click(object sender, EventArgs e)
        {


            this.label_titleCenterMiddle.Text = "";
            label_titleTopMiddle.Text = top_title;
            int x = 0;
            int y = 0;
            x = (this.ClientSize.Width - label_titleTopMiddle.Width) / 2;
            y = this.ClientSize.Height / 6 - label_titleTopMiddle.Height;
            label_titleTopMiddle.Location = new Point(x, y);






            if (listView1 == null)
            {
                LoadRound(this.NeedRound);

                // Capping keeps the round arrays from being read beyond the rows actually loaded.
                // The next my_settings_initi restores the configured value.
                if (this.NeedRound > this.MaxRoundSize)
                {
                    this.NeedRound = this.MaxRoundSize;
                }


                InitiListViews(ChouJiangRoundNo1Arr[CurrentRound], ListViewWidthArr);
                LoadPeople("谢谢参与", true);

                if (MaxPeopleSize < 1)
                {
                    MessageBox.Show("目前抽签池无数据。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                label_YeMa.Text = (CurrentRound.ToString().PadLeft(4, '0') + "/" + NeedRound.ToString().PadLeft(4, '0'));

                return;
            }
            else
            {

                DialogResult messageresult;
                messageresult = MessageBox.Show("您确定初始化吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (messageresult == DialogResult.Yes)
                {
                    RemoveListViews();
                    CurrentRound = 0;

                    LoadRound(this.NeedRound);

                    if (this.NeedRound > this.MaxRoundSize)
                    {
                        this.NeedRound = this.MaxRoundSize;
                    }


                    InitiListViews(ChouJiangRoundNo1Arr[CurrentRound], ListViewWidthArr);

                    label_YeMa.Text = (CurrentRound.ToString().PadLeft(4, '0') + "/" + NeedRound.ToString().PadLeft(4, '0'));


                    return;
                }
                else
                {
                    MessageBox.Show("操作已经取消", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }



        }

        /// <summary>
        /// Clears the round arrays and reads up to roundSize rows with choujiang_round_invalid = 1,
        /// in key order. Loading stops at the first row with a blank plan name or a plan number of
        /// "0"; rows before it stay loaded and MaxRoundSize counts them. The quotas come from
        /// choujiang_round_tempNumber and choujiang_round_no2, and the ListView count from
        /// choujiang_round_no1.
        /// </summary>
        private void LoadRound(int roundSize)
        {


            Array.Clear(ChouJiangRoundKeyArr, 0, ChouJiangRoundKeyArr.Length);
            Array.Clear(ChouJiangRoundPlanNameArr, 0, ChouJiangRoundPlanNameArr.Length);
            Array.Clear(ChouJiangRoundPlanCodeArr, 0, ChouJiangRoundPlanCodeArr.Length);
            Array.Clear(ChouJiangRoundPlanNumberArr, 0, ChouJiangRoundPlanNumberArr.Length);
            Array.Clear(ChouJiangRoundPlanNumberArr_a, 0, ChouJiangRoundPlanNumberArr_a.Length);
            Array.Clear(ChouJiangRoundPlanNumberArr_b, 0, ChouJiangRoundPlanNumberArr_b.Length);
            Array.Clear(ChouJiangRoundNo1Arr, 0, ChouJiangRoundNo1Arr.Length);
            this.MaxRoundSize = 0;

            using (SqlConnection con = new SqlConnection(DATASOURCE_STR))
            {

                // roundSize is an int, so the TOP clause is always a plain number, and a roundSize
                // of 0 returns no rows.
                using (SqlCommand cmd = new SqlCommand("SELECT top " + roundSize.ToString() + " * FROM choujiang_round" + CustomerID + " where ChouJiang_round_invalid = 1 ORDER BY choujiang_round_key;", con))
                {
                    con.Open();
                    using (SqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {

                            //获取轮次信息

                            if (dr["choujiang_round_planName"].ToString().Trim() == "")
                            {
                                break;
                            }

                            // Returning here and breaking on a blank name above end loading the
                            // same way, because nothing follows the loop.
                            if (dr["choujiang_round_planNumber"].ToString().Trim() == "0")
                            {
                                return;
                            }

                            ChouJiangRoundKeyArr[MaxRoundSize] = dr["choujiang_round_key"].ToString();
                            ChouJiangRoundPlanNameArr[MaxRoundSize] = dr["choujiang_round_planName"].ToString();
                            ChouJiangRoundPlanCodeArr[MaxRoundSize] = dr["choujiang_round_planCode"].ToString();
                            ChouJiangRoundPlanNumberArr[MaxRoundSize] = Convert.ToInt32(dr["choujiang_round_planNumber"]);
                            ChouJiangRoundPlanNumberArr_a[MaxRoundSize] = Convert.ToInt32(dr["choujiang_round_tempNumber"]);
                            ChouJiangRoundPlanNumberArr_b[MaxRoundSize] = Convert.ToInt32(dr["choujiang_round_no2"]);
                            ChouJiangRoundNo1Arr[MaxRoundSize] = Convert.ToInt32(dr["choujiang_round_no1"]);
                            MaxRoundSize++;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Reloading after the round dialog re-reads NeedRound from settings.ini. The round rows
        /// themselves are read only by 准备就绪.
        /// </summary>
        private void 轮次管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetRoundForm developForm = new SetRoundForm();
            developForm.ShowDialog();
            this.my_settings_initi();
        }

        private void 数据导入toolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs the import as a modal dialog. The pool in memory is not refreshed here, so
            // imported rows appear the next time LoadPeople runs.
            daoRuPeopleInfoForm a = new daoRuPeopleInfoForm();
            a.ShowDialog();
        }

        private void 数据导出BToolStripMenuItem_Click(object sender, EventArgs e)
        {
            daoChuPeopleInfoForm daoChuPeopleInfoForm = new daoChuPeopleInfoForm();
            daoChuPeopleInfoForm.ShowDialog();
        }

        private void 中签展示ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            showResultForm showResult = new showResultForm();
            showResult.ShowDialog();
        }

        /// <summary>
        /// Starts ExeName with path as the working directory and no console window. When b is true,
        /// it blocks the calling thread until that program exits. Any start error is shown in a
        /// message box. Close and Dispose in finally release only this Process object; the started
        /// program keeps running.
        /// </summary>
        private void OpenExe(string ExeName, string path, bool b)
        {
            Process myPro = null;
            try
            {
                myPro = new Process();
                myPro.StartInfo.FileName = ExeName;
                myPro.StartInfo.WorkingDirectory = path;
                myPro.StartInfo.CreateNoWindow = true;
                myPro.Start();
                if (b)
                {
                    myPro.WaitForExit();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }

            finally
            {
                if (myPro != null)
                {
                    myPro.Close();
                    myPro.Dispose();
                }
            }

        }

        /// <summary>
        /// Runs once, the first time the form is shown, after the constructor has decided openSQL.
        /// </summary>
        private void mainForm_Shown(object sender, EventArgs e)
        {


            if (openSQL == true)
            {
                // Starts the helper executable from the startup folder without waiting, so the UI
                // stays responsive while it runs.
                OpenExe("calbevik_SQL\\Sql2k.exe", System.Windows.Forms.Application.StartupPath + "\\", false);
            }
        }
    }
}
