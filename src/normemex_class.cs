using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ChouJiang
{
    public class normemex_class
    {
        // INI 文件读写（托管实现）
        public string read_ini_by_sectionKeyFilePath(string section, string key, int size, string path)
        {
            if (!File.Exists(path))
            {
                return "";
            }
            string current = "";
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    if (string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        string value = line.Substring(eq + 1).Trim();
                        return value.Length < size ? value : value.Substring(0, size - 1);
                    }
                }
            }
            return "";
        }

        public void write_ini_by_sectionKeyValueFilePath(string section, string key, string value, string path)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
            string current = "";
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(path, lines, new UTF8Encoding(false));
                        return;
                    }
                    if (line != "")
                    {
                        sectionEnd = i + 1;
                    }
                }
            }
            if (sectionEnd < 0)
            {
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        public void write_normemex_class_action_info(string where, string what)
        {
            if (!GlobalVariables.SharedVariable_logCanWrite)
            {
                return;
            }
            try
            {
                string path = GlobalVariables.getLogPath("normemex");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, get_dateTime_nowStr() + " " + where + " " + what + Environment.NewLine, Encoding.UTF8);
            }
            catch
            {
            }
        }

        public bool exe_sql_bool(string connectionString, string sql)
        {
            try
            {
                ExecuteDML(connectionString, sql);
                return true;
            }
            catch (Exception ex)
            {
                write_normemex_class_action_info("exe_sql_bool:", ex.ToString());
                return false;
            }
        }

        public int ExecuteDML(string connectionString, string sql)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        // 查询结果装入 DataTable，列名依次换成 headers；出错时提示并返回空表
        public DataTable get_dataTable(string connectionString, string sql, string[] headers, params SqlParameter[] parameters)
        {
            DataTable dt = new DataTable();
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand(sql, con))
                {
                    cmd.Parameters.AddRange(parameters);
                    new SqlDataAdapter(cmd).Fill(dt);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("读取数据失败：" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            for (int i = 0; i < dt.Columns.Count && i < headers.Length; i++)
            {
                dt.Columns[i].ColumnName = headers[i];
            }
            return dt;
        }

        // 目录下符合任一通配符的文件名（不含路径）
        public List<string> get_filesList(string folder, params string[] patterns)
        {
            List<string> names = new List<string>();
            if (!Directory.Exists(folder))
            {
                return names;
            }
            foreach (string pattern in patterns)
            {
                foreach (string file in Directory.GetFiles(folder, pattern))
                {
                    names.Add(Path.GetFileName(file));
                }
            }
            names.Sort(StringComparer.Ordinal);
            return names;
        }

        // 显示 images\images\ 下该名称的图片
        public void set_PictureBox_pic(PictureBox box, string name)
        {
            string path = Path.Combine(Application.StartupPath, "images", "images", name ?? "");
            if (File.Exists(path))
            {
                box.Image = Image.FromFile(path);
            }
        }

        public string get_dateTime_nowStr()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        public string get_dateTime_str_verification(int n)
        {
            return get_dateTime_nowStr().Substring(0, n);
        }

        // 本次导入中第 i 行的 25 位唯一标识
        public string GetUniqueIdentifier25(int i)
        {
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + i.ToString().PadLeft(8, '0');
        }
    }
}
