/*
 * Loads a folder of encrypted student files, decrypts them line by line with SM4, shows the parsed
 * students in a grid and bulk-inserts them into a per-customer SQL Server table. The constructor
 * reads JSON settings to pick a connection mode; for modes "2" and "3" it calls initi_db, which
 * derives keys from MD5 hashes of the software name and a local registration code, then decrypts
 * the activation code and connection settings from JSON files under Program Files. The open button
 * rebuilds dt through Decrypt and ParseAndDisplayData, and the save button then writes dt's rows,
 * so opening must come first. The delete button empties the same table after a code check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace ChouJiang
{
	/// <summary>
	/// ACTIVATION_CODE doubles as a status: it starts as its own field name, becomes the marker
	/// value when activation fails, or holds the text returned by the registration lookup; the
	/// constructor, save and delete handlers all test it by substring.
	/// </summary>
	public class daoRuPeopleInfoForm : Form
	{
		/// <summary>
		/// InitializeComponent must run first because it sets Text, which the two following lines
		/// append to.
		/// </summary>
		public daoRuPeopleInfoForm()
		{
			this.InitializeComponent();
			this.TopMost = true;
			// KeyPreview lets Escape reach DaoRuForm_KeyDown even while a child control has focus.
			base.KeyPreview = true;
			this.Text += GlobalVariables.SharedVariable_softwareVER;
			this.Text += " [已按照陕西省教育厅办公室的要求，完成文件加密和解密功能的对接。]";
			CALBEVIK_JSON_SETTINGS settingsLoader = new CALBEVIK_JSON_SETTINGS();
			CALBEVIK_JSON_SETTINGS settings = settingsLoader.LOAD_SETTINGS_FROM_JSON(GlobalVariables.getSettingPath());
			// Mode "1" takes the connection string straight from the settings and skips initi_db,
			// so ACTIVATION_CODE keeps its initial value and later substring checks pass.
			if (settings.SETTINGS_WHICH_DATABASE == "1")
			{
				this.DATASOURCE_STR = settings.SETTINGS_DATABASE;
				this.openSQL = true;
			}
			else if (settings.SETTINGS_WHICH_DATABASE == "2" || settings.SETTINGS_WHICH_DATABASE == "3")
			{
				if (settings.SETTINGS_WHICH_DATABASE == "3")
				{
					// In mode "3", openSQL is set only when SETTINGS_CAN_CONN_YUN is neither "1"
					// nor "2".
					if (!(settings.SETTINGS_CAN_CONN_YUN == "1") && !(settings.SETTINGS_CAN_CONN_YUN == "2"))
					{
						this.openSQL = true;
					}
				}
				else
				{
					this.openSQL = true;
				}
				this.initi_db();
				// The initial value means initi_db never assigned the field; the marker value
				// means it failed. Either ends the process before the form is shown.
				if (this.ACTIVATION_CODE == "非常无法很" || this.ACTIVATION_CODE == "ACTIVATION_CODE")
				{
					MessageBox.Show("软件系统异常，请联系软件开发人员！", "温馨提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					Environment.Exit(0);
				}
			}
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// Fill mode holds until button_open_Click switches each column to AllCells after
			// binding.
			this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
		}

		/// <summary>
		/// Every AES key here is an MD5 hash string with its characters 16 to 31 as the second
		/// argument, so each hash must be at least 32 characters. The install folder is the fixed
		/// Program Files prefix plus the hash of software name and local code.
		/// </summary>
		private void initi_db()
		{
			string localRegCode = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GetLocalRegCode();
			CALBEVIK_MD5 md5 = new CALBEVIK_MD5();
			string installHash = md5.ComputeMD5Hash(GlobalVariables.getSoftwareName() + localRegCode);
			// Proceeds when the install folder exists or a cloud activation value is set;
			// otherwise execution falls through to the final marker assignment.
			if (this.ZCC.isDirExists("C:\\Program Files\\CALBEVIK" + installHash) || !string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_ACTIVATION))
			{
				CALBEVIK_JSON_ACTIVATION_CODE activationLoader = new CALBEVIK_JSON_ACTIVATION_CODE();
				// The activation file is loaded even when the cloud value ends up being used.
				CALBEVIK_JSON_ACTIVATION_CODE activationSettings = activationLoader.LOAD_ACTIVATION_CODE_FROM_JSON("C:\\Program Files\\CALBEVIK" + installHash + "\\SETTINGS001.JSON");
				if (string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_ACTIVATION))
				{
					this.ACTIVATION_CODE = activationSettings.ACTIVATION_CODE_STR;
				}
				else
				{
					this.ACTIVATION_CODE = GlobalVariables.CALBEVIK_YUN_ACTIVATION;
				}
				CALBEVIK_AES activationAes = new CALBEVIK_AES(installHash, installHash.Substring(16, 16));
				this.ACTIVATION_CODE = activationAes.AESDecrypt(this.ACTIVATION_CODE);
				// connectionHash must be computed from the decrypted activation code before the
				// next line overwrites ACTIVATION_CODE with the registration result.
				string connectionHash = md5.ComputeMD5Hash(this.ACTIVATION_CODE + localRegCode + GlobalVariables.getSoftwareName());
				this.ACTIVATION_CODE = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_REGISTRATION_INFO(localRegCode, this.ACTIVATION_CODE);
				// Any of these substrings in the registration result counts as failure; the marker
				// is stored and no connection strings are built.
				if (this.ACTIVATION_CODE.Contains("非常") || this.ACTIVATION_CODE.Contains("无法") || this.ACTIVATION_CODE.Contains("很"))
				{
					this.ACTIVATION_CODE = "非常无法很";
					return;
				}
				// Branches on GlobalVariables.SharedVariable_whichDatabase, not on the settings
				// string: 1 leaves DATASOURCE_STR as the constructor set it, 2 reads SETTINGS002,
				// 3 reads SETTINGS003 or the cloud globals.
				if (GlobalVariables.SharedVariable_whichDatabase != 1)
				{
					if (GlobalVariables.SharedVariable_whichDatabase != 2)
					{
						if (GlobalVariables.SharedVariable_whichDatabase == 3)
						{
							// A blank value in any of the four cloud globals makes the whole
							// connection come from SETTINGS003 instead.
							if (string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_USER) || string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_PASSWORD) || string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_SERVER) || string.IsNullOrWhiteSpace(GlobalVariables.CALBEVIK_YUN_DATABASE))
							{
								CALBEVIK_JSON_DATABASE databaseLoader = new CALBEVIK_JSON_DATABASE();
								CALBEVIK_JSON_DATABASE databaseSettings = databaseLoader.LOAD_DATABASE_FROM_JSON("C:\\Program Files\\CALBEVIK" + installHash + "\\SETTINGS003.JSON");
								string database_SERVER = databaseSettings.DATABASE_SERVER;
								string database_USER = databaseSettings.DATABASE_USER;
								string database_PWD = databaseSettings.DATABASE_PWD;
								string database_DB = databaseSettings.DATABASE_DB;
								// Each field is AES-decrypted with the connectionHash key, then
								// passed through GET_CALBEVIK_DATABASECONN_INFO with the local
								// code.
								CALBEVIK_AES databaseAes = new CALBEVIK_AES(connectionHash, connectionHash.Substring(16, 16));
								database_SERVER = databaseAes.AESDecrypt(database_SERVER);
								database_USER = databaseAes.AESDecrypt(database_USER);
								database_PWD = databaseAes.AESDecrypt(database_PWD);
								database_DB = databaseAes.AESDecrypt(database_DB);
								database_SERVER = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, database_SERVER);
								database_USER = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, database_USER);
								database_PWD = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, database_PWD);
								database_DB = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, database_DB);
								// Builds a SqlClient string of the form "server = X; uid = Y; pwd
								// =Z; database = W;".
								this.DATASOURCE_STR = "server = " + database_SERVER + "; uid = " + database_USER + "; pwd =" + database_PWD + "; database = " + database_DB + ";";
							}
							else
							{
								string calbevik_YUN_SERVER = GlobalVariables.CALBEVIK_YUN_SERVER;
								string calbevik_YUN_USER = GlobalVariables.CALBEVIK_YUN_USER;
								string calbevik_YUN_PASSWORD = GlobalVariables.CALBEVIK_YUN_PASSWORD;
								string calbevik_YUN_DATABASE = GlobalVariables.CALBEVIK_YUN_DATABASE;
								CALBEVIK_AES cloudAes = new CALBEVIK_AES(connectionHash, connectionHash.Substring(16, 16));
								calbevik_YUN_SERVER = cloudAes.AESDecrypt(calbevik_YUN_SERVER);
								calbevik_YUN_USER = cloudAes.AESDecrypt(calbevik_YUN_USER);
								calbevik_YUN_PASSWORD = cloudAes.AESDecrypt(calbevik_YUN_PASSWORD);
								calbevik_YUN_DATABASE = cloudAes.AESDecrypt(calbevik_YUN_DATABASE);
								calbevik_YUN_SERVER = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, calbevik_YUN_SERVER);
								calbevik_YUN_USER = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, calbevik_YUN_USER);
								calbevik_YUN_PASSWORD = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, calbevik_YUN_PASSWORD);
								calbevik_YUN_DATABASE = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, calbevik_YUN_DATABASE);
								this.DATASOURCE_STR = "server = " + calbevik_YUN_SERVER + "; uid = " + calbevik_YUN_USER + "; pwd =" + calbevik_YUN_PASSWORD + "; database = " + calbevik_YUN_DATABASE + ";";
							}
						}
					}
					else
					{
						CALBEVIK_JSON_DATABASE2 database2Loader = new CALBEVIK_JSON_DATABASE2();
						string encryptedConnection = database2Loader.LOAD_DATABASE2_FROM_JSON("C:\\Program Files\\CALBEVIK" + installHash + "\\SETTINGS002.JSON").DATABASE;
						// This key mixes installHash, software name and local code in a different
						// order from the other hashes, so SETTINGS002 holds a whole connection
						// string under its own key.
						string database2Hash = md5.ComputeMD5Hash(installHash + GlobalVariables.getSoftwareName() + localRegCode);
						CALBEVIK_AES database2Aes = new CALBEVIK_AES(database2Hash, database2Hash.Substring(16, 16));
						this.DATASOURCE_STR = database2Aes.AESDecrypt(encryptedConnection);
					}
				}
				// Whichever branch ran above, two more connection strings are built the same way
				// from SETTINGS004 and SETTINGS005.
				CALBEVIK_JSON_DATABASE database004Loader = new CALBEVIK_JSON_DATABASE();
				CALBEVIK_JSON_DATABASE database004Settings = database004Loader.LOAD_DATABASE_FROM_JSON("C:\\Program Files\\CALBEVIK" + installHash + "\\SETTINGS004.JSON");
				string server004 = database004Settings.DATABASE_SERVER;
				string user004 = database004Settings.DATABASE_USER;
				string pwd004 = database004Settings.DATABASE_PWD;
				string db004 = database004Settings.DATABASE_DB;
				CALBEVIK_AES aes004 = new CALBEVIK_AES(connectionHash, connectionHash.Substring(16, 16));
				server004 = aes004.AESDecrypt(server004);
				user004 = aes004.AESDecrypt(user004);
				pwd004 = aes004.AESDecrypt(pwd004);
				db004 = aes004.AESDecrypt(db004);
				server004 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, server004);
				user004 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, user004);
				pwd004 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, pwd004);
				db004 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, db004);
				this.DATASOURCE_STR004 = "server = " + server004 + "; uid = " + user004 + "; pwd =" + pwd004 + "; database = " + db004 + ";";
				CALBEVIK_JSON_DATABASE database005Loader = new CALBEVIK_JSON_DATABASE();
				CALBEVIK_JSON_DATABASE database005Settings = database005Loader.LOAD_DATABASE_FROM_JSON("C:\\Program Files\\CALBEVIK" + installHash + "\\SETTINGS005.JSON");
				string server005 = database005Settings.DATABASE_SERVER;
				string user005 = database005Settings.DATABASE_USER;
				string pwd005 = database005Settings.DATABASE_PWD;
				string db005 = database005Settings.DATABASE_DB;
				CALBEVIK_AES aes005 = new CALBEVIK_AES(connectionHash, connectionHash.Substring(16, 16));
				server005 = aes005.AESDecrypt(server005);
				user005 = aes005.AESDecrypt(user005);
				pwd005 = aes005.AESDecrypt(pwd005);
				db005 = aes005.AESDecrypt(db005);
				server005 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, server005);
				user005 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, user005);
				pwd005 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, pwd005);
				db005 = CALBEVIK_REGISTRATION.CALBEVIK_REGISTRATION.GET_CALBEVIK_DATABASECONN_INFO(localRegCode, db005);
				this.DATASOURCE_STR005 = "server = " + server005 + "; uid = " + user005 + "; pwd =" + pwd005 + "; database = " + db005 + ";";
				return;
			}
			// Reached only when neither the install folder nor a cloud activation exists.
			this.ACTIVATION_CODE = "非常无法很";
		}

		/// <summary>
		/// Doubles single quotes so a value stays inside a T-SQL string literal, e.g. O'Neil
		/// becomes O''Neil. Null returns null, which string.Concat writes as empty text.
		/// </summary>
		private static string EscapeSql(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Writes one row using the same column layout as the batch insert in button_save_Click: no
		/// fills three columns, six zero flags and five getdate() timestamps follow, and the row
		/// ends with a fixed result text, the integer 1, planCode, tempCode and an empty string.
		/// conn must already be open; any exception is logged and yields false.
		/// </summary>
		private bool insert_into_table(DataRow dr, string bao_ming_hao, string xing_ming, string shen_fen_zheng, string xing_bie, string xue_duan, string qu_xian, string xue_xiao_bian_hao, string xue_xiao_ming_cheng, int no, string planCode, string tempCode)
		{
			try
			{
				string cmdText = string.Concat(new string[]
				{
					"insert into choujiang_people",
					this.CustomerID,
					" values('",
					EscapeSql(dr[bao_ming_hao].ToString()),
					"','",
					no.ToString(),
					"','",
					no.ToString(),
					"','0','0','0','0','0','0','",
					EscapeSql(dr[xing_ming].ToString()),
					"','",
					EscapeSql(dr[shen_fen_zheng].ToString()),
					"','",
					no.ToString(),
					"', getdate(), getdate(), getdate(), getdate(), getdate(),'",
					EscapeSql(dr[xue_xiao_ming_cheng].ToString()),
					"','",
					EscapeSql(dr[xing_bie].ToString()),
					"','",
					EscapeSql(dr[xue_duan].ToString()),
					"','谢谢参与','",
					EscapeSql(dr[qu_xian].ToString()),
					"','",
					EscapeSql(dr[xue_xiao_bian_hao].ToString()),
					"',1,'",
					EscapeSql(planCode),
					"','",
					EscapeSql(tempCode),
					"','')"
				});
				new SqlCommand(cmdText, this.conn).ExecuteNonQuery();
				return true;
			}
			catch (Exception ex)
			{
				this.tc.write_normemex_class_action_info("exe_sql_bool:", ex.ToString());
			}
			return false;
		}

		private void DaoRuForm_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape closes the form.
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
				return;
			}
		}

		private void button_deleteAll_Click(object sender, EventArgs e)
		{
			// The typed code must equal the string returned by
			// tc.get_dateTime_str_verification(8), after trimming.
			if (this.textBoxPWD.Text.Trim() == this.tc.get_dateTime_str_verification(8))
			{
				if (MessageBox.Show("即将删除已经导入的数据且删除后不可恢复，是否继续？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					string deleteSql = "DELETE FROM choujiang_people" + this.CustomerID + ";";
					string extraInfo = "";
					// For a connection string containing "P2test" or a failed activation, the
					// delete keeps the 50 rows with the lowest choujiang_people_key.
					if (this.DATASOURCE_STR.Contains("P2test") || this.ACTIVATION_CODE.Contains("非常") || this.ACTIVATION_CODE.Contains("无法") || this.ACTIVATION_CODE.Contains("很"))
					{
						deleteSql = "DELETE FROM choujiang_people" + this.CustomerID + " WHERE  choujiang_people_key NOT IN (SELECT TOP 50 choujiang_people_key FROM choujiang_people" + this.CustomerID + " ORDER BY choujiang_people_key)";
						extraInfo = "前50条测试数据不能删除，请联系软件开发者！";
					}
					// This goes through tc.exe_sql_bool with DATASOURCE_STR, not through conn.
					if (this.tc.exe_sql_bool(this.DATASOURCE_STR, deleteSql))
					{
						MessageBox.Show("清空数据成功（" + extraInfo + "）！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						return;
					}
					MessageBox.Show("发生未知错误（" + extraInfo + "）！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				else
				{
					MessageBox.Show("您取消了操作！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				return;
			}
			MessageBox.Show("验证码输入错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		private void button_open_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			// An empty defaultfilePath leaves the dialog at its own default folder.
			if (this.defaultfilePath != "")
			{
				folderBrowserDialog.SelectedPath = this.defaultfilePath;
			}
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				// On cancel, defaultfilePath is unchanged, so the previous or startup folder is
				// scanned again.
				this.defaultfilePath = folderBrowserDialog.SelectedPath;
			}
			this.textBox_path.Text = this.defaultfilePath;
			this.pathFiles.Clear();
			// Only the folder's own files are listed; false turns off recursion.
			this.find_director_files(this.textBox_path.Text, this.pathFiles, false);
			string keyFilePath = "";
			string studentFilePath = "";
			foreach (object file in this.pathFiles)
			{
				// Matching is on the full path, so a folder name containing "key" or "student"
				// also matches; when several files match, the last one listed wins.
				if (file.ToString().Contains("key"))
				{
					keyFilePath = file.ToString();
				}
				if (file.ToString().Contains("student"))
				{
					studentFilePath = file.ToString();
				}
			}
			if (keyFilePath != "" && studentFilePath != "")
			{
				// The key file's whole text is the Base64 key that Decrypt expects.
				string keyText = File.ReadAllText(keyFilePath, Encoding.UTF8);
				try
				{
					using (StreamReader streamReader = new StreamReader(studentFilePath, Encoding.UTF8))
					{
						// A fresh table replaces any earlier import and lineNO restarts, but the
						// header fields keep values from the previous file until the new file sets
						// them.
						this.dt = new DataTable();
						this.dt.Columns.Add("行号", Type.GetType("System.String"));
						this.dt.Columns.Add("学生报名号", Type.GetType("System.String"));
						this.dt.Columns.Add("学生姓名", Type.GetType("System.String"));
						this.dt.Columns.Add("身份证号码", Type.GetType("System.String"));
						this.dt.Columns.Add("性别", Type.GetType("System.String"));
						this.dt.Columns.Add("学段编号", Type.GetType("System.String"));
						this.dt.Columns.Add("区县编号", Type.GetType("System.String"));
						this.dt.Columns.Add("学校编号", Type.GetType("System.String"));
						this.dt.Columns.Add("学校名称", Type.GetType("System.String"));
						this.lineNO = 0;
						string line;
						// Each line of the student file is a separate Base64 ciphertext. A bad
						// line throws into the catch below, and the grid keeps its old DataSource
						// because binding happens only after the loop.
						while ((line = streamReader.ReadLine()) != null)
						{
							string plainLine = this.Decrypt(line, keyText);
							this.ParseAndDisplayData(plainLine);
						}
						this.dataGridView1.DataSource = this.dt;
						for (int i = 0; i < this.dataGridView1.ColumnCount; i++)
						{
							this.dataGridView1.Columns[i].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
						}
					}
					return;
				}
				catch (Exception ex)
				{
					MessageBox.Show("读取文件时出错: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
			MessageBox.Show("加密文件目录选择错误，未找到符合陕西省教育厅办公室规范性要求的文件！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		private void find_director_files(string dir, ArrayList tempAL, bool can)
		{
			// An empty or missing path makes DirectoryInfo or GetFileSystemInfos throw.
			DirectoryInfo directoryInfo = new DirectoryInfo(dir);
			foreach (FileSystemInfo fileSystemInfo in directoryInfo.GetFileSystemInfos())
			{
				if (fileSystemInfo is DirectoryInfo)
				{
					if (can)
					{
						// Recursion passes can unchanged, so one call either scans the whole tree
						// or just the top level.
						this.find_director_files(fileSystemInfo.FullName, tempAL, can);
					}
				}
				else
				{
					// Only files are added, as full paths; folders never are.
					tempAL.Add(fileSystemInfo.FullName);
				}
			}
		}

		/// <summary>
		/// Builds 16 characters from a 74-character alphabet. Each index is a random 32-bit value
		/// modulo 74, e.g. 1000 % 74 = 38, which selects 'm'.
		/// </summary>
		private string GenerateRandomKey()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!@#$%^&*()_+";
			StringBuilder stringBuilder = new StringBuilder(16);
			using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				byte[] buffer = new byte[4];
				for (int i = 0; i < 16; i++)
				{
					random.GetBytes(buffer);
					int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length);
					stringBuilder.Append(chars[index]);
				}
			}
			return stringBuilder.ToString();
		}

		private string Encrypt(string plaintext, string base64Key)
		{
			// SM4 is 128-bit encryption, the key must be 128-bit long
			byte[] keyBytes = Convert.FromBase64String(base64Key);
			// A 16-byte key is a 24-character Base64 string ending in "==".
			if (keyBytes.Length != 16)
			{
				throw new ArgumentException("Invalid key length. SM4 requires a 16-byte key.");
			}

			KeyParameter key = new KeyParameter(keyBytes);

			// Initializing encryption engine and cipher
			// ECB mode and PKCS7 padding scheme
			IBufferedCipher cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
			// true selects encryption; ECB with PKCS7 pads to whole 16-byte blocks, so 5 UTF-8
			// bytes give 16 cipher bytes (24 Base64 characters) and 16 bytes give 32.
			cipher.Init(true, key);

			// Convert plain text to bytes and perform encryption
			byte[] inputBytes = Encoding.UTF8.GetBytes(plaintext);
			byte[] encryptedBytes = cipher.DoFinal(inputBytes);

			// Convert encrypted bytes to Base64 string
			string encryptedBase64 = Convert.ToBase64String(encryptedBytes);

			return encryptedBase64;
		}

		/// <summary>
		/// Inverse of Encrypt with the same key rules; Base64 parsing or DoFinal throws on
		/// malformed input, and DoFinal throws when the padding check fails, such as under a wrong
		/// key.
		/// </summary>
		private string Decrypt(string ciphertextBase64, string base64Key)
		{
			// SM4 is 128-bit encryption, the key must be 128-bit long
			byte[] keyBytes = Convert.FromBase64String(base64Key);
			if (keyBytes.Length != 16)
			{
				throw new ArgumentException("Invalid key length. SM4 requires a 16-byte key.");
			}

			KeyParameter key = new KeyParameter(keyBytes);

			// Initializing Decryption Engines and Ciphers
			// ECB mode and PKCS7 padding scheme
			IBufferedCipher cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
			cipher.Init(false, key);

			// Convert Base64 text to bytes and perform decryption
			byte[] inputBytes = Convert.FromBase64String(ciphertextBase64);
			byte[] decryptedBytes = cipher.DoFinal(inputBytes);

			// Convert decrypted bytes to a string
			string decryptedText = Encoding.UTF8.GetString(decryptedBytes);

			return decryptedText;
		}

		private void ParseAndDisplayData(string data)
		{
			// Records are separated by "type=="; in a segment such as "6|A1|Name|ID|M|", the first
			// '|' field is the record type and the rest are its values.
			string[] segments = data.Split(new string[]
				{
					"type=="
				}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string segment in segments)
			{
				if (!string.IsNullOrEmpty(segment) && !segment.Contains("|type=="))
				{
					string[] fields = segment.Split(new char[]
						{
							'|'
						});
					// Type 6 adds a student using the header values current at that moment, so
					// type 3 and 4 records must come before the students they apply to. Other
					// types are ignored; too few fields throw IndexOutOfRangeException into the
					// open handler's catch.
					if (fields[0] == "6")
					{
						// Incremented before use, so row numbers start at 1.
						this.lineNO++;
						DataRow dataRow = this.dt.NewRow();
						dataRow["行号"] = this.lineNO.ToString();
						dataRow["学生报名号"] = fields[1];
						dataRow["学生姓名"] = fields[2];
						dataRow["身份证号码"] = fields[3];
						dataRow["性别"] = fields[4];
						dataRow["学段编号"] = this.xue_duan_bian_hao;
						dataRow["区县编号"] = this.qu_xian_bian_hao;
						dataRow["学校编号"] = this.xue_xiao_bian_hao;
						dataRow["学校名称"] = this.xue_xiao_ming_cheng;
						this.dt.Rows.Add(dataRow);
					}
					else if (fields[0] == "5")
					{
						this.zong_ren_shu = fields[1];
					}
					else if (fields[0] == "4")
					{
						this.xue_duan_bian_hao = fields[1];
						this.xue_xiao_bian_hao = fields[2];
						this.xue_xiao_ming_cheng = fields[3];
					}
					else if (fields[0] == "3")
					{
						this.qu_xian_bian_hao = fields[1];
					}
				}
			}
		}

		private void button_save_Click(object sender, EventArgs e)
		{
			// Any of the marker substrings shows the text and requests exit; a text containing
			// "剩余" is only shown and the import goes on.
			if (this.ACTIVATION_CODE.Contains("非常") || this.ACTIVATION_CODE.Contains("无法") || this.ACTIVATION_CODE.Contains("很"))
			{
				new ShowInfoForm
				{
					messageBoxInfo = this.ACTIVATION_CODE
				}.ShowDialog();
				Application.Exit();
			}
			else if (this.ACTIVATION_CODE.Contains("剩余"))
			{
				new ShowInfoForm
				{
					messageBoxInfo = this.ACTIVATION_CODE
				}.ShowDialog();
			}
			// DATASOURCE_STR comes from the constructor or initi_db; an empty string makes Open
			// throw.
			this.conn = new SqlConnection(this.DATASOURCE_STR);
			this.conn.Open();
			// Counts grid rows but reads dt's rows, which the grid is bound to after a successful
			// open.
			if (this.dataGridView1.Rows.Count > 0)
			{
				DataRow dataRow = null;
				int successCount = 0;
				int failCount = 0;
				// Rows go in batches of 500, e.g. 1203 rows run as [0,500), [500,1000) and
				// [1000,1203).
				int batchSize = 500;
				int rowCount = this.dt.Rows.Count;
				int batchStart = 0;
				while (batchStart < rowCount)
				{
					string batchSql = "";
					int batchEnd = Math.Min(batchStart + batchSize, rowCount);
					for (int i = batchStart; i < batchEnd; i++)
					{
						dataRow = this.dt.Rows[i];
						// The zero-based row index across the whole table fills three columns; the
						// planCode slot at the end gets a value from tc.GetUniqueIdentifier25(i).
						string planCode = i.ToString();
						string uniqueIdentifier = this.tc.GetUniqueIdentifier25(i);
						string tempCode = this.tc.GetUniqueIdentifier25(i);
						batchSql = string.Concat(new string[]
							{
								batchSql,
								"insert into choujiang_people",
								this.CustomerID,
								" values('",
								EscapeSql(dataRow["学生报名号"].ToString()),
								"','",
								planCode,
								"','",
								planCode,
								"','0','0','0','0','0','0','",
								EscapeSql(dataRow["学生姓名"].ToString()),
								"','",
								EscapeSql(dataRow["身份证号码"].ToString()),
								"','",
								planCode,
								"', getdate(), getdate(), getdate(), getdate(), getdate(),'",
								EscapeSql(dataRow["学校名称"].ToString()),
								"','",
								EscapeSql(dataRow["性别"].ToString()),
								"','",
								EscapeSql(dataRow["学段编号"].ToString()),
								"','谢谢参与','",
								EscapeSql(dataRow["区县编号"].ToString()),
								"','",
								EscapeSql(dataRow["学校编号"].ToString()),
								"',1,'",
								EscapeSql(uniqueIdentifier),
								"','",
								EscapeSql(tempCode),
								"','')"
							});
						// Semicolons separate statements; the last one gets none because COMMIT
						// follows.
						if (i < batchEnd - 1)
						{
							batchSql += ";";
						}
					}
					string cmdText = "BEGIN TRANSACTION; " + batchSql + " COMMIT TRANSACTION;";
					int insertedCount = 0;
					try
					{
						using (SqlCommand sqlCommand = new SqlCommand(cmdText, this.conn))
						{
							// StatementCompleted adds each finished statement's row count, so a
							// failure can tell how many inserts completed before it.
							sqlCommand.StatementCompleted += (s, args) => insertedCount += args.RecordCount;
							sqlCommand.ExecuteNonQuery();
							successCount += batchEnd - batchStart;
						}
					}
					catch (Exception ex)
					{
						// If a 500-row batch fails after 120 completed inserts, success grows by
						// 120 and failure by 380.
						successCount += insertedCount;
						failCount += batchEnd - batchStart - insertedCount;
						string errorText = ex.ToString();
						// Long errors are cut to 200 characters plus "..." to keep the message box
						// readable.
						if (errorText.Length > 200)
						{
							errorText = errorText.Substring(0, 200) + "...";
						}
						MessageBox.Show(errorText, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}
					// Advancing by batchSize rather than to batchEnd is fine, since only the last
					// batch is short.
					batchStart += batchSize;
				}
				this.conn.Close();
				string message = "总共【" + (successCount + failCount).ToString() + "】条数据，已经成功导入【" + successCount.ToString() + "】条数据。";
				if (failCount != 0)
				{
					message = message + "有【" + failCount.ToString() + "】条数据未导入，可能是身份证号码重复或其它原因！";
				}
				MessageBox.Show(message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			// Reached when the grid is empty; the connection was opened above and is closed here.
			this.conn.Close();
			MessageBox.Show("当前没有数据！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		protected override void Dispose(bool disposing)
		{
			// components is null unless the designer created a container.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out the import group, the delete group and the grid, and wires buttonDATA0 to
		/// button_deleteAll_Click, the two import buttons to their handlers and KeyDown to
		/// DaoRuForm_KeyDown. textBox_path's MaxLength of 10 limits typing only, not the full path
		/// assigned in code.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(daoRuPeopleInfoForm));
			this.dataGridView1 = new DataGridView();
			this.textBox_path = new TextBox();
			this.textBoxPWD = new TextBox();
			this.groupBox3 = new GroupBox();
			this.label15 = new Label();
			this.buttonDATA0 = new Button();
			this.groupBox2 = new GroupBox();
			this.button_save = new Button();
			this.button_open = new Button();
			this.label_NO1 = new Label();
			((ISupportInitialize)this.dataGridView1).BeginInit();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			base.SuspendLayout();
			this.dataGridView1.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Location = new Point(0, 97);
			this.dataGridView1.Margin = new Padding(4);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowTemplate.Height = 23;
			this.dataGridView1.Size = new Size(1359, 675);
			this.dataGridView1.TabIndex = 7;
			this.textBox_path.Location = new Point(152, 28);
			this.textBox_path.Margin = new Padding(4);
			this.textBox_path.MaxLength = 10;
			this.textBox_path.Name = "textBox_path";
			this.textBox_path.Size = new Size(412, 26);
			this.textBox_path.TabIndex = 1;
			this.textBoxPWD.Location = new Point(128, 29);
			this.textBoxPWD.Margin = new Padding(4);
			this.textBoxPWD.Name = "textBoxPWD";
			this.textBoxPWD.PasswordChar = '*';
			this.textBoxPWD.Size = new Size(111, 26);
			this.textBoxPWD.TabIndex = 4;
			this.groupBox3.Controls.Add(this.label15);
			this.groupBox3.Controls.Add(this.textBoxPWD);
			this.groupBox3.Controls.Add(this.buttonDATA0);
			this.groupBox3.ForeColor = Color.Blue;
			this.groupBox3.Location = new Point(835, 16);
			this.groupBox3.Margin = new Padding(4);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Padding = new Padding(4);
			this.groupBox3.Size = new Size(513, 73);
			this.groupBox3.TabIndex = 10;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "数据删除（*删除已经导入的数据 *删除后数据不可恢复）";
			this.label15.AutoSize = true;
			this.label15.Location = new Point(53, 35);
			this.label15.Margin = new Padding(4, 0, 4, 0);
			this.label15.Name = "label15";
			this.label15.Size = new Size(71, 16);
			this.label15.TabIndex = 6;
			this.label15.Text = "验证码：";
			this.buttonDATA0.Font = new Font("宋体", 9f);
			this.buttonDATA0.Location = new Point(248, 29);
			this.buttonDATA0.Margin = new Padding(4);
			this.buttonDATA0.Name = "buttonDATA0";
			this.buttonDATA0.Size = new Size(224, 28);
			this.buttonDATA0.TabIndex = 0;
			this.buttonDATA0.Text = "清空抽签池数据";
			this.buttonDATA0.UseVisualStyleBackColor = true;
			this.buttonDATA0.Click += this.button_deleteAll_Click;
			this.groupBox2.Controls.Add(this.button_save);
			this.groupBox2.Controls.Add(this.button_open);
			this.groupBox2.Controls.Add(this.textBox_path);
			this.groupBox2.Controls.Add(this.label_NO1);
			this.groupBox2.Location = new Point(16, 16);
			this.groupBox2.Margin = new Padding(4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new Padding(4);
			this.groupBox2.Size = new Size(811, 73);
			this.groupBox2.TabIndex = 10;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "加密文件导入";
			this.button_save.Location = new Point(683, 27);
			this.button_save.Margin = new Padding(4);
			this.button_save.Name = "button_save";
			this.button_save.Size = new Size(100, 31);
			this.button_save.TabIndex = 2;
			this.button_save.Text = "导入";
			this.button_save.UseVisualStyleBackColor = true;
			this.button_save.Click += this.button_save_Click;
			this.button_open.Location = new Point(575, 27);
			this.button_open.Margin = new Padding(4);
			this.button_open.Name = "button_open";
			this.button_open.Size = new Size(100, 31);
			this.button_open.TabIndex = 2;
			this.button_open.Text = "打开";
			this.button_open.UseVisualStyleBackColor = true;
			this.button_open.Click += this.button_open_Click;
			this.label_NO1.AutoSize = true;
			this.label_NO1.Location = new Point(25, 35);
			this.label_NO1.Margin = new Padding(4, 0, 4, 0);
			this.label_NO1.Name = "label_NO1";
			this.label_NO1.Size = new Size(119, 16);
			this.label_NO1.TabIndex = 0;
			this.label_NO1.Text = "加密文件目录：";
			base.AutoScaleDimensions = new SizeF(8f, 16f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(1359, 772);
			base.Controls.Add(this.groupBox2);
			base.Controls.Add(this.groupBox3);
			base.Controls.Add(this.dataGridView1);
			base.Font = new Font("宋体", 12f);
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			base.Margin = new Padding(4);
			base.MinimizeBox = false;
			base.Name = "daoRuPeopleInfoForm";
			base.ShowInTaskbar = false;
			base.StartPosition = FormStartPosition.CenterParent;
			this.Text = "导入";
			base.KeyDown += this.DaoRuForm_KeyDown;
			((ISupportInitialize)this.dataGridView1).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			base.ResumeLayout(false);
		}

		private CALBEVIK_COMMON_CLASS ZCC = new CALBEVIK_COMMON_CLASS();

		private bool openSQL;

		private normemex_class tc = new normemex_class();

		/// <summary>
		/// Opened and closed within button_save_Click; insert_into_table relies on it being open.
		/// </summary>
		private SqlConnection conn;

		/// <summary>
		/// Used by the save and delete handlers; stays empty if no mode assigned it.
		/// </summary>
		private string DATASOURCE_STR = "";

		private string DATASOURCE_STR004 = "";

		private string DATASOURCE_STR005 = "";

		private string ACTIVATION_CODE = "ACTIVATION_CODE";

		private normemex_class_calbevik tc_calbevik = new normemex_class_calbevik();

		private DataTable dt = new DataTable();

		private string combo_t_str = "";

		/// <summary>
		/// Appended to "choujiang_people" to name the table, e.g. choujiang_people100888.
		/// </summary>
		private string CustomerID = "100888";

		/// <summary>
		/// Remembers the last chosen folder between opens; starts at the application folder.
		/// </summary>
		private string defaultfilePath = Application.StartupPath + "\\";

		private ArrayList pathFiles = new ArrayList();

		/// <summary>
		/// The four header values below are set by type 3 and 4 records and copied into every later
		/// student row.
		/// </summary>
		private string xue_duan_bian_hao = "";

		private string qu_xian_bian_hao = "";

		private string xue_xiao_bian_hao = "";

		private string xue_xiao_ming_cheng = "";

		private string zong_ren_shu = "";

		private IContainer components;

		private DataGridView dataGridView1;

		private TextBox textBox_path;

		private TextBox textBoxPWD;

		private GroupBox groupBox3;

		private Button buttonDATA0;

		private Label label15;

		private GroupBox groupBox2;

		private Label label_NO1;

		private Button button_save;

		private Button button_open;

		/// <summary>
		/// Number of student rows parsed in the current open; reset before each file is read.
		/// </summary>
		private int lineNO;
	}
}
